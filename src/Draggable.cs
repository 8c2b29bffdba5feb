/*
 * Lets a UI object be dragged by the pointer and records each move, reparent, resize, clone and
 * destroy as a LogEvent in the nearest LogManager above it, so HandlePlaybackEvent can later
 * replay the session. While dragging, its Collider2D is switched on so DropZone triggers can set
 * dropZone, and on release that zone, possibly null, goes to the MiniGame above it. An object with
 * singleInstance false leaves a copy behind at the start of a drag, so it acts as a source that
 * can be dragged out repeatedly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class Draggable : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, PlaybackEventHandler
{
    //===============================================================================
    [Serializable]
    public class LogEvent : LogEventBase
    {
        /// <summary>
        /// Name of the logging object, its world position at the time, and an event-specific
        /// payload such as a JSON vector, a parent name or a drop zone name.
        /// </summary>
        public string src;
        public Vector3 pos;
        public string data = "";

        public LogEvent(string eventName) : base(eventName) { }

        public readonly static string evtBeginDrag = "beginDrag";
        public readonly static string evtDrag = "drag";
        public readonly static string evtEndDrag = "endDrag";


        public readonly static string evtDropZoneEnter = "dropZoneEnter";
        public readonly static string evtDropZoneExit = "dropZoneExit";
        public readonly static string evtDropZoneDrop = "dropZoneDrop";


        public readonly static string evtClone = "clone";

        public readonly static string evtSetPos = "setPos";
        public readonly static string evtSetParent = "setParent";
        public readonly static string evtSetLocalPos = "setLocalPos";
        public readonly static string evtSetLocalScale = "setLocalScale";
        public readonly static string evtSetSizeDelta = "setSizeDelta";
    }



    //===============================================================================
    //===============================================================================
    public AudioClip sfxPickup;
    public Vector2 startPos;

    public bool singleInstance = true;

    public DropZone dropZone;

    private Vector2 prevLoggedNormPos;

    LogManager _logManager;
    /// <summary>
    /// Caches the first LogManager found above; while none exists the search repeats on each
    /// access, and AddLogEvent then drops the event.
    /// </summary>
    private LogManager logManager { get { return _logManager = _logManager ? _logManager : GetComponentInParent<LogManager>(); } }

    RectTransform _rectTransform;
    public RectTransform rectTransform { get { return _rectTransform = _rectTransform ? _rectTransform : GetComponent<RectTransform>(); } }

    CanvasGroup _canvasGroup;
    CanvasGroup canvasGroup { get { return _canvasGroup = _canvasGroup ? _canvasGroup : GetComponent<CanvasGroup>(); } }


    int cloneItr = 0;

    public Vector2 GetNormScreenPos()
    {
        // Divides world position by screen size, e.g. (960, 540) on a 1920x1080 screen gives (0.5,
        // 0.5); here it serves to throttle drag logging.
        return new Vector2(transform.position.x / ScreenSizeManager.screenSize.x, transform.position.y / ScreenSizeManager.screenSize.y);
    }

    //===============================================================================
    protected virtual void Start()
    {
        startPos = transform.position;
        AddLogEvent(LogEvent.evtStart);
        // A Collider2D is required; it stays off except during a drag, so drop zones react only to
        // an item being carried.
        coll = GetComponent<Collider2D>();
        coll.enabled = false;
    }

    //-----------------
    protected virtual void OnDestroy()
    {
        AddLogEvent(LogEventBase.evtDestroy);
    }


    //===============================================================================
    public void AddLogEvent (string eventName, string data = "")
    {
        if (logManager) {
            LogEvent evt = new LogEvent(eventName);
            evt.src = name;
            evt.pos = transform.position;
            evt.data = data;
            logManager.AddEvent(evt);
        }
    }

    //===============================================================================
    public void SetWorldPos(Vector3 pos)
    {
        transform.position = pos;
        AddLogEvent(LogEvent.evtSetPos);
    }

    //-----------------
    public void SetLocalPosition(Vector3 pos)
    {
        transform.localPosition = pos;
        AddLogEvent(LogEvent.evtSetLocalPos, JsonUtility.ToJson(pos));
    }

    //-----------------
    public void SetLocalScale(Vector3 scale)
    {
        transform.localScale = scale;
        AddLogEvent(LogEvent.evtSetLocalScale, JsonUtility.ToJson(scale));
    }

    //-----------------
    public void SetSizeDelta(Vector3 sizeDelta)
    {
        rectTransform.sizeDelta = sizeDelta;
        AddLogEvent(LogEvent.evtSetSizeDelta, JsonUtility.ToJson(sizeDelta));
    }

    //-----------------
    public void SetParent (Transform trans)
    {
        transform.SetParent(trans);
        AddLogEvent(LogEvent.evtSetParent, trans ? trans.name : "");
    }

    //===============================================================================
    Draggable CreateClone()
    {
        // Logs before copying, so a replay runs the clone at the same point in the sequence. The
        // copy stays where this object was and takes its name, while this object, the one being
        // dragged, is renamed; e.g. Apple with cloneItr 0 becomes Apple|0, and the copy, now Apple
        // with cloneItr 1, would next produce Apple|1. Playback repeats the same steps, so the
        // names match the recording.
        AddLogEvent(LogEvent.evtClone);

        GameObject go = Instantiate(gameObject);

        Draggable c = go.GetComponent<Draggable>();

        // Set the first/this to be the child of this parent (the second will remain the child of the previous which shall be innactive
        c.transform.SetParent(transform.parent);
        c.transform.localScale = transform.localScale;
        c.transform.position = transform.position;

        string newName = name + "|" + cloneItr++;
        c.cloneItr = cloneItr;
        cloneItr = 0;

        c.name = name;
        name = newName;
        return c;
    }

    //===============================================================================
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!singleInstance) {
            CreateClone();
            // Set after CreateClone, so the copy still has singleInstance false and remains a
            // source.
            singleInstance = true;
        }

        if (sfxPickup)
            AudioControl.PlaySfx(sfxPickup);
        else
            AudioControl.PlayRandomPop();

        
        // Stops this object blocking raycasts while carried; OnEndDrag leaves it off.
        EnableDragStart(false);
        AddLogEvent(LogEvent.evtBeginDrag);

        SettingsPanel.Show(false);
        coll.enabled = true;

        // Starts the reference position for OnDrag's throttling.
        prevLoggedNormPos = GetNormScreenPos();
    }

    //-----------------
    public void OnDrag(PointerEventData eventData)
    {
        transform.SetAsLastSibling();
        transform.position = transform.position + (Vector3)eventData.delta;

        Vector2 curNP = GetNormScreenPos();
        // Logs only once the normalized position has moved more than 0.1 since the last log, e.g.
        // from (0.5, 0.5) to (0.6, 0.55).
        if (Vector2.Distance(curNP, prevLoggedNormPos) > .1f)
        {
            AddLogEvent(LogEvent.evtDrag);
            prevLoggedNormPos = curNP;

        }

    }

    Collider2D coll;


    //-----------------
    public void OnEndDrag(PointerEventData eventData)
    {
        // Needs a MiniGame among the parents; dropZone is cleared afterwards so a later drag
        // starts with no zone.
        GetComponentInParent<MiniGame>().OnItemDropped(this, dropZone);
        dropZone = null;

        AddLogEvent(LogEvent.evtEndDrag);
        coll.enabled = false;
    }

    //-----------------
    public void EnableDragStart(bool e)
    {
        canvasGroup.blocksRaycasts = e;
    }

    //===============================================================================
    //-----------------
    public virtual bool HandlePlaybackEvent(LogEventBase logEvent)
    {
        // Every Draggable LogEvent first restores its logged world position; only start, local
        // position, scale, size, clone and destroy then get extra handling and count as handled,
        // so drag and set-parent events move the object but return false.
        LogEvent evt = logEvent as LogEvent;
        if (evt != null)
        {
            transform.position = evt.pos;

            if (evt.eventName == LogEventBase.evtStart)
                gameObject.SetActive(true);

            else if (evt.eventName == LogEvent.evtSetLocalPos)
                transform.localPosition = JsonUtility.FromJson<Vector3>(evt.data);

            else if (evt.eventName == LogEvent.evtSetLocalScale)
                transform.localScale = JsonUtility.FromJson<Vector3>(evt.data);

            else if (evt.eventName == LogEvent.evtSetSizeDelta)
                rectTransform.sizeDelta = JsonUtility.FromJson<Vector3>(evt.data);

            else if (evt.eventName == LogEvent.evtClone)
                CreateClone();

            else if (evt.eventName == LogEventBase.evtDestroy) {

                Debug.Log("Destroy:" + this + " evt:" + evt);

                Destroy(gameObject);
                
            }

            else
                return false;

            return true;
        }
        return false;
    }


    //-----------------
    public void PreparePlayback()
    {
    }

}
