// The host's part: builds the two scenes that the game loads by name, MainMenu and StartScene, in
// code, wiring each field as the scene's inspector would. No Unity scene file is involved.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.AddScene("MainMenu", BuildMainMenu);
        SceneManager.AddScene("StartScene", BuildStartScene);
    }

    static void BuildMainMenu()
    {
        GameObject menu = new GameObject("Main Menu");
        GameObject credits = new GameObject("Credits Panel", typeof(CanvasGroup));
        CreditsPanel creditsPanel = credits.AddComponent<CreditsPanel>();
        MakeButton("New Game", menu.transform, menu.AddComponent<NewGameScript>().StartNewGame);
        MakeButton("Credits", menu.transform, creditsPanel.Show);
        MakeButton("Quit", menu.transform, menu.AddComponent<QuitScript>().Quit);
        MakeText("Credits Text", credits.transform).text = "Credits: the tavern's makers. Art and sounds are placeholders.";
        MakeButton("Back", credits.transform, creditsPanel.Hide);
    }

    static void BuildStartScene()
    {
        GameObject theCamera = new GameObject("Main Camera");
        GameObject itemsParent = new GameObject("Items");
        foreach (string item in new[] { "slip of paper", "slime book", "thigh mold" })
        {
            MakeImage(item, itemsParent.transform);
        }
        GameObject character = new GameObject("Character");
        foreach (string part in new[] { "Base", "Face", "Hair", "Shirt", "Suspenders" })
        {
            MakeImage(part, character.transform);
        }
        TextMeshProUGUI namePlate = MakeText("Name Plate", null);
        TextMeshProUGUI dialogLine = MakeText("Dialog Line", null);
        GameObject choicePanel = new GameObject("Choice Panel", typeof(RectTransform), typeof(CanvasGroup));
        CanvasGroup gameOver = new GameObject("Game Over", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        gameOver.alpha = 0;
        gameOver.interactable = false;
        gameOver.blocksRaycasts = false;
        MakeText("Game Over Text", gameOver.transform).text = "GAME OVER";

        // The prefab sits under an inactive holder, so that only its copies are seen and clicked.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject choiceButtonObject = new GameObject("Choice Button");
        choiceButtonObject.transform.SetParent(prefabs.transform);
        ChoiceButton choiceButton = choiceButtonObject.AddComponent<ChoiceButton>();
        choiceButton.button = choiceButtonObject.AddComponent<Button>();
        choiceButton.buttonText = MakeText("Label", choiceButtonObject.transform);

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

    static TextMeshProUGUI MakeText(string name, Transform parent)
    {
        GameObject text = new GameObject(name);
        text.transform.SetParent(parent);
        return text.AddComponent<TextMeshProUGUI>();
    }

    static void MakeImage(string name, Transform parent)
    {
        GameObject image = new GameObject(name);
        image.transform.SetParent(parent);
        image.AddComponent<Image>();
    }

    static void MakeButton(string label, Transform parent, UnityAction onClick)
    {
        GameObject button = new GameObject(label);
        button.transform.SetParent(parent);
        button.AddComponent<Button>().onClick.AddListener(onClick);
        MakeText("Label", button.transform).text = label;
    }
}
