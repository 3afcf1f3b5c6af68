// The host's part: builds the two scenes that the game loads by name, MainMenu and StartScene, in
// code, wiring each field as the scene's inspector would. No Unity scene file is involved.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Assigning by name overwrites, so calling this again, as every test does, leaves the same two
    /// entries. Each builder runs inside Host.Frame at the end of the frame in which LoadScene was
    /// called, after the loaded scene's root objects are destroyed.
    /// </summary>
    public static void Register()
    {
        SceneManager.AddScene("MainMenu", BuildMainMenu);
        SceneManager.AddScene("StartScene", BuildStartScene);
    }

    static void BuildMainMenu()
    {
        GameObject menu = new GameObject("Main Menu");
        // The CanvasGroup is what the console host reads to decide whether the panel's text is
        // seen and whether its Back button is listed.
        GameObject credits = new GameObject("Credits Panel", typeof(CanvasGroup));
        CreditsPanel creditsPanel = credits.AddComponent<CreditsPanel>();
        // Buttons are numbered in hierarchy order, with the menu object first because it was
        // created first: New Game 1, Credits 2, Quit 3, and Back 4 while the credits panel is
        // open.
        MakeButton("New Game", menu.transform, menu.AddComponent<NewGameScript>().StartNewGame);
        MakeButton("Credits", menu.transform, creditsPanel.Show);
        MakeButton("Quit", menu.transform, menu.AddComponent<QuitScript>().Quit);
        Make<TextMeshProUGUI>("Credits Text", credits.transform).text = "Credits: the tavern's makers. Art and sounds are placeholders.";
        MakeButton("Back", credits.transform, creditsPanel.Hide);
    }

    static void BuildStartScene()
    {
        GameObject theCamera = new GameObject("Main Camera");
        GameObject itemsParent = new GameObject("Items");
        foreach (string item in new[] { "slip of paper", "slime book", "thigh mold" })
        {
            Make<Image>(item, itemsParent.transform);
        }
        GameObject character = new GameObject("Character");
        // The console prints seen Images in this child order, so a drawn figure appears as Base,
        // Face, Hair, Shirt, Suspenders.
        foreach (string part in new[] { "Base", "Face", "Hair", "Shirt", "Suspenders" })
        {
            Make<Image>(part, character.transform);
        }
        TextMeshProUGUI namePlate = Make<TextMeshProUGUI>("Name Plate", null);
        TextMeshProUGUI dialogLine = Make<TextMeshProUGUI>("Dialog Line", null);
        // A RectTransform among the types replaces the plain Transform, which the cast further
        // down needs; without it that cast throws.
        GameObject choicePanel = new GameObject("Choice Panel", typeof(RectTransform), typeof(CanvasGroup));
        CanvasGroup gameOver = new GameObject("Game Over", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        // Alpha 0 keeps the panel and its text out of print, and the other two flags keep any
        // button under it off the numbered list.
        gameOver.alpha = 0;
        gameOver.interactable = false;
        gameOver.blocksRaycasts = false;
        Make<TextMeshProUGUI>("Game Over Text", gameOver.transform).text = "GAME OVER";

        // The prefab sits under an inactive holder, so that only its copies are seen and clicked.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        ChoiceButton choiceButton = Make<ChoiceButton>("Choice Button", prefabs.transform);
        // Both fields point inside the prefab's own tree, so Instantiate repoints them at each
        // copy's own Button and label.
        choiceButton.button = choiceButton.gameObject.AddComponent<Button>();
        choiceButton.buttonText = Make<TextMeshProUGUI>("Label", choiceButton.transform);

        // These components share one object and are awoken, started and updated in the order they
        // are added here, because the host walks its behaviour list in order.
        GameObject game = new GameObject("Game");
        SoundController soundController = game.AddComponent<SoundController>();
        soundController.theCamera = theCamera;
        CharacterGenerator characterGenerator = game.AddComponent<CharacterGenerator>();
        characterGenerator.character = character;
        DevianceController devianceController = game.AddComponent<DevianceController>();
        DayCycle day = game.AddComponent<DayCycle>();
        DialogSystem dialog = game.AddComponent<DialogSystem>();
        NameAndDialogController nameAndDialog = game.AddComponent<NameAndDialogController>();
        nameAndDialog.namePlateText = namePlate;
        nameAndDialog.mainDialogText = dialogLine;
        dialog.nameAndDialogController = nameAndDialog;
        dialog.characterGenerator = characterGenerator;
        dialog.gameOver = gameOver;
        dialog.choiceButtonPrefab = choiceButton;
        dialog.choicePanel = (RectTransform)choicePanel.transform;
        GameManager gameManager = game.AddComponent<GameManager>();
        gameManager.dialog = dialog;
        gameManager.day = day;
        gameManager.devianceController = devianceController;
        gameManager.itemsParent = itemsParent;
        gameManager.soundController = soundController;
    }

    // A new object of that name under parent, holding one component of type T.
    static T Make<T>(string name, Transform parent) where T : Component, new()
    {
        GameObject made = new GameObject(name);
        // The constructor puts the object at the root; SetParent moves it under parent, or, with
        // null, back to the end of the root list.
        made.transform.SetParent(parent);
        return made.AddComponent<T>();
    }

    static void MakeButton(string label, Transform parent, UnityAction onClick)
    {
        Button button = Make<Button>(label, parent);
        button.onClick.AddListener(onClick);
        // The host shows a button's text only through this label, found by GetComponentInChildren,
        // and never as free text.
        Make<TextMeshProUGUI>("Label", button.transform).text = label;
    }
}
