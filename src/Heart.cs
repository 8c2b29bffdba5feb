/*
 * Shows the character's heart in one of three moods by activating only the HeartStateImage child
 * whose name equals the state. SetState can set a timeout after which Update reverts to Neutral.
 * Every change is logged and can be replayed through HandlePlaybackEvent. Clicking toggles the
 * speech bubble and feeds the test unlock sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Heart : MonoBehaviour, IPointerClickHandler, PlaybackEventHandler {
  public HeartStateImage[] stateImages;
  public enum State { Neutral, Happy, Sad};
  static Heart _instance = null;
  public static Heart instance { get {
    // Caches the first Heart found; a destroyed cached instance tests false, which triggers a new
    // search.
    Heart res = _instance ? _instance : FindObjectOfType<Heart>();
    _instance = res;
    return res;
  } }
  State state;

  void Start() {
    InitComponents();
    _setState(State.Neutral);
  }

  public void InitComponents() {
    stateImages = GetComponentsInChildren<HeartStateImage>(true);
  }

  public class LogEvent : LogEventBase {
    public Heart.State state;
    public LogEvent(Heart.State state) : base("setState") {
      this.state = state;
    }
  }

  public static void SetNeutral() { SetState(State.Neutral); }

  void _setState(State state) {
    LogManager.TryAddEvent(new LogEvent(state));
    foreach (HeartStateImage stateImage in stateImages)
      stateImage.gameObject.SetActive(stateImage.name == state.ToString());
    this.state = state;
  }

  public static void SetState(State state, float duration = -1) {
    // Example: duration 2 at time 10 reverts at 12; without a positive duration the state stays
    // until it is changed.
    instance.timeoutState = duration>0 ? Time.time+duration : float.MaxValue;
    instance._setState(state);
  }

  /// <summary>
  /// Starting at -1 makes the first Update reset the heart to Neutral.
  /// </summary>
  float timeoutState = -1;
  void Update() {
    if (Time.time>=timeoutState) {
      SetState(State.Neutral);
      timeoutState = float.MaxValue;
    }
  }

  public void OnPointerClick(PointerEventData eventData) {
    if (SpeechBubble.isFullyShown) {
      SpeechBubble.Hide();
    } else {
      SpeechBubble.SetText(ScreenStack.top.lastSpeechBubbleText, -1f);
    }
    TestManager.AddToUnlockSequence('h');
  }

  public bool HandlePlaybackEvent(LogEventBase logEvent) {
    LogEvent le = logEvent as LogEvent;
    if (le != null) { 
      SetState(le.state);
      return true;
    }
    return false;
  }

  public void PreparePlayback() {}
}
