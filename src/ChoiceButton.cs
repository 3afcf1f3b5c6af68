/*
 * Wraps a TextMeshPro label and a Button. SetButtonEvent adds a listener without removing earlier
 * ones, so repeated calls stack their handlers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChoiceButton : MonoBehaviour
{
    public TextMeshProUGUI buttonText;
    public Button button;

    public int index;

    public void SetText(string text)
    {
        buttonText.text = text;
    }

    public void SetButtonEvent(UnityAction buttonEvent)
    {
        button.onClick.AddListener(buttonEvent);
    }
}
