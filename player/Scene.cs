/*
 * Builds in code the canvas, the inactive screen templates, the top canvas, the control objects
 * and the registered prefabs that the game scripts expect to find. Small helpers create named UI
 * objects, each sized and placed relative to its parent, and attach components, blank sprites and
 * one-sample audio clips. Build creates everything in order: screens under the template holder
 * first, then the top canvas, then the game, audio and build control objects, and the prefabs
 * last. Names matter throughout, because the command player finds objects by name and prints them
 * by name.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the saved scene and the prefabs hold: the objects that the scripts look up
/// by name or read from inspector fields, and blank placeholders where a field holds art.
/// </summary>
static class Scene
{
    /// <summary>
    /// A 4 by 4 texture with the pivot at the centre. Each call makes a new sprite, so fields that
    /// must differ, such as a toggle's on and off sprites, get distinct ones.
    /// </summary>
    static Sprite NewSprite() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * .5f);

    /// <summary>
    /// One shared placeholder for every field that needs some sprite but no particular one.
    /// </summary>
    static readonly Sprite blank = NewSprite();

    /// <summary>
    /// A one-sample mono clip at 44100 Hz; its name is what the show command prints for the music.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 1, 1, 44100, false);

    /// <summary>
    /// The parent is set with worldPositionStays false, so x and y are offsets from the parent's
    /// position, and a null parent makes a root object.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float w = 100, float h = 100, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Add<T>(string name, Transform parent, float w = 100, float h = 100, float x = 0, float y = 0) where T : Component
        => Obj(name, parent, w, h, x, y).AddComponent<T>();

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// Every button is 200 by 80 with a blank image and a child named Caption holding its text,
    /// which is what text lookups and labels read.
    /// </summary>
    static T Button<T>(string name, Transform parent, string caption, float x = 0, float y = 0) where T : Button
    {
        var b = Add<T>(name, parent, 200, 80, x, y);
        b.gameObject.AddComponent<Image>().sprite = blank;
        Text("Caption", b.transform, caption);
        return b;
    }

    static Button Button(string name, Transform parent, string caption, float x = 0, float y = 0) => Button<Button>(name, parent, caption, x, y);

    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>A drop zone with its collider, an image, a label and a place for the arrow.</summary>
    static T Zone<T>(string name, Transform parent, float x, float y, string textName = "Text") where T : DropZone
    {
        // Zones are 300 by 150.
        var z = Add<T>(name, parent, 300, 150, x, y);
        z.gameObject.AddComponent<Image>().sprite = blank;
        // Each zone also gets a 2D box collider.
        z.gameObject.AddComponent<BoxCollider2D>();
        Text(textName, z.transform);
        // The arrow point sits 100 units above the zone centre and points down; the show command
        // matches the arrow's position against these points to report the zone.
        Obj("ArrowTarget", z.transform, 10, 10, 0, 100).AddComponent<ArrowTarget>().direction = Arrow.Direction.Down;
        return z;
    }

    /// <summary>
    /// Every screen is named after its type, gets a LogManager before the screen component is
    /// added, has a full-size background, and starts inactive as a template.
    /// </summary>
    static T Screen<T>(Transform templates) where T : ScreenBase
    {
        var go = Obj(typeof(T).Name, templates, 1920, 1080);
        go.AddComponent<LogManager>();
        Add<AlterableScreenImage>("Background", go.transform, 1920, 1080);
        var s = go.AddComponent<T>();
        go.SetActive(false);
        return s;
    }

    /// <summary>Just below the screen, out of sight.</summary>
    static Transform FoodContainer(Transform screen)
        => Add<FoodItemContainer>("FoodItemContainer", screen, 100, 100, -600, -700).transform;

    public static void Build()
    {
        var canvas = new GameObject("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        // Centred at 960,540, the 1920 by 1080 canvas covers world coordinates 0 to 1920 across
        // and 0 to 1080 up, the range the command player's on-screen test builds on.
        canvas.transform.position = new Vector3(960, 540, 0);
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<ScreenSizeManager>();
        Add<ScreenStack>("ScreenStack", canvas.transform, 1920, 1080);
        // All screen templates are built as children of this object.
        var templates = Add<ScreenPrefabManager>("ScreenPrefabManager", canvas.transform, 1920, 1080).transform;

        var start = Screen<StartScreen>(templates);
        Button("ButtonStart", start.transform, "Start");

        var menu = Screen<MenuMiniGame>(templates);
        // A single button named Template inside a Buttons holder, with a ButtonScreenSelect
        // component.
        var menuButton = Button("Template", Obj("Buttons", menu.transform, 1600, 800).transform, "Game");
        menuButton.gameObject.AddComponent<ButtonScreenSelect>();

        var ntf = Screen<NameTheFood>(templates);
        ntf.spawnPoint = Obj("SpawnPoint", ntf.transform, 100, 100, 0, -250);
        FoodContainer(ntf.transform);
        // Three option zones in a row at y 250, centred on x -500, 0 and 500.
        for (int i = 0; i < 3; i++) Zone<STFDropZone>("Option" + i, ntf.transform, -500 + i * 500, 250);

        var sorter = Screen<FoodSorter>(templates);
        sorter.spawnPoint = Obj("SpawnPoint", sorter.transform, 100, 100, 0, -300);
        FoodContainer(sorter.transform);
        var rack = Add<STFRack>("Rack", sorter.transform, 1800, 300, 0, 250).transform;
        // One shelf per proper food group, spaced 360 apart from x -720: five groups would give
        // -720, -360, 0, 360 and 720.
        for (int i = 0; i < FoodDatabase.GetProperFoodGroups().Count; i++) Zone<STFDropZone>("Shelf" + i, rack, -720 + i * 360, 0);
        // The trash zone's label is named TrashBinText, not Text.
        Zone<STFDropZone>("Trash", sorter.transform, 700, -300, "TrashBinText");

        // Sugar, salt and fat screens share one layout and differ only in the screen type.
        ContentFractionScreen<SugarRush>(templates);
        ContentFractionScreen<SaltSeeker>(templates);
        ContentFractionScreen<FatBuster>(templates);

        BuildMasterChef(templates);
        BuildActivate(templates);
        BuildJournal(templates);
        BuildLogPlayback(templates);
        BuildTopCanvas();

        // The control objects are created after the screens, as roots of their own.
        var gc = new GameObject("GameControl").AddComponent<GameControl>();
        gc.langCode = LanguageCode.EN;
        var audio = new GameObject("AudioControl").AddComponent<AudioControl>();
        // Three audio sources as children of the audio control; the show command reads the music
        // source's clip name.
        foreach (var n in new[] { "PlayerMusic", "PlayerSfx", "PlayerExtra" }) Add<AudioSource>(n, audio.transform);
        audio.musicMenu = Clip("MusicMenu");
        audio.musicMiniGame = Clip("MusicMiniGame");
        audio.sfxFail = Clip("Fail");
        audio.sfxWin = Clip("Win");
        audio.sfxHeartBeat = Clip("HeartBeat");
        audio.sfxTick = Clip("Tick");
        new GameObject("BuildUtils").AddComponent<BuildUtils>().buildVersion = "1.0";
        // The two roots ending in Prefabish are placed far to the left and left out of the command
        // player's scene walk by that suffix.
        Obj("ActivityPrefabish", null, 100, 100, -10000, 0);
        Obj("FoodItemPrefabish", null, 100, 100, -10000, 0);

        // Prefabs come last, after every scene object exists.
        BuildPrefabs();
    }

    /// <summary>
    /// A content fraction screen gets its own food container, a food display with an overlay
    /// holding two raw-image fillers, a percent text, and a HappySlider with a vertical slider
    /// inside it.
    /// </summary>
    static void ContentFractionScreen<T>(Transform templates) where T : ContentFractionGame
    {
        var game = Screen<T>(templates);
        FoodContainer(game.transform);
        game.foodDisplay = Obj("FoodDisplay", game.transform, 400, 400, -300, 0).transform;
        var overlay = Add<Image>("Overlay", game.foodDisplay, 400, 400);
        Add<RawImage>("Filler1", overlay.transform, 400, 400);
        Add<RawImage>("Filler2", overlay.transform, 400, 400);
        Text("TextPercent", game.transform);
        var happy = Add<HappySlider>("HappySlider", game.transform, 100, 600, 400, 0);
        // The slider fills from bottom to top, so its value grows upward.
        Add<Slider>("Slider", happy.transform, 100, 600).direction = Slider.Direction.BottomToTop;
    }

    static void BuildMasterChef(Transform templates)
    {
        // Gets a done button, a row of five plates, a total panel, two info texts and a shelf.
        var mc = Screen<MasterChef>(templates);
        FoodContainer(mc.transform);
        Button("ButtonDone", mc.transform, "Done", 800, -450);
        var meals = Obj("MealsContainer", mc.transform, 1800, 400, 0, 250);
        meals.AddComponent<HorizontalLayoutGroup>();
        mc.mealsContainer = meals.transform;
        for (int i = 0; i < 5; i++)
        {
            // Plates are named Plate1 to Plate5 and placed at x -720 + i * 360, so -720, -360, 0,
            // 360 and 720, though the horizontal layout group on the row may move them.
            var plate = Add<MCPlate>("Plate" + (i + 1), meals.transform, 300, 300, -720 + i * 360, 0);
            plate.gameObject.AddComponent<Image>().sprite = blank;
            plate.gameObject.AddComponent<BoxCollider2D>();
            Text("Caption", plate.transform);
            ResultText(plate.transform);
        }
        // The total panel repeats a plate's caption and result text without the plate's image or
        // collider.
        var total = Obj("TotalContainer", mc.transform, 400, 300, 700, -100).transform;
        Text("Caption", total);
        ResultText(total);
        mc.infoCur = Text("InfoCur", mc.transform);
        mc.infoTotal = Text("InfoTotal", mc.transform);
        Add<MCShelf>("Shelf", mc.transform, 1200, 400, -300, -250);
    }

    static void ResultText(Transform parent)
    {
        // The result text component and its TextMeshPro text live on one object, with a border
        // panel as a child.
        var rt = Add<MCResultText>("ResultText", parent, 300, 200);
        rt.gameObject.AddComponent<TextMeshProUGUI>();
        Add<Image>("BorderPanel", rt.transform, 300, 200);
    }

    /// <summary>
    /// Gets a done button, one Day template, and a scrolling shelf made of up and down buttons, a
    /// viewport and a content grid.
    /// </summary>
    static void BuildActivate(Transform templates)
    {
        var act = Screen<Activate>(templates);
        Button("ButtonDone", act.transform, "Done", 800, -450);
        var days = Obj("DaysContainer", act.transform, 1800, 500, 0, 200);
        days.AddComponent<HorizontalLayoutGroup>();
        act.daysContainer = days.transform;
        var day = Add<ActivityDay>("Day", days.transform, 300, 500);
        Text("Caption", day.transform);
        Text("ResultText", day.transform);
        for (int i = 0; i < 2; i++)
        {
            // Two slots per day at y 100 and -100, each a drop zone with a Container child.
            var slot = Zone<ActivitySlot>("Slot" + i, day.transform, 0, 100 - i * 200);
            Add<ActivitySlotContainer>("Container", slot.transform);
        }
        var scroll = Add<GridScroll>("ShelfScroll", act.transform, 1200, 400, -300, -300);
        Button("ButtonUp", scroll.transform, "Up", 650, 100);
        Button("ButtonDown", scroll.transform, "Down", 650, -100);
        Obj("Viewport", scroll.transform, 1200, 400);
        // The content is taller than the viewport, 1000 against 400.
        var content = Obj("Content", scroll.transform, 1200, 1000);
        Add<GridLayoutGroup>("Grid", content.transform, 1200, 1000);
    }

    static void BuildJournal(Transform templates)
    {
        var journal = Screen<Journal>(templates);
        var toc = Obj("TableOfContents", journal.transform, 400, 800, -700, 0);
        // One chapter button template with a JournalItem and a small dot left of its caption.
        var item = Button("Chapter", toc.transform, "Chapter");
        item.gameObject.AddComponent<JournalItem>();
        Add<Image>("Dot", item.transform, 20, 20, -90, 0).sprite = blank;
        Text("HeaderCaption", journal.transform);
        var scroll = Add<ScrollRect>("Scroll", journal.transform, 1200, 800, 200, 0);
        // The scroll rect's viewport and content are set explicitly, with the text inside the
        // content.
        scroll.viewport = (RectTransform)Obj("Viewport", scroll.transform, 1200, 800).transform;
        scroll.content = (RectTransform)Obj("Content", scroll.viewport, 1200, 1000).transform;
        Text("Text", scroll.content);
        Obj("FadeTop", journal.transform, 1200, 50, 200, 400);
        Obj("FadeBottom", journal.transform, 1200, 50, 200, -400);
        Button("ButtonUp", journal.transform, "Up", 850, 350);
        Button("ButtonDown", journal.transform, "Down", 850, -350);
        // The two chapter images start inactive and get different sprites, so an active chapter
        // can be told from an inactive one.
        journal.imgChapterActive = Inactive(Obj("ChapterActive", journal.transform)).AddComponent<Image>();
        journal.imgChapterActive.sprite = NewSprite();
        journal.imgChapterInactive = Inactive(Obj("ChapterInactive", journal.transform)).AddComponent<Image>();
        journal.imgChapterInactive.sprite = blank;
        journal.sfxOpen = Clip("JournalOpen");
        journal.sfxClose = Clip("JournalClose");
        journal.sfxSelectChapter = Clip("JournalChapter");
    }

    static void BuildLogPlayback(Transform templates)
    {
        var lp = Screen<LogPlayback>(templates);
        // An empty holder for file selectors, next to one selector template with a caption and a
        // file button.
        Obj("LogFileSelectors", lp.transform, 1800, 900);
        var lfs = Add<LogFileSelector>("LogFileSelectorTemplate", lp.transform, 250, 900);
        Text("Text", Obj("Caption", lfs.transform, 250, 50).transform);
        Button("File", lfs.transform, "File");
        // The playback control sits at the bottom edge with a time slider, play, stop and result
        // buttons, and a time text.
        var ctrl = Add<LogPlaybackControl>("LogPlaybackControl", lp.transform, 1920, 200, 0, -440);
        Add<Slider>("TimeSlider", ctrl.transform, 1200, 40);
        Button("Play", Obj("PlaybackButtonPanel", ctrl.transform, 1200, 80).transform, "Play");
        Button("Stop", ctrl.transform, "Stop");
        ctrl.btnResult = Button("Result", ctrl.transform, "Result");
        ctrl.textTime = Text("Time", ctrl.transform);
    }

    static void BuildTopCanvas()
    {
        // A root of its own, centred like the main canvas.
        var top = new GameObject("TopCanvas");
        ((RectTransform)top.transform).sizeDelta = new Vector2(1920, 1080);
        top.transform.position = new Vector3(960, 540, 0);
        var tc = top.AddComponent<TopCanvas>();
        tc.btnJournal = Button("ButtonJournal", top.transform, "Journal", -850, 450);
        // The journal and close-journal buttons share a position at -850,450.
        tc.btnJournalClose = Button("ButtonJournalClose", top.transform, "Close journal", -850, 450);
        tc.btnSettings = Button("ButtonSettings", top.transform, "Settings", 850, 450);

        var settings = Add<SettingsPanel>("SettingsPanel", top.transform, 300, 700, 800, 50).transform;
        Button("ButtonInfo", settings, "Info");
        foreach (var name in new[] { "ButtonSfx", "ButtonMusic" })
        {
            // Sound and music toggles get distinct on and off sprites; the show command prints
            // their state as on or off.
            var tb = Button<ToggleButton>(name, settings, name == "ButtonSfx" ? "Sound" : "Music");
            tb.spriteTrue = NewSprite();
            tb.spriteFalse = blank;
        }
        Button("ButtonHome", settings, "Home");
        Button("ButtonUpload", settings, "Upload");
        Button("ButtonTestManager", settings, "Test menu");

        // The arrow's duration is set to 2.
        Add<Arrow>("Arrow", top.transform, 50, 50).duration = 2;
        var heart = Add<Heart>("Heart", top.transform, 150, 150, -850, -400);
        // One child per Heart.State name, each with an Image; the show command prints the name of
        // the first active one.
        foreach (var state in Enum.GetNames(typeof(Heart.State))) Add<HeartStateImage>(state, heart.transform, 150, 150).gameObject.AddComponent<Image>();
        // The speech bubble's text is its child named Text, which the show command prints.
        Text("Text", Add<SpeechBubble>("SpeechBubble", top.transform, 800, 200, -400, -400).transform);
    }

    /// <summary>The prefabs that the scripts load by path; each is an asset, not a scene object.</summary>
    static void BuildPrefabs()
    {
        // Prefabs are roots, not under any canvas, and each is registered with EngineHost under
        // the prefab path plus its name.
        var food = new GameObject("FoodItem");
        ((RectTransform)food.transform).sizeDelta = new Vector2(100, 100);
        food.AddComponent<Image>().sprite = blank;
        food.AddComponent<CanvasGroup>();
        food.AddComponent<BoxCollider2D>();
        food.AddComponent<DropShadow>();
        food.AddComponent<FoodItem>();
        Text("Caption", food.transform);
        EngineHost.RegisterPrefab(Paths.prefabs + "FoodItem", food);

        var activity = new GameObject("Activity");
        ((RectTransform)activity.transform).sizeDelta = new Vector2(150, 150);
        activity.AddComponent<Image>();
        activity.AddComponent<CanvasGroup>();
        activity.AddComponent<BoxCollider2D>();
        activity.AddComponent<Activity>();
        Add<Image>("Image", activity.transform);
        Add<Image>("Clock", activity.transform);
        Text("Caption", activity.transform);
        EngineHost.RegisterPrefab(Paths.prefabs + "Activity", activity);

        // The result panel holds a content text, a stars display, an info text and replay and home
        // buttons in a vertical layout.
        var result = new GameObject("ResultPanel");
        result.AddComponent<ResultPanel>();
        var panel = Obj("Panel", result.transform, 1200, 900);
        panel.AddComponent<VerticalLayoutGroup>();
        Text("Text", Obj("ContentContainer", panel.transform, 1000, 400).transform);
        Add<ResultStarsDisplay>("Stars", panel.transform).gameObject.AddComponent<Image>();
        Text("InfoText", panel.transform);
        Button("ButtonReplay", panel.transform, "Replay");
        Button("ButtonHome", panel.transform, "Home");
        EngineHost.RegisterPrefab(Paths.prefabs + "ResultPanel", result);

        // Three dialog prefabs built from one pattern.
        Dialog<ConfirmDialog>();
        Dialog<ScrollConfirmDialog>();
        Dialog<InputDialog>();

        // The test manager keeps its button and toggle templates under an inactive holder.
        var test = new GameObject("TestManager");
        test.AddComponent<TestManager>();
        Obj("Content", test.transform, 600, 600);
        var tmpl = Inactive(Obj("Templates", test.transform)).transform;
        Button("ButtonTemplate", tmpl, "Button");
        Text("Caption", Add<Toggle>("ToggleTemplate", tmpl).transform);
        Button("ButtonClose", test.transform, "Close");
        EngineHost.RegisterPrefab(Paths.prefabs + "TestManager", test);
    }

    /// <summary>
    /// Object and prefab path are both named after the dialog type. Every dialog gets an info text,
    /// OK and Cancel, and only InputDialog gets an input field.
    /// </summary>
    static GameObject Dialog<T>() where T : ModalFullScreenPanel
    {
        var go = new GameObject(typeof(T).Name);
        go.AddComponent<T>();
        Text("InfoText", go.transform);
        if (typeof(T) == typeof(InputDialog)) Add<TMP_InputField>("InputField", go.transform);
        Button("ButtonOk", go.transform, "OK");
        Button("ButtonCancel", go.transform, "Cancel");
        EngineHost.RegisterPrefab(Paths.prefabs + typeof(T).Name, go);
        return go;
    }
}
