/*
 * A hidden test panel that flips static flags and offers reset and log-playback buttons. It
 * unlocks once a fixed character sequence, fed in part by taps on the heart, is entered while the
 * mini-game menu is on top; after that, showable follows whether the menu is on top. The panel's
 * controls are cloned from templates when it starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TestManager : ModalFullScreenPanel {
  public static bool shortGames = false;
  public static bool overrideGameLock = false;
  public static bool masterChefCheatTables = false;

  static string curUnlockSequence = "";

  static readonly string unlockSequence = "hhhssshhhhs";
	/// <summary>
	/// Nothing here resets this once it is set.
	/// </summary>
	static bool unlocked = false;
  public static bool showable {get { return unlocked && MenuMiniGame.isOnTop; }}

  public static void ClearUnlockSequence() {
    curUnlockSequence = "";
  }

  public static void AddToUnlockSequence(char c) {
    curUnlockSequence += c;
    // Progress grows only while it is a prefix of the target; any break, or the menu not being on
    // top, restarts progress with just the new character.
    if (MenuMiniGame.isOnTop && unlockSequence.StartsWith(curUnlockSequence)) { 
      if (curUnlockSequence == unlockSequence) { 
        unlocked = true;
      }
    } else {
      curUnlockSequence = c+"";
    }
    Debug.Log(curUnlockSequence);
  }

  Transform contentPanel;

  private Button InitButton(Button template, string name, string caption, UnityAction action) {
    Button res = Instantiate(template.gameObject).GetComponent<Button>();
    res.name = name;
    res.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = caption;
    Utils.SetButtonClickAction(res, action);
    res.transform.SetParent(contentPanel);
    res.transform.localScale = Vector3.one;
    return res;
  }

  private Toggle InitToggle(Toggle template, string name, string caption, bool state, UnityAction<bool> action) {
    Toggle res = Instantiate(template.gameObject).GetComponent<Toggle>();
    res.name = name;
    res.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = caption;
    // Template listeners are dropped before isOn is set, so setting the initial state fires no
    // action.
    res.onValueChanged.RemoveAllListeners();
    res.isOn = state;
    res.onValueChanged.AddListener(action);
    res.transform.SetParent(contentPanel);
    res.transform.localScale = Vector3.one;
    return res;
  }

  public void InitComponents() {
    contentPanel = Utils.GetChildComponentByName<Transform>(this, "Content", true);
    Utils.RemoveAllChildren(contentPanel);
    Button btnTemplate = Utils.GetChildComponentByName<Button>(this, "ButtonTemplate", true);
    InitButton(btnTemplate, "ResetGameState", "Reset gamestate", () => {
      GameState.Clear();
    });
    InitButton(btnTemplate, "LogPlayer", "Log Player", () => {
      Close();
      ScreenPrefabManager.CreateInstance(typeof(LogPlayback).Name);
    });


    Toggle toggleTemplate = Utils.GetChildComponentByName<Toggle>(this, "ToggleTemplate", true);
    InitToggle(toggleTemplate, "ShortGames", "Short games (result testing)", shortGames, (bool value) => { shortGames = value; });  
    InitToggle(toggleTemplate, "OverrideGameLock", "Unlock all games", overrideGameLock, (bool value) => { overrideGameLock = value; });  
    InitToggle(toggleTemplate, "MasterChefCheat", "Master Chef cheat tables", masterChefCheatTables, (bool value) => { masterChefCheatTables = value; });  


    Button btnClose = Utils.GetChildComponentByName<Button>(this, "ButtonClose", true);
    Utils.SetButtonClickAction(btnClose, () => { Close(); });
  }

  protected override void Close() {
    base.Close();
    MenuMiniGame.TryRefresh();
  }

  void Start() {
    InitComponents();
  }

  public static void Show() {
    LoadInstance<TestManager>();
  }
}
