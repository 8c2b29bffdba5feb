/*
 * Represents one day column holding activity slots, and scores its cards against a daily need. A
 * click selects the day through the parent Activate unless the day is done. SetSelected sets the
 * day's target scale and whether its cards can be dragged, and Update eases the real scale toward
 * that target while the row is laid out again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ActivityDay : MonoBehaviour, IPointerClickHandler
{
    float targetScale = 1;
    public bool   selected;
    public TextMeshProUGUI caption;
    public TextMeshProUGUI resultText => Utils.GetChildComponentByName<TextMeshProUGUI>(this, "ResultText", true);

    Activate _activate;
    /// <summary>
    /// Looked up on each access until found, then cached.
    /// </summary>
    Activate activate => _activate = _activate ? _activate : GetComponentInParent<Activate>();

    bool done;

    /// <summary>
    /// Includes inactive cards.
    /// </summary>
    public Activity[] activities => GetComponentsInChildren<Activity>(true);

    public void OnPointerClick(PointerEventData eventData) {
        if (done) {
            return;
        }

        activate.SetCurDay(this);
    }

    /// <summary>
    /// id is 1-based: the caption is activityDayCaptions[id - 1], the name becomes e.g. Day3, and
    /// slots are numbered from 1 in hierarchy order.
    /// </summary>
    public void InitComponents(int id) {
        caption = Utils.GetChildComponentByName<TextMeshProUGUI>(this, "Caption", true);

        caption.text = GameControl.language.activityDayCaptions[id - 1];
        name         = "Day" + id;

        int slotId = 1;
        foreach (var slot in GetComponentsInChildren<ActivitySlot>(true)) {
            slot.InitComponents(slotId++);
        }
    }

    public void SetSelected(bool selected) {
        foreach (var a in activities) {
            a.enabled = selected;
        }
        targetScale   = selected ? 1 : 0.5f;
        this.selected = selected;
    }

    public void SetTargetScaleNow() {
        transform.localScale = Vector3.one * targetScale;
        UpdateLayout();
    }

    /// <summary>
    /// Truncates: 60 + 30 = 90 gives 75, and 120 gives exactly 100, which counts as a hit.
    /// </summary>
    public int GetPercent() {
        var score = 0f;
        foreach (var a in activities) {
            score += a.score;
        }
        return (int)(100 * score / 120);
    }

    public void ShowResultText(int percent) {
        resultText.text  = Language.Format(GameControl.language.activatePercentOfDailyNeedFmt, percent);
        resultText.color = percent >= 100 ? Colors.greenText : Colors.redText;
    }

    public void SetDone() {
        this.targetScale = 1;
        foreach (var activity in activities) {
            activity.enabled = false;
        }
        ShowResultText(GetPercent());
        done = true;
    }

    public bool IsHit()
    {
        return GetPercent() >= 100;
    }

    void UpdateLayout() {
        if (activate) {
            activate.UpdateLayout();
        }
    }

    void UpdateScale() {
        var current = transform.localScale.x;
        if (current == targetScale) {
            return;
        }

        // Moves 3 units per second, so going from 1 to 0.5 takes about a sixth of a second. Min
        // and Max stop it exactly on the target.
        float delta = 3 * Time.deltaTime;
        if (current < targetScale) {
            current = Mathf.Min(current + delta, targetScale);
        } else {
            current = Mathf.Max(current - delta, targetScale);
        }
        transform.localScale = Vector3.one * current;
        UpdateLayout();
    }

    void Update() {
        UpdateScale();
    }
}
