/*
 * Runs a text script one command per line; each line is split on '|', with the command name first
 * and its arguments after. QueueDialog fills a queue. Update starts DoEvent for the next line only
 * while doNext is true. DoEvent clears that flag until its own work, including any wait for a key
 * or a choice click, has finished, so commands run strictly in order. A JUMP or a chosen option
 * sets labelJump, and later lines are then skipped until a LABEL line with that name. When the
 * queue runs dry, the day cycle is asked for a new day.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Command names are matched to these members ignoring case, so a line starting with "say" or "Say"
/// selects SAY.
/// </summary>
public enum GameEventType
{
    SAY = 0,
    SHOW_CHARACTER = 1,
    SHOW_BACKGROUND = 2,
    SWITCH_SCENE = 3,
    CHOICE = 4,
    GIVE = 5,
    START_TASK = 6,
    END_TASK = 7,
    JUMP = 8,
    LABEL = 9,
    USEPOINT = 10,
    DEVIANCE=11,
    REMOVE = 12,
    SHOW=13,
    HIDE=14,
    GAMEOVER=15,
    END=16
}
public class DialogSystem : MonoBehaviour
{
    /// <summary>
    /// Script lines waiting to run, already trimmed and consumed front first by Update.
    /// </summary>
    Queue<string> mainEvents = new Queue<string>();
    /// <summary>
    /// True when no command is running; Update only dequeues while it holds.
    /// </summary>
    private bool doNext = true;
    public NameAndDialogController nameAndDialogController;
    public CharacterGenerator characterGenerator;

    /// <summary>
    /// Name of the label being searched for; empty or whitespace means no jump is pending.
    /// </summary>
    private string labelJump = "";
    private int[] flags = new int[1];
    public CanvasGroup gameOver;

    public ChoiceButton choiceButtonPrefab;
    public RectTransform choicePanel;

    void Awake()
    {
        // The choice panel starts invisible and ignores clicks until ShowChoice opens it.
        choicePanel.GetComponent<CanvasGroup>().alpha = 0;
        choicePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
        choicePanel.GetComponent<CanvasGroup>().interactable = false;
    }
    void Update()
    {
        // At most one command starts per frame, and none while an earlier one is still running.
        if(mainEvents.Count>0 && doNext)
        {
            StartCoroutine(DoEvent(mainEvents.Dequeue()));
        }
        else if(mainEvents.Count==0 && doNext)
        {
            // Reached on every frame in which the queue is empty and no command is running.
            GameManager.instance.day.NewDay();
            
        }
    }

    public void QueueDialog(List<string> scriptLines)
    {
        foreach(string line in scriptLines)
        {
            // Trimming drops surrounding whitespace, such as a trailing carriage return, from the
            // whole line; whitespace around inner '|' separators is kept.
            mainEvents.Enqueue(line.Trim());
        }
    }

    private IEnumerator DoEvent(string eventString)
    {
        // Cleared first so that Update starts no other command until the last line of this
        // coroutine sets it back.
        doNext = false;
        bool invalid = false;
        string[] info = eventString.Split('|');

        // A blank line does nothing but still re-enables the queue at the end.
        if (info == null || info.Length == 0 || String.IsNullOrWhiteSpace(info[0]))
        {
            invalid = true;
        }
        // label jump current command
        if(!invalid && !String.IsNullOrWhiteSpace(labelJump))
        {
            // While a jump is pending, only a LABEL line whose name equals labelJump, ignoring
            // case, ends the search; that LABEL and every line before it run nothing.
            if (info[0].ToLower().Equals("label"))
            {
                if (info[1].ToLower().Equals(labelJump.ToLower()))
                {
                    labelJump = "";
                }
                else
                {
                    invalid = true;
                }
            }
            else
            {
                invalid = true;
            }
        }
        if (!invalid)
        {
            Enum.TryParse(typeof(GameEventType), info[0], true, out object parsedEvent);
            if (parsedEvent != null)
            {
                switch ((GameEventType)parsedEvent)
                {
                    case GameEventType.SAY:
                        // SAY|name|text shows the text and waits until a continue key is pressed.
                        yield return StartCoroutine(ShowDialog(info[1], info[2]));
                        break;
                    case GameEventType.SHOW_CHARACTER:
                        // Three customer keywords pick a random generated character, "none" hides
                        // the current one, and any other value is passed lowercased as a character
                        // name.
                        if (info[1].ToLower().Equals("male_customer"))
                        {
                            characterGenerator.GenerateRandomMaleCharacter();
                        }
                        else if (info[1].ToLower().Equals("female_customer"))
                        {
                            characterGenerator.GenerateRandomFemaleCharacter();
                        }
                        else if (info[1].ToLower().Equals("mixed_customer"))
                        {
                            characterGenerator.GenerateRandomMixedCharacter();
                        }
                        else if (info[1].ToLower().Equals("none"))
                        {
                            characterGenerator.HideCharacter();
                        }
                        else
                        {
                            characterGenerator.GenerateNamedCharacter(info[1].ToLower());
                        }
                        break;
                    case GameEventType.SHOW_BACKGROUND:
                        Debug.Log("backgronas  dfasdtg  hasdg");
                        break;
                    case GameEventType.CHOICE:
                        Debug.Log("Executing choice");
                        // Arguments are option texts followed by the same number of labels: for
                        // "choice|Yes|No|yesLabel|noLabel", Length 5 gives n = 2, with texts at
                        // indexes 1–2 and labels at 3–4.
                        int n = (info.Length - 1) / 2;
                        yield return StartCoroutine(ShowChoice(info.ToList().GetRange(1, n), info.ToList().GetRange(1 + n, n)));
                        break;
                    case GameEventType.JUMP:
                        // This only records the target; the skipping happens at the top of DoEvent
                        // for the lines that follow.
                        labelJump = info[1];
                        break;
                    case GameEventType.GIVE:
                        // Inventory entries are stored lowercased, matching the lowercase lookups
                        // in ShowChoice.
                        GameManager.instance.inventory.Add(info[1].ToLower());
                        break;
                    case GameEventType.REMOVE:
                        GameManager.instance.inventory.Remove(info[1].ToLower());
                        break;
                    case GameEventType.USEPOINT:
                        int change = 0;
                        // Text that is not an integer leaves change at 0, so action points are
                        // unchanged.
                        Int32.TryParse(info[1], out change);
                        GameManager.instance.day.ChangeActionPoints(change);
                        break;
                    case GameEventType.DEVIANCE:
                        int devianceChange = 0;
                        // Deviance moves by the parsed amount, or by 0 for text that is not an
                        // integer.
                        Int32.TryParse(info[1], out devianceChange);
                        GameManager.instance.devianceController.deviance += devianceChange;
                        break;
                    case GameEventType.SHOW:
                        // The name refers to a child of GameManager's itemsParent; unknown names
                        // are ignored there.
                        GameManager.instance.ShowGameObjectActive(info[1]);
                        break;
                    case GameEventType.HIDE:
                        GameManager.instance.HideGameObjectActive(info[1]);
                        break;
                    case GameEventType.GAMEOVER:
                        // The game-over screen waits for a continue key and then quits the
                        // application.
                        yield return StartCoroutine(DoGameOver());
                        break;
                    case GameEventType.END:
                        SceneManager.LoadScene("MainMenu");
                        break;

                }
            }
        }
        // Reached after every line, whether it ran or was skipped, so the next queued line can
        // start on a later frame.
        doNext = true;
    }

    private IEnumerator DoGameOver()
    {
        // The overlay is shown and takes input before the wait for the same continue keys that
        // dialog uses.
        gameOver.alpha = 1;
        gameOver.blocksRaycasts = true;
        gameOver.interactable = true;
        List<KeyCode> keyCodes = new List<KeyCode>();
        keyCodes.Add(KeyCode.Space);
        keyCodes.Add(KeyCode.Return);
        keyCodes.Add(KeyCode.RightArrow);
        keyCodes.Add(KeyCode.DownArrow);
        keyCodes.Add(KeyCode.Mouse0);
        yield return StartCoroutine(WaitForKeyDown(keyCodes));
        Application.Quit();
    }

    private IEnumerator ShowDialog(string name, string line)
    {
        // Replace text syntax
        int start = -1;
        int end = -1;
        // Each {word} placeholder is replaced by a random line of the text asset
        // Dialog/WordBanks/word under Resources; a '{' resets any earlier '}', so only a pair in
        // that order is replaced.
        for(int i = 0; i < line.Length; i++)
        {
            if (line[i] == '{')
            {
                start = i;
                end = -1;
            }
            if(line[i] == '}')
            {
                end = i;
            }
            if(start != -1 && end != -1)
            {
                string file = line.Substring(start + 1, end - start - 1);
                string content = Resources.Load<TextAsset>("Dialog/WordBanks/"+file).text;
                // Trim then Split gives one candidate per line; each candidate is trimmed again to
                // drop carriage returns.
                string[] choices = content.Trim().Split('\n');
                // The int overload of Random.Range excludes the upper bound, so any index from 0
                // to Length - 1 can come up.
                int num = UnityEngine.Random.Range(0, choices.Length);
                string choice = choices[num].Trim();
                // For "Hi {x}!" with start 3, end 5 and choice "Bob", the line becomes "Hi Bob!"
                // and i is set to 5, so the loop's increment lands on '!' and the inserted word is
                // not rescanned.
                line = line.Substring(0, start) + choice + line.Substring(end + 1, line.Length - end - 1);
                // The scan goes on right after the inserted word.
                i = start + choice.Length - 1;
                start = -1;
                end = -1;
            }
        }
        // The text is set before the wait so that it stays on screen until a key is pressed.
        nameAndDialogController.setMainDialogText(line);
        nameAndDialogController.setNamePlateText(name);

        List<KeyCode> keyCodes = new List<KeyCode>();
        keyCodes.Add(KeyCode.Space);
        keyCodes.Add(KeyCode.Return);
        keyCodes.Add(KeyCode.RightArrow);
        keyCodes.Add(KeyCode.DownArrow);
        keyCodes.Add(KeyCode.Mouse0);
        yield return StartCoroutine(WaitForKeyDown(keyCodes));
    }

    private IEnumerator WaitForKeyDown(List<KeyCode> keyCodes)
    {
        bool keyHasBeenPressed = false;
        // Polls once per frame; Input.GetKeyDown is true only in the frame a key goes down, so a
        // held key is not counted again.
        while (true)
        {
            foreach (KeyCode keyCode in keyCodes)
            {
                if (Input.GetKeyDown(keyCode))
                {
                    keyHasBeenPressed = true;
                }
            }
            if (keyHasBeenPressed)
                break;
            yield return null;
        }
    }

    private IEnumerator ShowChoice(List<string> choices, List<string> labels)
    {
        choicePanel.GetComponent<CanvasGroup>().alpha = 1;
        choicePanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
        choicePanel.GetComponent<CanvasGroup>().interactable = true;
        // Children are gathered into an array before destroying so that removal does not shift the
        // indexes being read; DestroyImmediate clears the old buttons before new ones are added.
        GameObject[] children = new GameObject[choicePanel.transform.childCount];
        for(int i = 0; i < choicePanel.transform.childCount; i++)
        {
            children[i] = choicePanel.transform.GetChild(i).gameObject;
        }
        foreach(GameObject child in children)
        {
            DestroyImmediate(child);
        }
        bool choiceMade = false;
        int choice = -1;


        // An option may start with a requirement in brackets: "[deviance3]Run" shows "Run" only
        // when the deviance level is at least 3, and "[key]Open" only when the inventory holds
        // "key"; options whose requirement is unmet are left out.
        for(int i = 0; i < choices.Count; i++)
        {
            if(choices[i][0] == '[')
            {
                string[] split = choices[i].Split(']');
                string requirement = split[0].Substring(1);

                if (requirement.StartsWith("deviance"))
                {
                    int num = int.Parse(requirement.Remove(0, 8));
                    if (GameManager.instance.devianceController.level < num)
                        continue;
                }
                else
                {
                    if (!GameManager.instance.inventory.Contains(requirement.ToLower()))
                        continue;
                }
                choices[i] = split[1];
            }

            ChoiceButton newButton = Instantiate<ChoiceButton>(choiceButtonPrefab);
            newButton.SetText(choices[i]);
            // The index keeps the option's position in the original list, so left-out options do
            // not shift which label a click selects.
            newButton.index = i;
            newButton.transform.SetParent(choicePanel.transform);
            newButton.SetButtonEvent(() => { choice = newButton.index; choiceMade = true; }); // Regular anonymous listeners are broken with loops
        }
        // Waits frame by frame until a button's listener sets choiceMade and choice.
        while(!choiceMade)
        {
            yield return null;
        }
        Debug.Log("Choice made:" + choice);
        // An empty label lets the script continue with the next queued line instead of jumping.
        if (!String.IsNullOrWhiteSpace(labels[choice]))
        {
            labelJump = labels[choice];
        }
        choicePanel.GetComponent<CanvasGroup>().alpha = 0;
        choicePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
        choicePanel.GetComponent<CanvasGroup>().interactable = false;
    }
}
