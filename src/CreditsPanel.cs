/*
 * Shows or hides the panel by setting its CanvasGroup's alpha, interactivity and raycast blocking
 * together, and starts hidden. The object must carry a CanvasGroup.
 */
using TMPro;
using UnityEngine;

public class CreditsPanel : MonoBehaviour
{
    private void Start()
    {
        Hide();
    }

    public void Hide()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void Show()
    {
        GetComponent<CanvasGroup>().alpha = 1;
        GetComponent<CanvasGroup>().interactable = true;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
    }
}
