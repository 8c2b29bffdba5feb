/*
 * Drop target inside a day. Dropped cards sit under its container, and it reacts to drags only
 * while its day is selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActivitySlot : DropZone {
    public TextMeshProUGUI caption;
    public ActivityDay day;

    public Transform container => GetComponentInChildren<ActivitySlotContainer>(true).transform;
    public Activity activity => GetComponentInChildren<Activity>();

    RectTransform rt;
    BoxCollider2D coll;

    public override Image highlightTarget => GetComponentInChildren<Image>();

    void Start() {
        rt = GetComponent<RectTransform>();
        coll = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Names such as Day2Slot1 and Day2Slot1Container come from the day's name, and playback finds
    /// slots by them. The caption id is 1-based.
    /// </summary>
    public void InitComponents(int id) {
        this.day = GetComponentInParent<ActivityDay>();
        this.name = day.name + "Slot" + id;
        container.name       = this.name + "Container";
        caption = GetComponentInChildren<TextMeshProUGUI>();
        caption.text = GameControl.language.activitySlotCaptions[id - 1];
    }

    public override void OnEnter(Draggable item) {
        // Only an empty slot of the selected day takes the enter.
        if (day.selected && !activity) {
            base.OnEnter(item);
        }
    }

    public override void OnExit(Draggable item) {
        if (day.selected && (item.dropZone == this)) {
            base.OnExit(item);
        }
    }

    void Update() {
        if (coll.size.sqrMagnitude < 1) {
            coll.size = rt.rect.size; // Ej korrekt, men fungerar
        }
    }
}
