using System;
using TMPro;
using UnityEngine;

public class SpeechBubble : MonoBehaviour, PlaybackEventHandler {
    [Serializable]
    public class LogEvent : LogEventBase {
        public string text;
        public float duration;

        public LogEvent(string text, float duration) : base("setText") {
            this.text = text;
            this.duration = duration;
        }
    }

    static SpeechBubble _instance;
    /// <summary>
    /// Looks up inactive objects too, since the bubble is hidden while it has no text.
    /// </summary>
    public static SpeechBubble instance => _instance ? _instance : (_instance = FindObjectOfType<SpeechBubble>(true));

    /// <summary>
    /// Characters revealed per second.
    /// </summary>
    public float revealSpeed = 60;

    float revealed;
    float hideTime = float.MaxValue;

    TextMeshProUGUI textComp => GetComponentInChildren<TextMeshProUGUI>(true);

    /// <summary>
    /// Null or empty text hides the bubble; a positive duration hides it after that many seconds.
    /// </summary>
    public static void SetText(string text, float duration = -1) {
        LogManager.TryAddEvent(new LogEvent(text, duration));

        bool show = !string.IsNullOrEmpty(text);
        instance.textComp.text = show ? text : "";
        instance.revealed = 0;
        instance.hideTime = show && duration > 0 ? Time.time + duration : float.MaxValue;
        instance.gameObject.SetActive(show);
    }

    public static void Hide() {
        SetText(null);
    }

    public static bool isFullyShown => instance.gameObject.activeSelf && instance.revealed >= instance.textComp.text.Length;

    void Update() {
        revealed += revealSpeed * Time.deltaTime;
        if (Time.time >= hideTime) {
            Hide();
        }
    }

    public bool HandlePlaybackEvent(LogEventBase logEvent) {
        if (logEvent is LogEvent le) {
            SetText(le.text, le.duration);
            return true;
        }
        return false;
    }

    public void PreparePlayback() {
        Hide();
    }
}
