/*
 * Drives the game through the console host with xUnit. Play registers the scenes and asks for one,
 * then runs a single Host.Frame so that the scene is built. It queues any given script lines into
 * that scene's DialogSystem, runs Host.Run on scripted input and returns all that was printed.
 * Many tests compare that text; others play StartScene with empty input, which stops at the first
 * wait, and then call the game's components directly, sampling random ones such as
 * DayCycle.GenerateScript many times. Presses answers until a condition holds, so a whole day can
 * be played without counting its waits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game keeps static state (GameManager.instance, the loaded scene).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // Loads a scene that the start builds; the lines given are queued before the scene's first
    // frame, so they play ahead of day 1. Runs until the input ends and returns what was printed.
    static string Play(string scene, string input, params string[] lines)
    {
        // Run returns when ReadLine gives null or Application.Quit was called, so the input's end
        // is the end of each play.
        return Play(scene, new StringReader(input), lines);
    }

    static string Play(string scene, TextReader input, params string[] lines)
    {
        Scenes.Register();
        SceneManager.LoadScene(scene);
        // LoadScene only sets sceneToLoad, so this frame still runs the previous test's scene
        // once, then destroys it and builds the new one. Awake and Start wait for Run's first
        // frame, after the screen is set to the StringWriter, so sounds started there are
        // captured.
        Host.Frame();
        // MainMenu has no DialogSystem, hence the null-conditional.
        Host.Find<DialogSystem>()?.QueueDialog(lines.ToList());
        StringWriter screen = new StringWriter();
        Host.Run(input, screen);
        return screen.ToString();
    }

    // Whether the day's lines hold the first said line of that script.
    static bool Plays(List<string> day, string script)
    {
        // The first say line serves as the script's mark; a script with no say line would make
        // First throw.
        return day.Contains(Host.Find<DayCycle>().ReadScript(script).First(line => line.StartsWith("say|")));
    }

    // Generates later days until one plays the script, within a bound.
    static bool SomeDayPlays(string script)
    {
        // 300 draws make a miss unlikely for a script drawn at random, but false only means none
        // of them drew it.
        return Enumerable.Range(0, 300).Any(i => Plays(Host.Find<DayCycle>().GenerateScript(), script));
    }

    static void StartDay(int day, int deviance, params string[] items)
    {
        // With empty input the run stops at the first wait, so the day has begun; the day,
        // deviance and items are then set directly.
        Play("StartScene", "");
        Host.Find<DayCycle>().dayCount = day;
        GameManager.instance.devianceController.deviance = deviance;
        GameManager.instance.inventory.AddRange(items);
    }

    // Answers "1" to every wait (a key press, or the first button) until the condition holds.
    class Presses : TextReader
    {
        public Func<bool> until;
        int count;

        public override string ReadLine()
        {
            // until is checked before every answer, and after 201 answers null ends the run
            // anyway, so a game that never meets the condition cannot hang the test. "1" is a
            // Return press when no button is listed, or a click on the first button.
            return until() || count++ > 200 ? null : "1";
        }
    }

    [Fact]
    public void CreditsShowsTheCreditsAndBackHidesThem()
    {
        // Trace: the menu lists 1 to 3; "2" clicks Credits, expected to show the text and add Back
        // as 4; "4" clicks Back. The numbered list is printed at every wait, the credits text only
        // once since it is not set again.
        string screen = Play("MainMenu", "2\n4\n");
        string menu = "1. New Game\n2. Credits\n3. Quit\n";
        Assert.Equal(menu + "Credits: the tavern's makers. Art and sounds are placeholders.\n" + menu + "4. Back\n" + menu, screen);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Quit sets the host's quit flag, so Run returns after that frame and the second line is
        // never read.
        Assert.Equal("1. New Game\n2. Credits\n3. Quit\n", Play("MainMenu", "3\n1\n"));
    }

    [Fact]
    public void NewGameShowsTheFirstLineWithItsSpeaker()
    {
        string screen = Play("MainMenu", "1\n");
        NameAndDialogController names = Host.Find<NameAndDialogController>();
        Assert.Equal("Customer", names.namePlateText.text);
        // The run ends at the first wait after New Game; the line before the speaker ends in "]",
        // a printed Image.
        Assert.EndsWith("]\nCustomer\n" + names.mainDialogText.text + "\n", screen);
    }

    [Fact]
    public void NewGameCarriesDayOneThroughTheChoresIntoDayTwo()
    {
        // While the menu is loaded ?. gives null, and null == 2 is false, so pressing goes on
        // until StartScene's DayCycle reaches day 2.
        string screen = Play("MainMenu", new Presses { until = () => Host.Find<DayCycle>()?.dayCount == 2 });
        // Answering "1" picks Wipe the tables, the first chore, whose line follows with the
        // speaker Me.
        Assert.Contains("Time to do some chores\n1. Wipe the tables\n2. Do the dishes\n3. Sweep the floor\nMe\nI wipe every table until it shines.\n", screen);
        Assert.Contains("The last customer leaves. A quiet day, like any other.", screen);
        Assert.Equal(2, Host.Find<DayCycle>().dayCount);
        Assert.Contains("edric1", GameManager.instance.inventory);
    }

    [Fact]
    public void DayOneHasTwoOrdersEdricAndTheChores()
    {
        StartDay(1, 0);
        List<string> day = Host.Find<DayCycle>().GenerateScript();
        Assert.Equal(2, day.Count(line => line.EndsWith("_customer")));
        Assert.True(Plays(day, "Edric1"));
        // A choice line lists the option texts and then, in the same order, the label each one
        // jumps to.
        Assert.Contains("choice|Wipe the tables|Do the dishes|Sweep the floor|table wipe|do dishes|sweep floor", day);
        Assert.False(Plays(day, "day end no dev"));
        Assert.Equal("label|continue", day.Last());
    }

    [Fact]
    public void LaterDaysFollowTheStorylinesByInventory()
    {
        // With the first chapters' items held, the next chapters are expected to be drawable, the
        // held ones not again, and a character whose story runs is taken out of the random pool.
        StartDay(2, 0, "edric1", "slime1", "rochelle1");
        List<string> characters = Host.Find<CharacterGenerator>().allCharacters;
        Assert.True(SomeDayPlays("Edric2"));
        Assert.DoesNotContain("edric", characters);
        Assert.True(SomeDayPlays("Sennal1") && SomeDayPlays("rijan 1"));
        Assert.False(SomeDayPlays("Edric1") || SomeDayPlays("rochelle1") || SomeDayPlays("drink orders human"));
        GameManager.instance.inventory.Add("sennal1");
        Assert.True(SomeDayPlays("Sennal2"));
        Assert.DoesNotContain("sennal", characters);
        GameManager.instance.inventory.Add("rijan1");
        Assert.True(SomeDayPlays("rijan 2"));
        GameManager.instance.inventory.Add("rijan2");
        Assert.True(SomeDayPlays("rijan 3"));
        GameManager.instance.inventory.Add("rijan3");
        Assert.True(SomeDayPlays("rijan 4"));
        Assert.DoesNotContain("rijan", characters);
        // Removing the item makes its chapter drawable again, so the check goes by inventory, not
        // by what was played.
        GameManager.instance.inventory.Remove("rochelle1");
        Assert.True(SomeDayPlays("rochelle1"));
        // Deviance 9 is level 3 by the table in DevianceLevelsChangeAtTheirBoundaries.
        GameManager.instance.devianceController.deviance = 9;
        Assert.True(SomeDayPlays("drink orders human"));
    }

    [Fact]
    public void ChoresAreOfferedByLevelAndInventory()
    {
        StartDay(2, 0);
        DayCycle day = Host.Find<DayCycle>();
        // At day 2 with no items the chores include summoning, gated by its [slip of paper] need;
        // 30 draws check this exact line each time.
        string plain = "choice|Wipe the tables|Do the dishes|Sweep the floor|[slip of paper]Try summoning|table wipe|do dishes|sweep floor|summoning";
        Assert.All(Enumerable.Range(0, 30), i => Assert.Contains(plain, day.GenerateScript()));
        // The slime book adds Read book, jumping to slimebook, in every one of 30 draws; once
        // slime1 is held too the plain line comes back.
        GameManager.instance.inventory.Add("slime book");
        Assert.All(Enumerable.Range(0, 30), i => Assert.Contains(day.GenerateScript(), line => line.StartsWith("choice|") && line.Contains("|Read book|") && line.EndsWith("|slimebook")));
        GameManager.instance.inventory.Add("slime1");
        Assert.All(Enumerable.Range(0, 30), i => Assert.Contains(plain, day.GenerateScript()));
        // Level 4; each extra chore must appear in at least one of 100 first choice lines, since
        // they are offered at random.
        GameManager.instance.devianceController.deviance = 14;
        string[] extras = { "|Try sorcery|", "|Do nothing|", "|Learn some martial arts|", "|Carve some wood|", "|Leave|" };
        List<string> choices = Enumerable.Range(0, 100).Select(i => day.GenerateScript().First(line => line.StartsWith("choice|"))).ToList();
        Assert.All(extras, extra => Assert.Contains(choices, choice => choice.Contains(extra)));
    }

    [Fact]
    public void SpeedrunPlaysOnDayThreeAtLevelThree()
    {
        // Deviance 8 is level 2 and 9 is level 3, so the speedrun script is expected only at level
        // 3 and only on day 3.
        StartDay(3, 8);
        DayCycle day = Host.Find<DayCycle>();
        Assert.False(Plays(day.GenerateScript(), "speedrun"));
        GameManager.instance.devianceController.deviance = 9;
        Assert.True(Plays(day.GenerateScript(), "speedrun"));
        day.dayCount = 4;
        Assert.False(Plays(day.GenerateScript(), "speedrun"));
    }

    [Fact]
    public void TheEveningTellsWhatTheLastDayChanged()
    {
        StartDay(2, 0);
        DayCycle day = Host.Find<DayCycle>();
        DevianceController deviance = GameManager.instance.devianceController;
        // StartDay left deviance at 0; a rise to 1 stays at level 0 and is expected to give the
        // plus evening, while 2, 5 and 9 are the first values of levels 1, 2 and 3 and give the
        // level-up evening instead.
        Assert.True(Plays(day.GenerateScript(), "day end no dev"));
        deviance.deviance = 1;
        Assert.True(Plays(day.GenerateScript(), "day end plus dev"));
        foreach ((int value, string evening) in new[] { (2, "day end dev lvlup 1"), (5, "day end dev lvlup 2"), (9, "day end dev lvlup 3") })
        {
            deviance.deviance = value;
            List<string> lines = day.GenerateScript();
            Assert.True(Plays(lines, evening));
            Assert.False(Plays(lines, "day end plus dev"));
        }
    }

    [Fact]
    public void NewDayRefillsTheActionPoints()
    {
        StartDay(1, 0);
        DayCycle day = Host.Find<DayCycle>();
        day.actionPoints = 0;
        // NewDay is expected to refill to actionPointMax and move the day from 1 to 2.
        day.NewDay();
        Assert.Equal(day.actionPointMax, day.actionPoints);
        Assert.Equal(2, day.dayCount);
    }

    [Fact]
    public void SayFillsTheNamePlateAndTheLineFromAWordBank()
    {
        // Each drink is shorter than "{drink}", which once made the scan skip "{food}".
        string screen = Play("StartScene", "", "say|Bob|A {drink} {food} here");
        NameAndDialogController names = Host.Find<NameAndDialogController>();
        Func<string, string[]> bank = name => File.ReadAllLines(AppContext.BaseDirectory + "Assets/Resources/Dialog/WordBanks/" + name + ".txt");
        Assert.Equal("Bob", names.namePlateText.text);
        // Every drink and food pairing is built, so whatever words the banks gave match; the banks
        // are read from the output folder, as Resources does.
        Assert.Contains(names.mainDialogText.text, bank("drink").SelectMany(drink => bank("food").Select(food => "A " + drink + " " + food + " here")));
        Assert.EndsWith("Bob\n" + names.mainDialogText.text + "\n", screen);
    }

    [Fact]
    public void ChoiceShowsTheOptionsWhoseNeedIsMetAndJumpsToThePickedLabel()
    {
        string[] choice = { "choice|[slip of paper]Summon|Stay|[deviance1]Dance|l1|l2|l3", "label|l1", "say|A|one", "label|l2", "say|A|two", "label|l3", "say|A|three" };
        // Without the slip of paper and at deviance 0 only Stay is offered, as 1, so "1" jumps to
        // l2 and the line after label l1 never shows.
        string screen = Play("StartScene", "1\n", choice);
        Assert.Contains("1. Stay\nA\ntwo\n", screen);
        Assert.DoesNotContain("one", screen);
        // The give and deviance|2, which is level 1, meet both needs, so all three options are
        // listed and "3" jumps to l3.
        screen = Play("StartScene", "3\n", new[] { "give|slip of paper", "deviance|2" }.Concat(choice).ToArray());
        Assert.Contains("1. Summon\n2. Stay\n3. Dance\nA\nthree\n", screen);
    }

    [Fact]
    public void JumpSkipsToItsLabel()
    {
        // Labels are expected to match without regard to case: Here lands on here, passing over
        // elsewhere.
        string screen = Play("StartScene", "", "jump|Here", "say|A|skipped", "label|elsewhere", "say|A|skipped too", "label|here", "say|A|landed");
        Assert.DoesNotContain("skipped", screen);
        Assert.EndsWith("A\nlanded\n", screen);
    }

    [Fact]
    public void ItemsPointsAndDevianceChangeAsTheLinesSay()
    {
        // Items are expected to be stored lower case and removed without regard to case, and
        // usepoint|many to spend nothing, so only 2 points are gone.
        Play("StartScene", "", "give|Slime Book", "give|thigh mold", "remove|Thigh Mold", "usepoint|2", "usepoint|many", "deviance|3", "say|A|done");
        Assert.Equal(new[] { "slime book" }, GameManager.instance.inventory);
        Assert.Equal(Host.Find<DayCycle>().actionPointMax - 2, Host.Find<DayCycle>().actionPoints);
        Assert.Equal(3, GameManager.instance.devianceController.deviance);
    }

    [Fact]
    public void ShowAndHideAnItem()
    {
        string screen = Play("StartScene", "", "show|slime book", "show|Slip of Paper", "hide|slip of paper", "say|A|look");
        // Nothing is printed until the wait on the say line, so the slip of paper shown and hidden
        // before it never appears; the two looping sounds print first, from the scene's start.
        Assert.StartsWith("(sound: BarAmbiance, looping)\n(sound: FranceBardMusic, looping)\n[slime book]\nA\nlook\n", screen);
    }

    [Fact]
    public void ShowCharacterDrawsEachKind()
    {
        // Four Return presses go through five says, the last shown when input ends; Edric draws
        // only a Base, and mixed followed by none before the next say prints nothing new between 3
        // and 4.
        string screen = Play("StartScene", "\n\n\n\n", "show_character|male_customer", "say|A|1", "show_character|female_customer", "say|A|2",
            "show_character|Edric", "say|A|3", "show_character|mixed_customer", "show_character|none", "say|A|4", "say|A|5");
        Assert.Contains("[Base: male base]\n[Face: male face]\n[Hair: male hair]\n[Shirt: male shirt]\nA\n1\n", screen);
        Assert.Contains("[Base: female base]\n[Face: female face]\n[Hair: female hair]\n[Shirt: female shirt]\nA\n2\n", screen);
        Assert.Contains("[Base: edric]\nA\n3\nA\n4\nA\n5\n", screen);
    }

    [Fact]
    public void MixedCustomersDrawFromBothPoolsWithMaleSuspenders()
    {
        Play("StartScene", "");
        CharacterGenerator generator = Host.Find<CharacterGenerator>();
        Func<string, Image> part = name => generator.character.transform.Find(name).GetComponent<Image>();
        HashSet<string> drawn = new HashSet<string>();
        // 100 draws should reach every part of both pools, with Suspenders only ever showing the
        // male sprite.
        for (int i = 0; i < 100; i++)
        {
            generator.GenerateRandomMixedCharacter();
            drawn.UnionWith(new[] { "Base", "Face", "Hair", "Shirt", "Suspenders" }.Where(name => part(name).enabled).Select(name => part(name).sprite.name));
        }
        Assert.Equal(new[] { "female base", "female face", "female hair", "female shirt", "male base", "male face", "male hair", "male shirt", "male suspenders" }, drawn.OrderBy(name => name));
        // A named character is expected to use the Base alone, with its name as the sprite.
        generator.GenerateNamedCharacter("rijan");
        Assert.Equal(new[] { true, false, false, false, false }, new[] { "Base", "Face", "Hair", "Shirt", "Suspenders" }.Select(name => part(name).enabled));
        Assert.Equal("rijan", part("Base").sprite.name);
    }

    [Fact]
    public void GameOverQuitsAfterAKey()
    {
        // The first Return after GAME OVER is expected to quit, so the say line after it never
        // prints.
        string screen = Play("StartScene", "\n\n", "gameover", "say|A|after");
        Assert.EndsWith("GAME OVER\n", screen);
    }

    [Fact]
    public void EndGoesToTheMenuAndANewGameHasItsOwnGameManager()
    {
        // end is expected to load the menu, where "1" starts a new game; instance must then be the
        // new scene's GameManager, not the destroyed one.
        string screen = Play("StartScene", "1\n", "end");
        Assert.Contains("1. New Game\n2. Credits\n3. Quit\n", screen);
        Assert.Same(Host.Find<GameManager>(), GameManager.instance);
    }

    [Fact]
    public void DevianceLevelsChangeAtTheirBoundaries()
    {
        // Made outside Play, it joins whatever scene is loaded, and no frame runs, so no Awake or
        // Update. Levels: up to 1 is 0, 2 to 4 is 1, 5 to 8 is 2, 9 to 13 is 3, 14 is 4.
        DevianceController controller = new GameObject("Deviance").AddComponent<DevianceController>();
        foreach ((int deviance, int level) in new[] { (-3, 0), (1, 0), (2, 1), (4, 1), (5, 2), (8, 2), (9, 3), (13, 3), (14, 4) })
        {
            controller.deviance = deviance;
            Assert.Equal(level, controller.level);
        }
    }

    [Fact]
    public void BothLoopsPlayAndAOneShotSoundGoesOnceItEnds()
    {
        Play("StartScene", "");
        SoundController sounds = Host.Find<SoundController>();
        Func<List<AudioSource>> sources = () => sounds.theCamera.components.OfType<AudioSource>().ToList();
        Assert.Equal(new[] { "BarAmbiance", "FranceBardMusic" }, sources().Where(source => source.loop).Select(source => source.clip.name));
        // Host.Frame is called by hand because Update and queued Destroy run only inside a frame;
        // the 400 ms sleep must outlast the one-shot clip's length, read from its .wav, for the
        // count to fall back to 2.
        sounds.PlaySound("BarAmbiance");
        Host.Frame();
        Assert.Equal(3, sources().Count);
        Thread.Sleep(400);
        Host.Frame();
        Assert.Equal(2, sources().Count);
        // Toggling the looping BarAmbiance is expected to stop it and remove its source.
        sounds.ToggleSoundPlayOnLoop("BarAmbiance");
        Host.Frame();
        Assert.Equal(new[] { "FranceBardMusic" }, sources().Select(source => source.clip.name));
    }

    [Fact]
    public void GameManagerShowsHidesAndTogglesItemsByName()
    {
        Play("StartScene", "");
        GameManager manager = GameManager.instance;
        Image book = manager.GetObject("slime book").GetComponent<Image>();
        // Names are expected to match without regard to case; showing sets the Image alpha to 1
        // and hiding to 0, an unknown name changes nothing and does not throw, and toggling flips
        // activeSelf instead.
        manager.ShowGameObjectActive("SLIME Book");
        Assert.Equal(1, book.color.a);
        manager.HideGameObjectActive("nothing of the kind");
        manager.HideGameObjectActive("Slime book");
        Assert.Equal(0, book.color.a);
        manager.ToggleGameObjectActive(book.gameObject);
        Assert.False(book.gameObject.activeSelf);
        manager.ToggleGameObjectActive(book.gameObject);
        Assert.True(book.gameObject.activeSelf);
    }
}
