using System;
using UnityEngine;

public class ScreenBase : MonoBehaviour, PlaybackEventHandler {
    [Serializable]
    public class LogEvent : LogEventBase {
        public string src;
        public string data = "";

        public LogEvent(string eventName) : base(eventName) { }
    }

    LogManager _logManager;
    /// <summary>
    /// The LogManager on the screen's own object writes the screen's log file.
    /// </summary>
    protected LogManager logManager => _logManager = _logManager ? _logManager : GetComponent<LogManager>();

    public virtual ScreenStats screenStats => ScreenStats.Get(GetType().Name);

    /// <summary>
    /// The text the screen last put in the speech bubble; the heart shows it again when clicked.
    /// </summary>
    public string lastSpeechBubbleText;

    protected Task curTask;

    public void AddLogEvent(string eventName, string data = "") {
        var evt = new LogEvent(eventName);
        evt.src = name;
        evt.data = data;
        logManager.AddEvent(evt);
    }

    protected virtual void Start() {
        // "start" is the first event of every log; playback opens the screen named by its src.
        AddLogEvent(LogEventBase.evtStart);
        screenStats.ViewCnt++;
        GameState.Save();
        ShowStartSpeechBubble();
    }

    protected virtual void Update() {
        screenStats.ActiveDurSec += Time.deltaTime;
    }

    protected virtual void OnEnable() { }

    protected virtual void OnDisable() { }

    protected virtual void ShowStartSpeechBubble() {
        SetSpeechBubbleText(GameControl.language.GetScreenTexts(GetType()).speechBubbleOnStart, -1);
    }

    public void SetSpeechBubbleText(string text, float duration) {
        lastSpeechBubbleText = text;
        SpeechBubble.SetText(text, duration);
    }

    /// <summary>
    /// The screen's speech bubble text goes with it.
    /// </summary>
    public virtual void Close() {
        AddLogEvent("close");
        SpeechBubble.Hide();
        ScreenStack.Pop();
        Destroy(gameObject);
    }

    /// <summary>
    /// The editor's rebuild of the screen template.
    /// </summary>
    public virtual void Rebuild() {
        InitComponents();
    }

    public virtual void InitComponents() { }

    public virtual void SetGraphicAlternative(GraphicAlternative alt) {
        AlterableScreenImage.SetAlternative(this, alt);
    }

    public string GetGraphicsPath() {
        return Paths.graphicsInterface + GetType().Name;
    }

    protected void OnTaskStart(string taskName) {
        curTask = new Task();
        curTask.name = taskName;
        curTask.startTime = Utils.currentTimeMillis;
    }

    /// <summary>
    /// Only the first interaction of a task is recorded.
    /// </summary>
    protected void OnTaskInteractionStart() {
        if (curTask != null && curTask.interactionStartTime == 0) {
            curTask.interactionStartTime = Utils.currentTimeMillis;
        }
    }

    protected void OnTaskDone(bool success, string resultData = "") {
        if (curTask == null) return;

        curTask.endTime = Utils.currentTimeMillis;
        curTask.successful = success;
        curTask.resultData = resultData;
        logManager.Log(curTask);
        curTask = null;
    }

    public virtual bool HandlePlaybackEvent(LogEventBase logEvent) {
        return false;
    }

    public virtual void PreparePlayback() { }
}
