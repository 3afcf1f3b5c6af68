/*
 * Holds the one shared instance that other scripts reach through GameManager.instance, with the
 * inventory list and the dialog, day, deviance and sound components. Items under itemsParent are
 * shown or hidden by name through the alpha of their Image instead of by activation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public List<string> inventory = new List<string>();
    static public GameManager instance;
    public DialogSystem dialog;
    public DayCycle day;
    public DevianceController devianceController;
    public GameObject itemsParent;

    public SoundController soundController;

    void Awake()
    {
        // A second copy destroys its own GameObject; the first one assigned stays as instance.
        if(null != instance)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }

        // Every item is made active but fully transparent, so ShowGameObjectActive only needs to
        // change alpha.
        foreach(Transform child in itemsParent.transform)
        {
            child.gameObject.SetActive(true);
            child.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
    }
    void Start()
    {
        // Each toggle call starts its track looping when it is not already looping.
        soundController.ToggleSoundPlayOnLoop("BarAmbiance");
        soundController.ToggleSoundPlayOnLoop("FranceBardMusic");
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    public void ToggleGameObjectActive(GameObject gameObject)
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
    public void HideGameObjectActive(string gameObjectName)
    {
        
        GameObject child = GetObject(gameObjectName);
        if (child == null)
            return;
        child.GetComponent<Image>().color = new Color(1, 1, 1, 0);
    }
    public void ShowGameObjectActive(string gameObjectName)
    {

        GameObject child = GetObject(gameObjectName);
        if (child == null)
            return;
        child.GetComponent<Image>().color = new Color(1, 1, 1, 1);
    }

    public GameObject GetObject(string objName)
    {
        foreach (Transform child in itemsParent.transform)
        {
            // Names are compared ignoring case, and the first direct child that matches is
            // returned, or null if none does.
            if (child.gameObject.name.ToLower() == objName.ToLower())
                return child.gameObject;
        }
        return null;
    }
}
