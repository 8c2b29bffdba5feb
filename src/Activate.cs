/*
 * Runs a drag-and-drop minigame in which activities from a shuffled shelf are placed into the
 * slots of a row of days. Rebuild fills the shelf with random activity instances and clones a day
 * template five times. At Start the first day is selected and the shelf is shuffled. OnItemDropped
 * accepts drops only into slots of the selected day and shows Done once every slot is filled. The
 * share of days that reach their daily need is the result, and the logged events drive playback
 * through HandlePlaybackEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Activate : MiniGame {
    /// <summary>
    /// JSON snapshot written by Close: the number of days that met their need, plus each day's
    /// name, percent and activity names.
    /// </summary>
    [System.Serializable]
    public class LoggableComposition {
        [System.Serializable]
        public class Day {
            public string name;
            public int    percent;

            public List<string> activities = new List<string>();

            public void Add(string activity) {
                activities.Add(activity);
            }
        }

        public int hitCnt;

        public List<Day> days = new List<Day>();

        public void AddDay(ActivityDay day, int percent) {
            var item = new Day();
            item.name    = day.name;
            item.percent = percent;

            foreach (var a in day.activities) {
                item.Add(a.name);
            }
            days.Add(item);
        }
    }

    public Button             btnDone;
    public Transform          daysContainer;
    public ActivityDay        curDay;
    public Transform          shelf;
    public GridScroll         shelfScroll;

    Activity[] activities => GetComponentsInChildren<Activity>();
    ActivityDay[] days => daysContainer.GetComponentsInChildren<ActivityDay>();

    /// <summary>
    /// Hides Done until the slots are filled and blanks the percentages that Rebuild writes into
    /// each day's result text.
    /// </summary>
    protected override void Start() {
        base.Start();

        Utils.SetButtonClickAction(btnDone, OnBtnDone);
        SetCurDay(days[0]);

        btnDone.gameObject.SetActive(false);
        Utils.RandomizeChildOrder(shelf.transform);

        HideResults();
    }

    void HideResults() {
        foreach (var day in days) {
            day.resultText.text = "";
        }
    }

    /// <summary>
    /// The result is the fraction of days reaching 100 percent, e.g. 3 of 5 days gives 0.6.
    /// </summary>
    void OnBtnDone() {
        int hitCnt = 0;
        foreach (var d in days) {
            var hit = d.IsHit();           
            hitCnt += hit ? 1 : 0;
        }

        OnDone((float)hitCnt / days.Length);
        btnDone.gameObject.SetActive(false);
    }

    public override void Close() {
        var comp = new LoggableComposition();
        foreach (var d in days) {
            comp.hitCnt += d.IsHit() ? 1 : 0;
            comp.AddDay(d, d.GetPercent());
        }
        AddLogEvent("composition", JsonUtility.ToJson(comp));

        base.Close();
    }

    public override void SetGraphicAlternative(GraphicAlternative alt) {
        base.SetGraphicAlternative(alt);
        foreach (var a in GetComponentsInChildren<Activity>(true)) {
            a.SetGraphicAlternative(alt);
        }
    }

    /// <summary>
    /// Clones the days row and hides the live shelf and days. Each cloned day is marked done, which
    /// disables its activities and shows its real percent. The clone is snapped to full scale,
    /// shrunk to 80% and returned in a Component array.
    /// </summary>
    public override object GetResultPanelContent(MiniGame.Result result) {
        var container = Instantiate(daysContainer.gameObject).GetComponent<Transform>();

        shelfScroll.gameObject.SetActive(false);
        daysContainer.gameObject.SetActive(false);

        foreach (var d in container.GetComponentsInChildren<ActivityDay>(true)) {
            d.SetDone();
            d.SetTargetScaleNow();
        }

        container.transform.localScale = Vector2.one * 0.8f;
        return new Component[] { container };
    }

    protected override void BeginIfNotPlaying() {
        // The first call while not playing logs a "shelfed" event for each activity, which records
        // the starting shelf.
        if (isPlaying) {
            return;
        }

        foreach (var act in activities) {
            act.AddLogEvent("shelfed", "");
        }

        base.BeginIfNotPlaying();
    }

    public void OnBeginDrag(Activity act) {
        BeginIfNotPlaying();
        SpeechBubble.Hide();
        Heart.SetNeutral();
        // Moves the dragged card under this minigame, so it leaves its shelf placeholder or slot
        // while dragged.
        act.SetParent(transform);
    }

    /// <summary>
    /// The selected day gets full target scale and draggable activities. Other days get half scale
    /// and disabled activities. With animate false the scales apply at once, as in playback. The
    /// day's name is logged so playback can find it again.
    /// </summary>
    public void SetCurDay(ActivityDay day, bool animate = true) {
        foreach (var d in days) {
            d.SetSelected(d == day);
            if (!animate) {
                d.SetTargetScaleNow();
            }
        }

        AddLogEvent("setCurDay", day.name);
        curDay = day;
    }

    /// <summary>
    /// Turning the layout group off and on makes Unity lay out the days again after their scales
    /// change.
    /// </summary>
    public void UpdateLayout() {
        var hlg = daysContainer.GetComponent<HorizontalLayoutGroup>();
        hlg.enabled = false;
        hlg.enabled = true;
    }

    /// <summary>
    /// Picks cnt distinct random types of one intensity, each with the given duration. A type drawn
    /// once is removed from the candidates for the rest of the call, but the next call rebuilds the
    /// list and may draw it again.
    /// </summary>
    void AddActivities(int intensity, int cnt, int duration) {
        var candidates = new List<Activity.Type>();

        foreach (var a in Activity.types) {
            if (a.intensity == intensity) {
                candidates.Add(a);
            }
        }

        for (int i = 0; i < cnt; i++) {
            var idx = UnityEngine.Random.Range(0, candidates.Count);
            var a = candidates[idx];
            candidates.Remove(a);

            var instance = Activity.CreateInstance(a, duration);
            // The placeholder, not the card, is the shelf child. It is the home that rejected
            // drops and PreparePlayback send the card back to.
            instance.homeTransform = new GameObject(instance.name + "PlaceHolder").AddComponent<RectTransform>();
            instance.homeTransform.SetParent(shelf.transform);

            instance.GoToTransform(instance.homeTransform);
        }
    }

    /// <summary>
    /// Fills the shelf with 20 cards: 4+4 at intensity 2 (30 and 15 minutes), 3+3 at intensity 1
    /// and 3+3 at intensity 0 (60 and 30 minutes each). The day children are then replaced by five
    /// copies of the first day.
    /// </summary>
    public override void Rebuild() {
        base.Rebuild();
        Activity.BuildPrefabs();

        shelfScroll = GetComponentInChildren<GridScroll>();
        shelfScroll.InitComponents();
        shelf = shelfScroll.container;

        Utils.RemoveAllChildren(shelf);
        AddActivities(2, 4, 30);
        AddActivities(2, 4, 15);

        AddActivities(1, 3, 60);
        AddActivities(1, 3, 30);

        AddActivities(0, 3, 60);
        AddActivities(0, 3, 30);

        daysContainer = transform.Find("DaysContainer");
        // The template is moved out first so RemoveAllChildren spares it, and it is destroyed
        // after the copies are made.
        var prefab = daysContainer.GetChild(0).gameObject;
        prefab.transform.SetParent(transform);
        Utils.RemoveAllChildren(daysContainer);

        for (int i = 0; i < 5; i++) {
            var go = Instantiate(prefab);
            var d = go.GetComponent<ActivityDay>();
            d.transform.SetParent(daysContainer);

            // The copy is already in the container, so IndexOf gives its position: the third copy
            // becomes Day3. Result texts get 25, 50, 75, 100 and 125 percent.
            d.InitComponents(Array.IndexOf(days, d) + 1);
            d.SetSelected(i == 0);
            d.SetTargetScaleNow();
            d.ShowResultText((i + 1) * 25);
        }

        DestroyImmediate(prefab);

        btnDone = Utils.GetChildComponentByName<Button>(this, "ButtonDone", false);
        InitComponents();
    }

    public override void InitComponents() {
        UpdateLayout();
    }

    /// <summary>
    /// Returns null for the last day. A day that is not in the row gives index -1, so the first day
    /// is returned.
    /// </summary>
    ActivityDay GetNextDay(ActivityDay d) {
        var idx = Array.IndexOf(days, d);

        if (idx < days.Length - 1) {
            return days[idx + 1];
        }

        return null;
    }

    /// <summary>
    /// Anything not dropped into a slot of the selected day animates back to its home placeholder.
    /// The return value tells whether the drop was accepted.
    /// </summary>
    public override bool OnItemDropped(Draggable item, DropZone dropZone) {
        var slot = dropZone as ActivitySlot;
        var activity = item as Activity;
        
        var acceptedAsSibling = slot && (slot.day == curDay);
        if (acceptedAsSibling) {
            slot.DropItem(item);

            // After the second activity of a day is placed, selection moves on only if the next
            // day is still empty. The dropped activity is still on its way into the slot, so it is
            // not among the day's activities yet and is fixed here.
            if (curDay.activities.Length + 1 == 2) {
                var day = GetNextDay(curDay);
                if (day && (day.activities.Length == 0)) {
                    SetCurDay(day);
                    // SetCurDay disables the activities of a deselected day, but the dropped card
                    // is not under its day yet, so it is disabled here.
                    activity.enabled = false;
                }
            }

            AudioControl.PlayRandomPop();
        } 

        activity.GoToTransform(acceptedAsSibling ? slot.container : activity.homeTransform, true);

        // The target zone counts as filled because the card has not arrived there yet. In short
        // test games Done shows at once.
        var allDaysDone = true;
        foreach (var s in GetComponentsInChildren<ActivitySlot>()) {
            allDaysDone &= (s == dropZone) || s.GetComponentInChildren<Activity>();
        }
        btnDone.gameObject.SetActive(TestManager.shortGames || allDaysDone);

        // Data is the card name and slot name, e.g. "Running30,Day1Slot2". The slot part is empty
        // when the drop is rejected.
        AddLogEvent("activityDropped", activity.name + "," + (acceptedAsSibling ? slot.name : ""));
        return acceptedAsSibling;
    }

    protected override void Update() {
        base.Update();
        // During playback, cards in slots are pinned to the slot's origin at unit scale each
        // frame.
        if (LogPlayback.running) {
            foreach (var s in GetComponentsInChildren<ActivitySlot>()) {
                if (s.activity) {
                    s.activity.transform.localPosition = Vector3.zero;
                    s.activity.transform.localScale = Vector3.one;
                }
            }
        }
    }

    /// <summary>
    /// The shelf scroll gets the first try. "setCurDay" selects the named day without animation.
    /// Activity events either reparent the named card under the named transform or go to the card
    /// itself. Lookups are by name, so the names from Rebuild and CreateInstance must match the
    /// ones logged. Events not handled here go to the base class.
    /// </summary>
    public override bool HandlePlaybackEvent(LogEventBase logEvent) {
        UpdateLayout();

        if (shelfScroll.HandlePlaybackEvent(logEvent)) {
            return true;
        }

        var baseEvent = logEvent as LogEvent;
        if (baseEvent != null) {
            if (baseEvent.eventName == "setCurDay") {
                SetCurDay(Utils.GetChildComponentByName<ActivityDay>(this, baseEvent.data, false), false);
                return true;
            }
        } else if (logEvent is Activity.LogEvent) {
            var e = (Activity.LogEvent)logEvent;
            var src = Utils.GetChildComponentByName<Activity>(this, e.src, false);
            if (src) {
                if (e.eventName == Activity.LogEvent.evtSetParent) {
                    var parent = Utils.GetChildComponentByName<Transform>(this, e.data, false);
                    src.transform.SetParent(parent);
                } else {
                    return src.HandlePlaybackEvent(e);
                }
                return true;
            } else {
                Debug.LogError("Hittar inte Activity för " + JsonUtility.ToJson(e));
            }
        }

        return base.HandlePlaybackEvent(logEvent);
    }

    /// <summary>
    /// Returns every card to its home placeholder and shows the shelf and days that
    /// GetResultPanelContent hid. It then selects the first day, clears the results and scrolls the
    /// shelf to its start.
    /// </summary>
    public override void PreparePlayback() {
        base.PreparePlayback();
        foreach (var act in activities) {
            act.transform.SetParent(act.homeTransform);
            Utils.ResetTransform(act.transform);
        }

        shelfScroll.gameObject.SetActive(true);
        daysContainer.gameObject.SetActive(true);
        SetCurDay(days[0]);
        HideResults();
        shelfScroll.SetPosImmediatly(0);
    }
}
