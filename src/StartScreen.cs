/*
 * The first screen: its button opens the mini-game menu, the settings button is hidden while it is
 * shown, and closing it quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartScreen : ScreenBase {

  protected override void Start() {
    base.Start();
    Button btn = GetComponentInChildren<Button>();
    Utils.SetButtonClickAction(btn, () => {
      ScreenPrefabManager.CreateInstance<MenuMiniGame>();
    });
    LogPlayback.CheckPlayExternalLog();
  }

  protected override void ShowStartSpeechBubble() {
    string txt = GetType().Name;
    // The first view uses the screen's FirstTime text key.
    if (screenStats.ViewCnt==1) txt += "FirstTime";
    SetSpeechBubbleText(GameControl.language.GetScreenTexts(txt).speechBubbleOnStart, -1);
  }

  bool firstUpdateSinceEnable;
  protected override void OnEnable() {
    base.OnEnable();
    TopCanvas.instance.btnSettings.gameObject.SetActive(false);
    firstUpdateSinceEnable = true;
  }

  protected override void OnDisable() {
    base.OnDisable();
    TopCanvas.instance.btnSettings.gameObject.SetActive(true);
  }

  protected override void Update() {
    base.Update();
    // The bubble waits for the first Update after each enable, so it shows again each time the
    // screen is re-enabled.
    if (firstUpdateSinceEnable) {
      firstUpdateSinceEnable = false;
      ShowStartSpeechBubble();
    }
  }

  public override void Close() { Application.Quit(); }
}
