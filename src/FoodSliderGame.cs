using System;
using UnityEngine;

public class FoodSliderGame : FoodGame, HappySlider.Listener {
    [Serializable]
    public class AnswerEvent : LogEventBase {
        public float submittedAnswer;

        public AnswerEvent(float submittedAnswer) : base("answer") {
            this.submittedAnswer = submittedAnswer;
        }
    }

    public HappySlider slider;
    public FoodItem curFoodItem;
    protected float correctAnswer;
    protected FoodItemProvider provider;

    /// <summary>
    /// How far in from each end of the slider the arrow can point.
    /// </summary>
    protected virtual float arrowInset { get { return 0; } }

    protected virtual Transform GetDisplayTransform() {
        return transform;
    }

    public override void InitComponents() {
        base.InitComponents();
        slider = GetComponentInChildren<HappySlider>(true);
        slider.onPointer = OnPointer;
    }

    protected override void Start() {
        base.Start();
        // The pointer callback and the slider's listener are not copied with the template.
        InitComponents();
        if (LogPlayback.running) return;

        // The item shown in the template goes back among the others before the session is picked.
        PutBack();
        provider = new FoodItemProvider(this);
        ShowNext();
    }

    void ShowNext() {
        if (provider.done) {
            OnDone(provider.accurracy);
            return;
        }
        SetCurItem(provider.GetNext());
    }

    /// <summary>
    /// The shown item goes back among the others, out of sight.
    /// </summary>
    void PutBack() {
        if (!curFoodItem) return;
        curFoodItem.SetParent(foodItemContainer.transform);
        curFoodItem.SetLocalPosition(Vector3.zero);
    }

    protected virtual void SetCurItem(FoodItem fi) {
        if (curFoodItem != fi) PutBack();

        curFoodItem = fi;
        fi.SetParent(GetDisplayTransform());
        fi.SetLocalPosition(Vector3.zero);
        AddLogEvent("setCurItem", fi.name);
        OnTaskStart(fi.name);
    }

    public virtual void OnSliderChange() { }

    protected virtual bool EvaluateAnswer() {
        return false;
    }

    /// <summary>
    /// Pressing the slider starts play; releasing it submits the answer.
    /// </summary>
    void OnPointer(bool down) {
        if (down) {
            BeginIfNotPlaying();
            OnTaskInteractionStart();
            SpeechBubble.Hide();
            Arrow.Hide();
            Heart.SetNeutral();
        }
        else {
            Submit();
        }
    }

    void Submit() {
        logManager.AddEvent(new AnswerEvent(slider.value));

        bool hit = EvaluateAnswer();
        OnTaskDone(hit, slider.value.ToString());
        if (hit) {
            OnHit();
        }
        else {
            OnMiss();
            provider.OnMiss();
            ShowArrow();
        }

        // The slider shows the right answer before the next item comes.
        slider.GoTo(correctAnswer, ShowNext);
    }

    /// <summary>
    /// Points the arrow at the right answer along the slider.
    /// </summary>
    void ShowArrow() {
        var rt = slider.slider.GetComponent<RectTransform>();
        float len = (slider.isHorizontal ? rt.rect.width : rt.rect.height) - 2 * arrowInset;
        float offset = (correctAnswer - 0.5f) * len;
        Vector3 pos = rt.position + (slider.isHorizontal ? new Vector3(offset, 0, 0) : new Vector3(0, offset, 0));
        Arrow.Show(pos, slider.isHorizontal ? Arrow.Direction.Down : Arrow.Direction.Right, true);
    }

    public override bool HandlePlaybackEvent(LogEventBase logEvent) {
        return slider.HandlePlaybackEvent(logEvent) || base.HandlePlaybackEvent(logEvent);
    }
}
