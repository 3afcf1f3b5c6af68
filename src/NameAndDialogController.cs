/*
 * Writes a speaker name and a dialog line into two TextMeshPro text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NameAndDialogController : MonoBehaviour
{
    public TextMeshProUGUI namePlateText;
    public TextMeshProUGUI mainDialogText;

    public void setNamePlateText(string text)
    {
        namePlateText.text = text;
    }
    public void setMainDialogText(string text)
    {
        mainDialogText.text = text;
    }
}
