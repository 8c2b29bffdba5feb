/*
 * Drives the game from text commands typed on standard input. Main reads option pairs, then Load
 * builds the scene, rebuilds the screen templates and starts the engine. Each input line is split
 * into words, echoed, and handed to Execute, which finds its target among active scene objects
 * through Find and acts on it through EngineHost. Find and Show walk the same depth-first list of
 * active objects, so "last" means drawn later. Show prints one line per visible control, item,
 * zone or text, skipping what an enclosing control already covers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

/// <summary>
/// The start: builds the scene, runs the editor's rebuild of the screen templates, then plays the
/// engine loop driven by commands typed on standard input, one a line.
/// </summary>
static class Program
{
    /// <summary>
    /// Options are read as name-value pairs; an unknown name ends the program with exit code 2, and
    /// a final name with no value after it is ignored by the loop condition.
    /// </summary>
    static int Main(string[] args)
    {
        // The default comes first, so a later --data option replaces it.
        Application.persistentDataPath = "data";
        var graphics = GraphicAlternative.AltA;
        // Steps two at a time: with "--seed 5 --data d", i takes 0 and then 2; with three
        // arguments the third is never read.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": Application.persistentDataPath = args[i + 1]; break;
                // int.Parse throws on text that is not a whole number, so a bad seed stops the
                // program before the scene is built.
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[i + 1])); break;
                // Enum.Parse needs an exact member name of GraphicAlternative and throws
                // otherwise.
                case "--graphics": graphics = Enum.Parse<GraphicAlternative>(args[i + 1]); break;
                case "--upload-server":
                    DataUploader.useLocalServer = true;
                    // Trailing slashes are removed, so "srv//" is stored as "srv".
                    DataUploader.localServerUrl = args[i + 1].TrimEnd('/');
                    break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        Load(graphics);
        string line;
        // The loop stops at the end of input or once a quit has been requested, such as by the
        // quit command.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // A double-quoted run becomes one word without its quotes, any other run of non-space
            // characters is a word: click "Start game" gives ["click", "Start game"].
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
            // Blank lines are skipped without an echo.
            if (words.Count == 0) continue;
            Console.WriteLine("> " + line.Trim());
            // A command that Execute rejects is echoed again after "? ". An accepted command then
            // advances the engine one step, except show, which only reads, and wait, which ran the
            // engine itself.
            if (!Execute(words)) Console.WriteLine("? " + line.Trim());
            else if (words[0] != "show" && words[0] != "wait") EngineHost.Run(1);
        }
        EngineHost.Shutdown();
        return 0;
    }

    /// <summary>Builds the scene, runs the editor's rebuild, applies the graphic alternative and starts playing.</summary>
    internal static void Load(GraphicAlternative graphics = GraphicAlternative.AltA)
    {
        // The invariant culture keeps number formatting and parsing the same on every machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Resources.LoadAll<FoodItemData>("FoodDatas");
        // Scene.Build creates GameControl and TopCanvas, so it has to come before the calls below
        // that use them.
        Scene.Build();
        // The editor's rebuild changes no player's progress: the game state is read-only meanwhile.
        LogPlayback.running = true;
        // The saved scene's GameControl holds the alternative chosen in the editor.
        GameControl.instance.graphicAlternative = graphics;
        GameControl.instance.Rebuild();
        GameControl.SetGraphicAlternative(graphics);
        TopCanvas.SetGraphicAlternative(graphics);
        // Cleared before Play, so the session that follows is played normally rather than
        // read-only.
        LogPlayback.running = false;

        EngineHost.Play();
        // One step runs before the first command is read.
        EngineHost.Run(1);
    }

    /// <summary>
    /// Returns false for an unknown verb, a wrong word count or a target that is not found; the
    /// when guards make a wrong count fall through to that false.
    /// </summary>
    static bool Execute(List<string> w)
    {
        switch (w[0])
        {
            case "click" when w.Count == 2:
                // Only objects that can receive the pointer are candidates, so a covered or
                // inactive button is not clicked.
                return Find(w[1], go => EngineHost.CanReceivePointer(go)) is GameObject c && EngineHost.Click(c);
            case "drag" when w.Count == 3:
                // The dragged object must carry Draggable, receive the pointer and lie on screen,
                // which leaves out items parked in a food container.
                var item = Find(w[1], go => go.GetComponent<Draggable>() && EngineHost.CanReceivePointer(go) && OnScreen(go));
                // "-" drags to no zone. Otherwise the match can be any object under a DropZone,
                // such as its label text, and is then lifted to the zone's own object.
                var zone = w[2] == "-" ? null : Find(w[2], go => go.GetComponentInParent<DropZone>())?.GetComponentInParent<DropZone>()?.gameObject;
                // With "-", zone is null but the command still counts as valid.
                return item && (w[2] == "-" || zone) && EngineHost.Drag(item, zone);
            case "slide" when w.Count == 3:
                // The target is any object with a Slider on itself or a child. A value that fails
                // to parse makes the command fail instead of throwing.
                return Find(w[1], go => go.GetComponentInChildren<Slider>()) is GameObject s
                    && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) && EngineHost.Slide(s, v);
            // Escape is the only key accepted.
            case "key" when w.Count == 2 && w[1] == "escape":
                EngineHost.PressKey(KeyCode.Escape);
                return true;
            case "wait" when w.Count == 2:
                // Unlike slide, the amount is read with float.Parse, so text that is not a number
                // throws.
                EngineHost.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                return true;
            case "quit":
                Application.Quit();
                return true;
            case "show":
                Show();
                return true;
        }
        return false;
    }

    /// <summary>
    /// Yields an object before its children and stops at the first inactive object, leaving out its
    /// whole subtree.
    /// </summary>
    static IEnumerable<GameObject> Visible(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) yield break;
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            foreach (var go in Visible(t.GetChild(i))) yield return go;
    }

    /// <summary>Every active scene object, the screens first, then the top canvas and other roots.</summary>
    static IEnumerable<GameObject> SceneObjects() => UnityEngine.Object.FindObjectsOfType<RectTransform>()
        .Where(t => t.parent == null && !t.name.EndsWith("Prefabish"))
        .SelectMany(t => Visible(t));

    /// <summary>
    /// World position within a 100-unit margin around the 1920 by 1080 canvas that starts at 0,0. A
    /// food container at -600,-700 under a screen centred at 960,540 sits at 360,-160, below -100,
    /// so its items count as off screen.
    /// </summary>
    static bool OnScreen(GameObject go)
    {
        var p = go.transform.position;
        return p.x > -100 && p.x < 2020 && p.y > -100 && p.y < 1180;
    }

    /// <summary>An object named so, else one whose shown text it is; the last one drawn wins.</summary>
    static GameObject Find(string target, Func<GameObject, bool> fits)
    {
        // A name match wins over a text match. Within each kind the last object in drawing order
        // wins, and null comes back when neither kind matches.
        var all = SceneObjects().Where(fits).ToList();
        return all.LastOrDefault(go => go.name == target)
            ?? all.LastOrDefault(go => go.GetComponentsInChildren<TMP_Text>().Any(t => t.text == target));
    }

    /// <summary>The texts shown on the object, but not those of items lying on it.</summary>
    static string Label(GameObject go) => string.Join(" / ", go.GetComponentsInChildren<TMP_Text>()
        .Where(t => t.GetComponentInParent<Draggable>() == go.GetComponentInParent<Draggable>())
        .Select(t => t.text.Trim().Replace("\n", " | ")).Where(s => s != ""));

    static void Show()
    {
        // Prints "-" when no screen is on the stack.
        Console.WriteLine("screen: " + (ScreenStack.top ? ScreenStack.top.GetType().Name : "-"));
        if (SpeechBubble.instance.gameObject.activeInHierarchy)
            Console.WriteLine("bubble: " + SpeechBubble.instance.GetComponentInChildren<TMP_Text>().text);
        var music = AudioControl.instance.playerMusic;
        Console.WriteLine("music: " + (music.enabled && music.isPlaying ? music.clip.name : "off"));
        // Only active children are searched, so this names the first active state image; with none
        // it prints an empty value.
        Console.WriteLine("heart: " + Heart.instance.GetComponentsInChildren<HeartStateImage>().Select(i => i.name).FirstOrDefault());
        if (Arrow.instance.gameObject.activeInHierarchy)
        {
            // An arrow resting exactly on an ArrowTarget is reported by the target's parent name,
            // the zone it belongs to; otherwise by its raw position.
            var at = UnityEngine.Object.FindObjectsOfType<ArrowTarget>().FirstOrDefault(a => a.transform.position == Arrow.instance.transform.position);
            Console.WriteLine("arrow: " + (at ? at.transform.parent.name : Arrow.instance.transform.position.ToString()));
        }
        // Objects already covered by a printed line are kept here so that, for example, a button's
        // caption is not printed again as text.
        var done = new HashSet<GameObject>();
        foreach (var go in SceneObjects())
        {
            if (done.Contains(go)) continue;
            string line = null;
            // The bubble text was already printed above, so an empty line marks it as handled
            // without printing.
            if (go.GetComponent<SpeechBubble>()) line = "";
            if (go.GetComponent<Draggable>() is Draggable d && OnScreen(go))
                line = "item: " + d.name + (EngineHost.CanReceivePointer(go) && d.enabled ? "" : " (fixed)");
            else if (go.GetComponent<DropZone>())
                line = "zone: " + go.name + " \"" + Label(go) + "\"";
            else if (go.GetComponent<Toggle>() is Toggle tg)
                line = "toggle: " + go.name + " \"" + Label(go) + "\" " + (tg.isOn ? "on" : "off");
            else if (go.GetComponent<Button>() is Button b)
                line = "button: " + go.name + " \"" + Label(go) + "\"" + (b.interactable ? "" : " (disabled)")
                    + (b is ToggleButton tb ? (tb.state ? " on" : " off") : "");
            else if (go.GetComponent<Slider>() is Slider s)
                line = "slider: " + go.name + " " + s.value.ToString("0.###", CultureInfo.InvariantCulture);
            else if (go.GetComponent<TMP_InputField>() is TMP_InputField f)
                line = "input: " + go.name + " \"" + f.text + "\"";
            else if (go.GetComponent<ResultStarsDisplay>() && go.GetComponent<Image>().sprite is Sprite star)
                line = "stars: " + star.texture.name;
            else if (go.GetComponent<TMP_Text>() is TMP_Text t && t.text != "" && !go.GetComponentInParent<DropZone>())
                line = "text: " + t.text.Replace("\n", " | ");
            if (line == null) continue;
            if (line != "") Console.WriteLine(line);
            // A text's or a zone's children stay listed, so items lying on a zone still get their
            // own lines; any other printed object hides its whole subtree.
            if (!go.GetComponent<TMP_Text>() && !go.GetComponent<DropZone>())
                foreach (var child in go.GetComponentsInChildren<Transform>()) done.Add(child.gameObject);
        }
    }
}
