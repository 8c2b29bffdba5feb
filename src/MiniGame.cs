/*
 * Base screen for the mini games: music starts on Start and stops on Close, hits and misses drive
 * the heart, sound and speech bubble, and OnDone turns a score from 0 to 1 into stars. Stats are
 * kept per concrete game type and saved after each finish, and the result is logged as JSON. In
 * log playback the logged result reopens the result panel instead of being worked out again, and
 * PreparePlayback clears the play state first.
 */
using System;
using UnityEngine;

public class MiniGame : ScreenBase {
    [Serializable]
    public class Result {
        public int starCnt;
        public string infoText = "";
        public float score;
    }

    public bool isPlaying;
    /// <summary>
    /// Counts consecutive hits; a miss resets it, and the current count goes to the hit sound.
    /// </summary>
    int hitStreak;

    /// <summary>
    /// Keyed by the subclass's type name, so each game keeps its own stats.
    /// </summary>
    public MiniGameStats gameStats => MiniGameStats.Get(GetType().Name);

    public override ScreenStats screenStats => gameStats;

    protected override void Start() {
        base.Start();
        AudioControl.StartMiniGameMusic();
    }

    public override void Close() {
        AudioControl.StopMiniGameMusic();
        base.Close();
    }

    /// <summary>
    /// The first interaction starts the game; log playback starts its replays at this event.
    /// </summary>
    protected virtual void BeginIfNotPlaying() {
        if (isPlaying) return;

        isPlaying = true;
        AddLogEvent("startPlaying");
    }

    protected void OnHit() {
        hitStreak++;
        Heart.SetState(Heart.State.Happy, 1.5f);
        AudioControl.PlayHitSfx(hitStreak);
        SpeechBubble.SetText(GameControl.language.taskSuccess, 1.5f);
    }

    protected void OnMiss() {
        hitStreak = 0;
        Heart.SetState(Heart.State.Sad, 1.5f);
        AudioControl.PlayMissSfx();
        SpeechBubble.SetText(GameControl.language.taskFail, 1.5f);
    }

    static string GetAccuracyText(float score) {
        return Language.Format(GameControl.language.finalResultAccuracyFmt, Mathf.RoundToInt(score * 100));
    }

    /// <summary>
    /// score runs from 0 to 1 and gives 0 to 5 stars, e.g. 0.7 gives 4 stars. The best star count
    /// is kept.
    /// </summary>
    protected void OnDone(float score) {
        isPlaying = false;

        var result = new Result();
        result.score = score;
        // E.g. 0.9 × 5 = 4.5 rounds half to even, to 4; starCnt indexes finalResultExclamations,
        // which therefore needs entries for 0 to 5.
        result.starCnt = Mathf.RoundToInt(score * 5);
        result.infoText = GameControl.language.finalResultExclamations[result.starCnt] + "\n" + GetAccuracyText(score);

        gameStats.PlayCnt++;
        gameStats.StarCnt = Mathf.Max(gameStats.StarCnt, result.starCnt);
        GameState.Save();

        AddLogEvent("result", JsonUtility.ToJson(result));
        // A duration of -1 keeps this text up until something replaces it.
        SetSpeechBubbleText(GameControl.language.GetScreenTexts(GetType()).speechBubbleOnFinish, -1);
        ResultPanel.Show(this, result);
    }

    public virtual object GetResultPanelContent(Result result) {
        return GetAccuracyText(result.score);
    }

    public void Restart() {
        Close();
        // The copy is a new instance whose Start runs again, so it logs start and counts another
        // view.
        ScreenPrefabManager.CreateInstance(GetType().Name);
    }

    /// <summary>
    /// Returns whether the drop was accepted.
    /// </summary>
    public virtual bool OnItemDropped(Draggable item, DropZone dropZone) {
        return false;
    }

    public override bool HandlePlaybackEvent(LogEventBase logEvent) {
        // Playback shows the logged result and leaves stats and saved state as they are.
        if (logEvent is LogEvent le && le.eventName == "result") {
            if (LogPlayback.wantsResultPanel) {
                ResultPanel.Show(this, JsonUtility.FromJson<Result>(le.data));
            }
            return true;
        }
        return base.HandlePlaybackEvent(logEvent);
    }

    public override void PreparePlayback() {
        base.PreparePlayback();
        isPlaying = false;
        hitStreak = 0;
        ResultPanel.Hide();
    }
}
