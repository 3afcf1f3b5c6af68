/*
 * Drives the daily loop. Each NewDay refills the action points and asks GenerateScript for one
 * long list of dialog commands, which it queues on the dialog system in a single call.
 * GenerateScript joins text assets loaded by ReadScript with say, choice, label and jump lines. It
 * picks those pieces by day number, deviance level, random rolls and inventory entries checked
 * through Have. State carried between calls lives in dayCount, lastLevel, lastDeviance and the
 * shared character pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DayCycle : MonoBehaviour
{
    /// <summary>
    /// Starts at 0, so the first NewDay from Start makes it 1, which selects the fixed first-day
    /// script.
    /// </summary>
    public int dayCount;

    //how many actions the player can make per day
    public int actionPointMax;

    //how many actions the player still has to do
    public int actionPoints;

    /// <summary>
    /// Alternatives are picked uniformly at random. The dev food list is drawn from only at
    /// deviance level 1 or more.
    /// </summary>
    List<string> genericScripts;
    List<string> devFoodScripts;
    /// <summary>
    /// Each name below is the asset name under Resources/Dialog that ReadScript loads. A name with
    /// no matching asset makes ReadScript throw.
    /// </summary>
    string tableWipeScriptName;
    string sweepFloorScriptName;
    string doDishesScriptName;
    string summoningScriptName;
    string sorcery;
    string findSlip;
    string sennal1;
    string sennal2;
    string rijan1;
    string rijan2;
    string rijan3;
    string rijan4;
    string mugscript;
    string gameover;
    string lorraine;
    string thighs;
    string readbook;
    string donothing;
    string edric1;
    string edric2;
    string hornybard;
    string martialarts;
    string carve;
    string dayend;
    string daydev;
    string daylvl1;
    string daylvl2;
    string daylvl3;
    string endgame;
    string rochelle1;

    //the level and deviance that the last GenerateScript saw
    int lastLevel;
    int lastDeviance;

    /// <summary>
    /// Sets defaults before Unity deserializes the component, so an actionPointMax saved on the
    /// component replaces the 5 set here.
    /// </summary>
    public DayCycle()
    {
        actionPointMax = 5;
        genericScripts = new List<string>() { "male drink 1", "male drink 2", "male drink 3", "male drink 4", "female drink 1", "female drink 2", "female drink 3", "female drink 4", "male food 1", "male food 2", "male food 3", "male food 4", "female food 1", "female food 2", "female food 3", "female food 4" };
        devFoodScripts = new List<string>() { "male food 1 dev", "male food 2 dev", "male food 3 dev", "male food 4 dev", "female food 1 dev", "female food 2 dev", "female food 3 dev", "female food 4 dev" };
        tableWipeScriptName = "table wipe";
        sweepFloorScriptName = "sweep floor";
        doDishesScriptName = "do dishes";
        summoningScriptName = "Try summoning";
        sorcery = "Try some sorcery";
        findSlip = "get slip";
        sennal1 = "Sennal1";
        sennal2 = "Sennal2";
        rijan1 = "rijan 1";
        rijan2 = "rijan 2";
        rijan3 = "rijan 3";
        rijan4 = "rijan 4";
        mugscript = "drink orders human";
        gameover = "speedrun";
        lorraine = "Lorraine";
        thighs = "thigh mold";
        readbook = "read book";
        donothing = "Do nothing";
        edric1 = "Edric1";
        edric2 = "Edric2";
        hornybard = "horny bard drink";
        martialarts = "Learn some martial arts";
        carve = "carve some wood";
        dayend = "day end no dev";
        daydev = "day end plus dev";
        daylvl1 = "day end dev lvlup 1";
        daylvl2 = "day end dev lvlup 2";
        daylvl3 = "day end dev lvlup 3";
        endgame = "end game";
        rochelle1 = "rochelle1";
    }

    // Start is called before the first frame update
    void Start()
    {
        NewDay();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //starts a new day and loads the scripts for that day
    public void NewDay()
    {
        // Incremented before GenerateScript runs, because GenerateScript reads dayCount to choose
        // the day's script.
        dayCount++;
        actionPoints = actionPointMax;
        List<string> newScript = GenerateScript();
        GameManager.instance.dialog.QueueDialog(newScript);
    }

    /// <summary>
    /// Subtracts the given amount: a positive value spends points and a negative one refunds them.
    /// Nothing clamps the result at zero or at actionPointMax.
    /// </summary>
    public void ChangeActionPoints(int i)
    {
        actionPoints -= i;
    }

    public List<string> GenerateScript()
    {
        List<string> output = new List<string>();
        // The lines are only built here and played later, so what a day changed is known at the
        // next call: from day 2 on, the script opens with the last day's evening, comparing the
        // level and deviance with those that the last call saw.
        if (dayCount > 1)
        {
            // Range(0, 10) <= 4 holds for 0 to 4, a 5 in 10 chance. At level 4 this can add the
            // level-one evening on top of whatever the checks below add.
            if (GameManager.instance.devianceController.level >= 4 && UnityEngine.Random.Range(0, 10) <= 4)
            {
                output.AddRange(ReadScript(daylvl1));
            }
            // A change to level 1, 2 or 3 plays that level's evening, while a change to 0 or 4
            // matches none and adds no evening. Deviance is compared only when the level stayed
            // the same: for example, deviance going from 3 to 4 stays at level 1 and plays the
            // plus-deviance evening.
            if (GameManager.instance.devianceController.level != lastLevel)
            {
                if (GameManager.instance.devianceController.level == 1)
                {
                    output.AddRange(ReadScript(daylvl1));
                }
                else if (GameManager.instance.devianceController.level == 2)
                {
                    output.AddRange(ReadScript(daylvl2));
                }
                else if (GameManager.instance.devianceController.level == 3)
                {
                    output.AddRange(ReadScript(daylvl3));
                }
            }
            else
            {
                if (GameManager.instance.devianceController.deviance != lastDeviance)
                {
                    output.AddRange(ReadScript(daydev));
                }
                else
                {
                    output.AddRange(ReadScript(dayend));
                }
            }
        }
        // Stored after the comparison, so on day 1 these values become the baseline for day 2 in
        // place of the zero defaults.
        lastLevel = GameManager.instance.devianceController.level;
        lastDeviance = GameManager.instance.devianceController.deviance;
        //fixed script for day1
        if (dayCount == 1)
        {
            // The two rolls are independent, so the same generic script can appear twice.
            for (int i = 0; i < 2; i++)
            {
                int rand = UnityEngine.Random.Range(0, genericScripts.Count);
                output.AddRange(ReadScript(genericScripts[rand]));
            }
            output.AddRange(ReadScript(edric1));
            output.Add($"say|Me|Time to do some chores");
            // A choice line lists all option texts and then all label keys in the same order, and
            // each key matches a label line below.
            output.Add("choice|Wipe the tables|Do the dishes|Sweep the floor|table wipe|do dishes|sweep floor");
            output.Add("label|table wipe");
            output.AddRange(ReadScript(tableWipeScriptName));
            output.Add("jump|continue");
            output.Add("label|do dishes");
            output.AddRange(ReadScript(doDishesScriptName));
            output.Add("jump|continue");
            output.Add("label|sweep floor");
            // The last block needs no jump, because it runs straight into the continue label.
            output.AddRange(ReadScript(sweepFloorScriptName));

            output.Add("label|continue");
        }
        //day dependant on choosen scripts for the remainder
        else
        {
            List<string> charactersLeft = new List<string>();
            // A copy, so removing a name from it only stops that character from appearing twice
            // today. Removing from allCharacters itself drops the character from later days too.
            charactersLeft.AddRange(GameManager.instance.dialog.characterGenerator.allCharacters);
            // On day 3 at level 3 or more, this script is queued first, and the visitors and
            // chores are still generated after it.
            if (dayCount == 3 && GameManager.instance.devianceController.level >= 3)
            {
                output.AddRange(ReadScript(gameover));
            }
            bool haslorraine = false;
            // Three visitor slots. Each has a 1 in 3 chance of a generic customer and a 2 in 3
            // chance of a named character.
            for (int i = 0; i < 3; i++)
            {
                if (UnityEngine.Random.Range(0, 3) == 0)
                {
                    //lorraine easter egg
                    if (!Have("slime book") && UnityEngine.Random.Range(0, 3) == 0 && !haslorraine)
                    {
                        output.AddRange(ReadScript(lorraine));
                        haslorraine = true;
                    }
                    else if (GameManager.instance.devianceController.level >= 1 && UnityEngine.Random.Range(0, 8) == 0)
                    {
                        int index = UnityEngine.Random.Range(0, devFoodScripts.Count);
                        output.AddRange(ReadScript(devFoodScripts[index]));
                    }
                    else
                    {
                        int index = UnityEngine.Random.Range(0, genericScripts.Count);
                        output.AddRange(ReadScript(genericScripts[index]));
                    }
                }
                else
                {
                    // Indexing stays in range: this method removes only sennal, rijan and edric
                    // from allCharacters, so at least three names remain, and each of the three
                    // slots removes at most one name from the copy.
                    int index = UnityEngine.Random.Range(0, charactersLeft.Count);
                    string name = charactersLeft[index];
                    switch (name)
                    {
                        case "sennal":
                            // Inventory entries record which chapter was seen. The final chapter
                            // removes the character from allCharacters as soon as it is queued, so
                            // later days no longer draw them.
                            if (Have("sennal1"))
                            {
                                output.AddRange(ReadScript(sennal2));
                                GameManager.instance.dialog.characterGenerator.allCharacters.Remove(name);
                            }
                            else
                            {
                                output.AddRange(ReadScript(sennal1));
                            }
                            break;
                        case "rijan":
                            // Checked from the latest entry down, so the next unseen chapter
                            // plays: for example, with rijan1 and rijan2 held, rijan3 is queued.
                            if (Have("rijan3"))
                            {
                                output.AddRange(ReadScript(rijan4));
                                GameManager.instance.dialog.characterGenerator.allCharacters.Remove(name);
                            }
                            else if (Have("rijan2"))
                            {
                                output.AddRange(ReadScript(rijan3));
                            }
                            else if (Have("rijan1"))
                            {
                                output.AddRange(ReadScript(rijan2));
                            }
                            else
                            {
                                output.AddRange(ReadScript(rijan1));
                            }
                            break;
                        case "edric":
                            if (Have("edric1"))
                            {
                                output.AddRange(ReadScript(edric2));
                                GameManager.instance.dialog.characterGenerator.allCharacters.Remove(name);
                            }
                            else
                            {
                                output.AddRange(ReadScript(edric1));
                            }
                            break;
                        case "mug":
                            if (GameManager.instance.devianceController.level >= 3)
                            {
                                output.AddRange(ReadScript(mugscript));
                            }
                            else
                            {
                                // continue skips the Remove below, so this slot adds nothing and
                                // mug can be drawn again in a later slot the same day.
                                continue;
                            }
                            break;

                        case "horny bard":
                            output.AddRange(ReadScript(hornybard));
                            break;

                        case "rochelle":
                            // Without slime1, or once rochelle1 is held, the slot adds nothing,
                            // but rochelle is still removed for today.
                            if (Have("slime1") && !Have("rochelle1"))
                            {
                                output.AddRange(ReadScript(rochelle1));
                            }
                            break;
                        default:
                            {
                                int i2 = UnityEngine.Random.Range(0, genericScripts.Count);
                                output.AddRange(ReadScript(genericScripts[i2]));
                            }
                            break;
                    }
                    charactersLeft.Remove(name);
                }
            }
            output.Add($"say|Me|Time to do some chores");
            // Options and keys grow in step, so the n-th option stays paired with the n-th key.
            // The four base options are always offered.
            string choiceOption = "Wipe the tables|Do the dishes|Sweep the floor|[slip of paper]Try summoning";
            string choiceKey = "table wipe|do dishes|sweep floor|summoning";
            // Each extra option rolls on its own. Most need a deviance level and a 1 in 3 roll,
            // Read book depends only on inventory, and Leave is a 5 in 10 roll at level 4.
            if (GameManager.instance.devianceController.level >= 2 && UnityEngine.Random.Range(0, 3) == 0)
            {
                choiceOption += "|Try sorcery";
                choiceKey += $"|sorcery";
            }
            if (Have("slime book") && !Have("slime1"))
            {
                choiceOption += "|Read book";
                choiceKey += "|slimebook";
            }
            if (GameManager.instance.devianceController.level >= 1 && UnityEngine.Random.Range(0, 3) == 0)
            {
                choiceOption += "|Do nothing";
                choiceKey += "|nothing";
            }
            if (GameManager.instance.devianceController.level >= 2 && UnityEngine.Random.Range(0, 3) == 0)
            {
                choiceOption += "|Learn some martial arts";
                choiceKey += "|martialarts";
            }
            if (GameManager.instance.devianceController.level >= 1 && UnityEngine.Random.Range(0, 3) == 0)
            {
                choiceOption += "|Carve some wood";
                choiceKey += "|carve";
            }
            //leave choice
            if (GameManager.instance.devianceController.level >= 4 && UnityEngine.Random.Range(0, 10) <= 4)
            {
                choiceOption += "|Leave";
                choiceKey += "|leave";
            }
            output.Add("choice|" + choiceOption + "|" + choiceKey);
            // Every label block is written even when its option was not offered today. A block is
            // reached only through the choice, and its closing jump skips the blocks after it.
            output.Add("label|table wipe");
            output.AddRange(ReadScript(tableWipeScriptName));
            output.Add("jump|continue");
            output.Add("label|do dishes");
            output.AddRange(ReadScript(doDishesScriptName));
            output.Add("jump|continue");
            output.Add("label|sweep floor");
            output.AddRange(ReadScript(sweepFloorScriptName));
            // Range(0, 4) <= 1 gives a 2 in 4 chance of finding the slip after sweeping, but only
            // while neither the slip of paper nor the did summon entry is held.
            if (!Have("slip of paper") && !Have("did summon") && UnityEngine.Random.Range(0, 4) <= 1)
            {
                output.AddRange(ReadScript(findSlip));
            }
            output.Add("jump|continue");
            output.Add("label|summoning");
            output.AddRange(ReadScript(summoningScriptName));
            output.Add("jump|continue");
            output.Add("label|sorcery");
            output.AddRange(ReadScript(sorcery));
            output.Add("jump|continue");
            output.Add("label|slimebook");
            output.AddRange(ReadScript(readbook));
            output.Add("jump|continue");
            output.Add("label|nothing");
            output.AddRange(ReadScript(donothing));
            output.Add("jump|continue");
            output.Add("label|martialarts");
            output.AddRange(ReadScript(martialarts));
            output.Add("jump|continue");
            output.Add("label|carve");
            output.AddRange(ReadScript(carve));
            output.Add("jump|continue");
            output.Add("label|leave");
            output.AddRange(ReadScript(endgame));
            output.Add("jump|continue");
            // All chore branches rejoin here, so the chance below applies whichever chore was
            // picked.
            output.Add("label|continue");

            //chance to find the thigh thing
            if (GameManager.instance.devianceController.level >= 1 && UnityEngine.Random.Range(0, 8) == 0)
            {
                output.AddRange(ReadScript(thighs));
            }
        }
        return output;
    }

    /// <summary>
    /// Inventory entries are plain strings, so story markers such as sennal1 and items such as
    /// slime book are tested the same way.
    /// </summary>
    public bool Have(string item)
    {
        return GameManager.instance.inventory.Contains(item);
    }

    //read a text line to the dialog systemreturns a list of string
    public List<string> ReadScript(string scriptName)
    {
        // Read the entire file from Resources, which a built player packs
        string file_contents = Resources.Load<TextAsset>("Dialog/" + scriptName).text;
        // Splitting on newline and then trimming removes the carriage return from CRLF files. A
        // trailing newline leaves a final empty entry: for example, "a\r\nb\n" gives a, b and an
        // empty string.
        string[] lines = file_contents.Split('\n');
        List<string> scriptLines = new List<string>();
        foreach (string line in lines)
        {
            scriptLines.Add(line.Trim());
        }
        return scriptLines;
    }
}
