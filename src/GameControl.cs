/*
 * Central scene object that holds the chosen graphic alternative and language, loads the language
 * JSON during the editor rebuild and passes the rebuild on to audio and screen templates. It also
 * fixes the order of the mini-games, gives the food-item count per session for each game, and
 * unwinds the screen stack back to a menu. Other classes reach it through static members that find
 * the scene instance lazily.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class GameControl : MonoBehaviour {
    private static GameControl _instance;

    [HideInInspector]
    public GraphicAlternative graphicAlternative;
    [HideInInspector]
    public LanguageCode langCode;
    [SerializeField, HideInInspector]
    private Language _language;

    public static CultureCode localizationCode => CultureCode.SE;

    /// <summary>
    /// The cached field is tested with Unity's object truth check, so a destroyed object counts as
    /// missing and triggers a new FindObjectOfType search, whose result is stored back.
    /// </summary>
    public static GameControl instance => _instance = _instance
            ? _instance
            : FindObjectOfType<GameControl>();

    public static void SetGraphicAlternative(GraphicAlternative alt) {
        instance.graphicAlternative = alt;

        // Passing true includes inactive screens, so hidden screens switch graphics too.
        foreach (var r in ScreenPrefabManager.instance.GetComponentsInChildren<ScreenBase>(true)) {
            r.SetGraphicAlternative(alt);
        }
    }

    public static Language language => instance._language;

    /// <summary>
    /// The editor's rebuild: loads the language, then rebuilds the audio and the screen templates.
    /// </summary>
    public void Rebuild() {
        // The file name is the enum name of langCode plus .json; Init runs before the audio and
        // screen rebuilds, which come after the new language is in place.
        _language = Language.FromJson(File.ReadAllText(Paths.resourcesRoot + "Languages/" + langCode + ".json"));
        _language.Init();
        AudioControl.instance.Rebuild();
        ScreenPrefabManager.instance.Rebuild();
    }

    void Start() {
        // Reading GameState.instance here also loads the saved state from disk on first access.
        Debug.Log(JsonUtility.ToJson(GameState.instance, true));
        ScreenPrefabManager.CreateInstance<StartScreen>();
    }

    public static void GoHome() {
        // Pops screens until a mini-game menu or the start screen is on top, or until a screen
        // stays on top when closed (the log player of external logs quits instead).
        ScreenBase closed = null;
        while (!((ScreenStack.top is MenuMiniGame) || (ScreenStack.top is StartScreen)) && ScreenStack.top != closed) {
            closed = ScreenStack.top;
            closed.Close();
        }
    }

    /// <summary>
    /// A new list is built on every access; this order decides which game unlocks which
    /// (MiniGameStats.prev) and the journal chapter order.
    /// </summary>
    public static List<Type> orderedMiniGameTypes => new List<Type> {
        typeof(NameTheFood),
        typeof(FoodSorter),
        typeof(SugarRush),
        typeof(SaltSeeker),
        typeof(FatBuster),
        typeof(MasterChef),
        typeof(Activate)
    };

    
    /// <summary>
    /// The short type names produced here are the keys that stats entries use as typeName, and
    /// orderIdx searches this list.
    /// </summary>
    public static List<string> orderedMiniGameTypeNames {
        get {
            var r = new List<string>();

            foreach (var t in orderedMiniGameTypes) {
                r.Add(t.Name);
            }

            return r;
        }
    }

    public static int GetNumberOfFoodItemsPerSession(Type gameType) {
        // MasterChef is tested before the test shortening, so it keeps 22 items when shortGames is
        // on while every other game drops to 5. Unlisted types such as Activate fall through to
        // 10.
        if (gameType == typeof(MasterChef)) return 22;
        
        if (TestManager.shortGames) return 5;
        if (gameType == typeof(NameTheFood)) return 25;
        if (gameType == typeof(FoodSorter)) return 10;
        if (gameType == typeof(SugarRush)) return 10;
        if (gameType == typeof(SaltSeeker)) return 10;
        if (gameType == typeof(FatBuster)) return 10;

        return 10;
    }

    public static int GetNumberOfFoodItemsPerSession(FoodGame game) {
        // Type equality is exact, so a subclass of a listed game would get the default 10.
        return GetNumberOfFoodItemsPerSession(game.GetType());
    }
}
