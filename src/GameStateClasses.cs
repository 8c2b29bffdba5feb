/*
 * Player progress kept in a lazily loaded GameState singleton, read from and written to
 * gamestate.json in persistent data: preferences, per-screen and per-mini-game stats, journal
 * chapter exposure and a generated player id. Stats entries are found or created by type name
 * through GetOrCreate. Every setter checks readOnly, and Save refuses during log playback, so
 * replaying a log leaves stored progress unchanged. Exposure counts are kept as two parallel lists
 * of ids and counts that JsonUtility can serialize. Each mini-game's unlocking depends on the game
 * before it in GameControl's order.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.IO;
using Random = UnityEngine.Random;

[Serializable]
public class Preferences {
    public bool music = true, sfx = true;
    /// <summary>
    /// Shortcut to the loaded state's prefs; Save writes the whole GameState, not only the
    /// preferences.
    /// </summary>
    public static Preferences instance => GameState.instance.prefs;
    public static void Save() {
        GameState.Save();
    }
}

[Serializable]
public class ScreenStats {
    public string typeName = "";

    [SerializeField]
    protected int viewCnt;

    [SerializeField]
    protected float activeDurSec;

    public int ViewCnt {
        get => viewCnt;
        set {
            // During log playback assignments are silently dropped.
            if (!GameState.readOnly) viewCnt = value;
        }
    }

    public float ActiveDurSec {
        get => activeDurSec;
        set {
            if (!GameState.readOnly) activeDurSec = value;
        }
    }

    public static ScreenStats Get(string typeName) {
        // A missing entry is created and appended to the state's screenStats list, so the first
        // lookup for a screen also adds it to what the next Save writes.
        return GameState.instance.GetOrCreate(typeName, GameState.instance.screenStats, () => new ScreenStats());
    }
}

/// <summary>
/// Index i of itemsExposed pairs with index i of itemsExposeCnt; both lists are only appended
/// together, so their lengths stay equal.
/// </summary>
[Serializable]
public abstract class ItemExposeCountingScreenStats<T> : ScreenStats {
    [SerializeField]
    protected List<string> itemsExposed = new List<string>();

    [SerializeField]
    protected List<int> itemsExposeCnt = new List<int>();

    protected abstract string GetExposedItemId(T item);

    public virtual void IncreaseItemExposeCnt(T item) {
        // An item never seen goes from 0 to 1 and is appended as a new entry.
        SetItemExposeCnt(item, GetItemExposeCnt(item) + 1);
    }

    public string[] GetExposedItems() {
        return itemsExposed.ToArray();
    }

    public virtual int GetItemExposeCnt(T item) {
        int idx = itemsExposed.IndexOf(GetExposedItemId(item));
        // Items never recorded report 0 without creating an entry.
        return idx < 0 ? 0 : itemsExposeCnt[idx];
    }

    /// <summary>
    /// A known id is updated in place and an unknown one is appended, and then the whole state is
    /// written to disk, so each call costs a file write.
    /// </summary>
    public virtual void SetItemExposeCnt(T item, int cnt) {
        if (GameState.readOnly)
            return;

        string itemId = GetExposedItemId(item);
        int idx = itemsExposed.IndexOf(itemId);

        if (idx >= 0) {
            itemsExposeCnt[idx] = cnt;
        }
        else {
            itemsExposed.Add(itemId);
            itemsExposeCnt.Add(cnt);
        }

        GameState.Save();
    }
}

[Serializable]
public class MiniGameStats : ItemExposeCountingScreenStats<FoodItem> {
    [SerializeField]
    protected int starCnt;
    [SerializeField]
    protected int playCnt;
    [SerializeField]
    protected float timeChallengeRecord = float.MaxValue;
    [SerializeField]
    protected bool timeChallengeUnlocked;

    public int StarCnt {
        get => starCnt;
        set {
            if (!GameState.readOnly) starCnt = value;
        }
    }
    public int PlayCnt {
        get => playCnt;
        set {
            if (!GameState.readOnly) playCnt = value;
        }
    }
    public float TimeChallengeRecord {
        get => timeChallengeRecord;
        set {
            if (!GameState.readOnly) timeChallengeRecord = value;
        }
    }
    public bool TimeChallengeUnlocked {
        get => timeChallengeUnlocked;
        set {
            if (!GameState.readOnly) timeChallengeUnlocked = value;
        }
    }

    protected override string GetExposedItemId(FoodItem item) {
        return item.assetName;
    }

    /// <summary>
    /// Stats of the preceding game in GameControl's order, e.g. SugarRush at index 2 gives
    /// FoodSorter's stats. It is null for the first game and for a typeName not in the list, where
    /// orderIdx is -1.
    /// </summary>
    public MiniGameStats prev {
        get {
            int idx = orderIdx;
            return idx > 0 ? Get(GameControl.orderedMiniGameTypes[idx - 1].Name) : null;
        }
    }

    public bool unlocked {
        get {
            // A game is open when locks are overridden, when it has no predecessor (so NameTheFood
            // at index 0 is always open), or when NameTheFood is completed and the previous game
            // has at least one star.
            return TestManager.overrideGameLock || prev == null || (GameState.nameTheFoodIsCompleted && prev.starCnt > 0);
        }
    }

    public int orderIdx => GameControl.orderedMiniGameTypeNames.IndexOf(typeName);

    public static MiniGameStats Get(string typeName) {
        return GameState.instance.GetOrCreate(typeName, GameState.instance.gameStats, () => new MiniGameStats());
    }
}

[Serializable]
public class JournalStats : ItemExposeCountingScreenStats<string> {
    /// <summary>
    /// GameState's journalStats field is initialized to this same object; Clear replaces it before
    /// building a new GameState so the new state picks up the fresh one.
    /// </summary>
    public static JournalStats instance = new JournalStats();

    protected override string GetExposedItemId(string minigameTypeName) {
        return minigameTypeName;
    }

    public static int GetChapterExposeCnt(MiniGame miniGame) {
        return instance.GetItemExposeCnt(miniGame.GetType().Name);
    }

    public static void IncreaseChapterExposeCnt(JournalItem item) {
        // Items with no related game, such as the journal's own chapter whose name is null, are
        // not counted.
        if (!GameState.readOnly && item.relatedMiniGameTypeName != null && item.relatedMiniGameTypeName.Length > 0) {
            instance.IncreaseItemExposeCnt(item.relatedMiniGameTypeName);
        }
    }
}

[Serializable]
public class GameState {
    private static GameState _instance;

    public string graphicAlternativeName, language, buildVersion;
    
    public static bool readOnly => LogPlayback.running;
    
    public string playerId = "";
    public List<MiniGameStats> gameStats = new List<MiniGameStats>();
    public List<ScreenStats> screenStats = new List<ScreenStats>();
    public JournalStats journalStats = JournalStats.instance;
    public Preferences prefs = new Preferences();

    GameState() {}

    public static bool nameTheFoodIsCompleted {
        get {
            var stats = MiniGameStats.Get(typeof(NameTheFood).Name);
            // Completed once the number of distinct food items ever exposed in NameTheFood reaches
            // foodItemCnt.
            return stats != null && (stats.GetExposedItems().Length >= NameTheFood.foodItemCnt);
        }
    }

    public static GameState instance {
        get {
            // On first access a state with default values is filled from the JSON file; if reading
            // or parsing throws, the error is logged and the defaults stay.
            if (_instance == null) {
                _instance = new GameState();

                try {
                    var reader = new StreamReader(filename);
                    string json = reader.ReadToEnd();
                    reader.Close();

                    JsonUtility.FromJsonOverwrite(json, _instance);
                    // These three values are overwritten after loading, so the next save records
                    // the current graphic alternative, language and build rather than the stored
                    // ones.
                    _instance.graphicAlternativeName = GameControl.instance.graphicAlternative.ToString();
                    _instance.language = GameControl.instance.langCode.ToString();
                    _instance.buildVersion = BuildUtils.instance.buildVersion;
                }
                catch (Exception ex) {
                    Debug.LogError(filename + " error " + ex);
                }
            }

            return _instance;
        }
    }

    static string filename => Paths.persistentData + "/gamestate.json";

    // Always get a non-empty playerId string
    public static string GetPlayerId() {
        if (instance.playerId == "") {
            // The id is L plus four characters from the set, five characters in all, and it is
            // saved at once so later sessions reuse it.
            instance.playerId = "L";
            string charSet = "2346789ABCDEFGHJKLMNPQRTUVWXYZ";
            for (int i = 0; i < 4; i++) {
                // With int arguments Random.Range excludes the maximum, so the index runs from 0
                // to Length - 1.
                instance.playerId += charSet.Substring(Random.Range(0, charSet.Length), 1);
            }

            Save();
        }

        return instance.playerId;
    }

    public void parseJson(string json) {
    }

    /// <summary>
    /// Linear search by typeName; on a miss the callback builds the right subtype, which is named
    /// and appended to the given list so later saves include it.
    /// </summary>
    public T GetOrCreate<T>(string typeName, List<T> items, Func<T> creationCallback) where T : ScreenStats {
        foreach (var item in items) {
            if (item.typeName == typeName)
                return item;
        }

        var created = creationCallback();
        created.typeName = typeName;
        items.Add(created);

        return created;
    }

    public static void Save() {
        // Outside play mode nothing is written.
        if (Application.isPlaying) {
            if (LogPlayback.running) {
                Debug.Log("Gamestate sparas inte vid log playback");
                return;
            }
            Debug.Log("Gamestate sparas");
            Utils.SaveToJsonFile(instance, filename);
        }
    }

    public static void Clear() {
        // The reset runs only when the dialog answer is yes.
        ConfirmDialog.Show("Do you want to reset all progress?", (ok) => {
            if (!ok) return;
            ScreenStack.Clear();
            // The top screen stays inactive while the state is replaced and is switched on again
            // after the save.
            ScreenStack.top.gameObject.SetActive(false);
            // The player id survives the reset.
            var playerId = instance.playerId;
            JournalStats.instance = new JournalStats();
            _instance = new GameState();
            // _instance is already set here, so the getter returns the new state without reading
            // the file.
            instance.playerId = playerId;
            Save();
            ScreenStack.top.gameObject.SetActive(true);
        });
    }
}
