/*
 * Runs tests inside this process against the game that RunningGame loads once, and drives the
 * engine through EngineHost instead of text commands. InGameTests checks the input dialog, Swedish
 * food names, the graphic alternative, two Utils helpers and log flushing. PlaybackTests writes a
 * log, loads it into LogPlayback and steps through it frame by frame. Both classes are in the
 * engine collection, whose tests xUnit runs one at a time. They therefore share one loaded game
 * and its static state, such as GameControl.instance, ScreenStack and SpeechBubble.instance.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game running in this process, started once for the tests that call into it.</summary>
static class RunningGame
{
    /// <summary>
    /// The flag is static, so it holds for the whole process, and it is set before loading.
    /// </summary>
    static bool loaded;

    public static void Load()
    {
        if (loaded) return;
        loaded = true;
        // A new working directory and persistent data path give this game its own files.
        Directory.SetCurrentDirectory(PlayerRun.NewWorkDir());
        Application.persistentDataPath = PlayerRun.NewDir();
        // AltB here is what the graphic alternative test expects.
        Program.Load(GraphicAlternative.AltB);
    }
}

[Collection("engine")]
public class InGameTests
{
    /// <summary>
    /// Each test class instance calls Load, and only the first call does any work.
    /// </summary>
    public InGameTests() => RunningGame.Load();

    /// <summary>
    /// First throws when no descendant has the name, which fails the test at that point.
    /// </summary>
    static GameObject Child(Component c, string name) => c.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;

    [Fact]
    public void TheInputDialogHandsOnTheTypedTextOrNothing()
    {
        // "none" tells whether the callback has run at all.
        string got = "none";
        InputDialog.Show("Your name?", s => got = s);
        EngineHost.Run(.1f);
        var dialog = Object.FindObjectOfType<InputDialog>();
        Assert.Equal("Your name?", Child(dialog, "InfoText").GetComponent<TextMeshProUGUI>().text);
        var field = dialog.GetComponentInChildren<TMP_InputField>();
        Assert.Equal("", field.text);
        field.text = "Ada";
        EngineHost.Click(Child(dialog, "ButtonOk"));
        EngineHost.Run(.1f);
        Assert.Equal("Ada", got);
        // A destroyed Unity object compares false, so this checks the dialog is gone after OK.
        Assert.False(Object.FindObjectOfType<InputDialog>());

        InputDialog.Show("Again?", s => got = s);
        EngineHost.Run(.1f);
        dialog = Object.FindObjectOfType<InputDialog>();
        // A second dialog starts empty rather than showing "Ada".
        Assert.Equal("", dialog.GetComponentInChildren<TMP_InputField>().text);
        EngineHost.Click(Child(dialog, "ButtonCancel"));
        // No Run comes between the click and the check, so Cancel calls the callback with null
        // during the click itself.
        Assert.Null(got);
    }

    [Fact]
    public void NameTheFoodOffersSwedishNamesInSwedish()
    {
        // The language is switched back before any assert. A failing check then cannot leave
        // Swedish for later tests in the shared game.
        GameControl.instance.langCode = LanguageCode.SV;
        var game = ScreenPrefabManager.CreateInstance<NameTheFood>();
        EngineHost.Run(.1f);
        var options = game.GetComponentsInChildren<STFDropZone>().Select(z => z.GetComponentInChildren<TextMeshProUGUI>().text).ToList();
        GameControl.instance.langCode = LanguageCode.EN;
        game.Close();
        // One step lets the closed game be destroyed before the next test.
        EngineHost.Step();
        Assert.Equal(3, options.Count);
        // Subset requires that each of the three offered names is among these sixteen Swedish
        // names.
        Assert.Subset(new[] { "Mjölk", "Ost", "Äpple", "Banan", "Broccoli", "Pickles", "Vitt bröd", "Potatis", "Vitt ris", "Kyckling",
            "Kokt ägg", "Fisk", "Chips", "Godis", "Läsk", "Cigaretter" }.ToHashSet(), options.ToHashSet());
    }

    [Fact]
    public void TheStartAppliesTheGraphicAlternativeAndItSwitchesTheArtOfEveryScreen()
    {
        // The game here was started with AltB.
        var templates = ScreenPrefabManager.instance;
        // The true argument includes inactive objects, so templates of screens that are not on
        // show are checked too.
        var backgrounds = templates.GetComponentsInChildren<AlterableScreenImage>(true);
        Assert.NotEmpty(backgrounds);
        Assert.All(backgrounds, b => Assert.True(b.sprite));
        Assert.EndsWith("App version: 1.0, AltB</align>", GameControl.language.GetInfoScreenText());
        var foods = templates.GetComponentsInChildren<FoodItem>(true);
        Assert.NotEmpty(foods);
        Assert.All(foods, fi =>
        {
            // Under AltB each food shows its second sprite and no drop shadow. The AltA check
            // below expects the first sprite with the shadow on.
            Assert.Same(fi.spriteInfos[1].sprite, fi.image.sprite);
            Assert.False(fi.GetComponent<DropShadow>().enabled);
        });
        var activities = templates.GetComponentsInChildren<Activity>(true);
        Assert.NotEmpty(activities);
        Assert.All(activities, a => Assert.Same(a.sprites[1], a.image.sprite));

        var game = ScreenPrefabManager.CreateInstance<FoodSorter>();
        var gameFoods = game.GetComponentsInChildren<FoodItem>(true);
        Assert.NotEmpty(gameFoods);
        // A game created from a template carries the alternative that was set at start.
        Assert.All(gameFoods, fi => Assert.Equal(GraphicAlternative.AltB, fi.graphicAlternative));
        game.Close();
        EngineHost.Step();

        var before = backgrounds[0].sprite;
        // No step follows the switch, so the templates must change at once.
        GameControl.SetGraphicAlternative(GraphicAlternative.AltA);
        Assert.NotSame(before, backgrounds[0].sprite);
        Assert.All(foods, fi =>
        {
            Assert.Same(fi.spriteInfos[0].sprite, fi.image.sprite);
            Assert.True(fi.GetComponent<DropShadow>().enabled);
        });
    }

    [Fact]
    public void UtilsFallBackToTheDefaultAndListEachComponentOnce()
    {
        var clip = AudioClip.Create("Default", 1, 1, 44100, false);
        // Same holds only if the very default passed in comes back, that is, no AudioClip came
        // from this path.
        Assert.Same(clip, Utils.TryLoadAsset<AudioClip>(Paths.graphics + "FoodItems/AltA/Apple", clip));

        var zone = new GameObject("Zone").AddComponent<Image>();
        new GameObject("Child").AddComponent<Image>().transform.SetParent(zone.transform);
        // Two is the zone's own Image plus the child's, each listed once.
        Assert.Equal(2, Utils.GetComponentsIncludingChildren<Graphic>(zone).Count);
        // DestroyImmediate removes the test objects at once, so they do not linger in the shared
        // scene.
        Object.DestroyImmediate(zone.gameObject);
    }

    [Fact]
    public void AnEventLoggedJustAfterAFlushIsKept()
    {
        var logManager = new GameObject("FlushProbe").AddComponent<LogManager>();
        logManager.AddEvent(new LogEventBase("first"));
        // The first frame flushes what was written.
        EngineHost.Step();
        // The second event is added after the flush, with no further frame to write it.
        logManager.AddEvent(new LogEventBase("second"));
        // Entries of the in-use list may be null, which the filter skips. The file is picked by
        // the probe object's name in its path.
        var file = LogManager.GetFilesInUse().Single(f => f != null && f.Contains("FlushProbe"));
        // Destroying the LogManager has to write the second event out, which the file read then
        // checks.
        Object.DestroyImmediate(logManager.gameObject);
        Assert.Contains("\"eventName\":\"second\"", File.ReadAllText(file));
    }
}

[Collection("engine")]
public class PlaybackTests
{
    public PlaybackTests() => RunningGame.Load();

    /// <summary>
    /// Each line after the version header is an event class name followed by JSON with a time in
    /// milliseconds and a frame index. One more event follows the close.
    /// </summary>
    const string log = "logver:2\n"
        + "ScreenBase+LogEvent{\"time\":1000,\"frameIdx\":1,\"eventName\":\"start\",\"src\":\"MenuMiniGame\",\"data\":\"\"}\n"
        + "Heart+LogEvent{\"time\":1100,\"frameIdx\":5,\"eventName\":\"setState\",\"state\":1}\n"
        + "SpeechBubble+LogEvent{\"time\":1100,\"frameIdx\":5,\"eventName\":\"setText\",\"text\":\"One\",\"duration\":-1}\n"
        + "SpeechBubble+LogEvent{\"time\":1200,\"frameIdx\":9,\"eventName\":\"setText\",\"text\":\"Two\",\"duration\":-1}\n"
        + "ScreenBase+LogEvent{\"time\":1300,\"frameIdx\":12,\"eventName\":\"close\",\"src\":\"MenuMiniGame\",\"data\":\"\"}\n"
        + "SpeechBubble+LogEvent{\"time\":1400,\"frameIdx\":14,\"eventName\":\"setText\",\"text\":\"After close\",\"duration\":-1}\n";

    /// <summary>
    /// null while the bubble is hidden, otherwise its text.
    /// </summary>
    static string Bubble => SpeechBubble.instance.gameObject.activeSelf ? SpeechBubble.instance.GetComponentInChildren<TextMeshProUGUI>().text : null;

    [Fact]
    public void PlaybackDispatchesTheEventsOfATimeWindowOneFrameAtATime()
    {
        var file = Path.Combine(PlayerRun.NewDir(), "1000.log");
        File.WriteAllText(file, log);
        var playback = ScreenPrefabManager.CreateInstance<LogPlayback>();
        EngineHost.Run(.1f);
        // Loading opens the screen named by the start event and turns on read-only game state for
        // the whole playback.
        playback.OnFileSelected(null, file);
        Assert.IsType<MenuMiniGame>(ScreenStack.top);
        Assert.True(GameState.readOnly);

        // Times count from the first event, so 150 ms covers the events at 1100 but not the one at
        // 1200.
        playback.SetTime(150);
        // Each Dispatch plays one frame. The first plays frame 1, the start, so the bubble is
        // still hidden. The second plays frame 5, where state 1 shows the Happy heart and the text
        // One.
        playback.Dispatch();
        Assert.Null(Bubble);
        playback.Dispatch();
        Assert.Equal("One", Bubble);
        Assert.True(Heart.instance.transform.Find("Happy").gameObject.activeSelf);

        // The close event ends the log: later events are never read, and the time stops at 200.
        playback.SetTime(10000);
        Assert.Equal(200, playback.curTimeMillis);
        playback.Dispatch();
        Assert.Equal("Two", Bubble);
        playback.Dispatch();
        Assert.Equal("Two", Bubble);

        // Moving back to 120 ms plays again from the start, one frame per Dispatch.
        playback.SetTime(120);
        playback.Dispatch();
        playback.Dispatch();
        Assert.Equal("One", Bubble);

        // Played at x2 from 100 ms, the time goes on from there.
        EngineHost.Step();
        // The slider sets the time to 100 ms before play begins. One step at double speed must
        // then land between 101 and 150.
        playback.ctrl.slider.value = 100;
        EngineHost.Click(playback.ctrl.playButtons[1].gameObject);
        EngineHost.Step();
        Assert.InRange(playback.curTimeMillis, 101, 150);

        // Cleanup hides the controls and closes the replayed screen and the playback. One step
        // follows, and only then is the game out of read-only mode.
        playback.ctrl.Show(false);
        ScreenStack.top.Close();
        playback.Close();
        EngineHost.Step();
        Assert.False(GameState.readOnly);
    }
}
