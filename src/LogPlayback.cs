/*
 * Lists recorded logs per minigame and replays a chosen one. Load parses lines into LogEventBase
 * objects by type name until a screen "close" event, builds the handler list and sets the slider
 * range to the log's duration. The control's slider calls SetTime, which queues events between the
 * previous and the new time, and the control's Update calls Dispatch every frame to hand one
 * recorded frame's events to the handlers. Logging is disabled once a log loads and turned back on
 * when the closed screen is destroyed. A logdir.txt in the working directory switches to external
 * mode: logs are read from that folder and closing quits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.IO;
using System.Reflection;
using System.Linq;

public class LogPlayback : ScreenBase
{
    StreamReader fileReader;

    public static bool running;
    public static bool playingExternalLog { get { return externalLogDir != null; } }

    List<PlaybackEventHandler> eventHandlers;

    string gameStateRestoreJson;

    public LogPlaybackControl ctrl;

    public static bool wantsResultPanel;

    protected override void Start()
    {
        running = true;
        base.Start();
        ctrl.Show(false);

        foreach (LogFileSelector lfs in lfsContainerTrans.GetComponentsInChildren<LogFileSelector>())
        {
            if (playingExternalLog)
            {
                // External logs are laid out as one subfolder per minigame type name.
                lfs.Init(externalLogDir + "/" + lfs.minigameTypeName + "/");
            }
            else
            {
                lfs.Init(LogManager.GetLogDir(lfs.minigameTypeName));
            }
        }
    }

    static string externalLogDirFileName = "logdir.txt";
    public static void CheckPlayExternalLog()
    {
        externalLogDir = null;
        // Trimmed so a trailing newline does not end up in the path.
        externalLogDir = File.Exists(externalLogDirFileName) ? File.ReadAllText(externalLogDirFileName).Trim() : null;
        if (playingExternalLog)
        {
            ScreenPrefabManager.CreateInstance(typeof(LogPlayback).Name);
        }
    }

    public void OnFileSelected(LogFileSelector lfs, string file)
    {
        this.Load(file);
    }

    public override void Close()
    {
        if (fileReader != null)
        {
            fileReader.Close();
        }

        // In external mode closing quits the application instead of closing the screen.
        if (playingExternalLog)
        {
            Application.Quit();
            return;
        }

        ctrl.Show(false);
        base.Close();
        running = false;
    }

    /// <summary>
    /// Logging starts again once the closed log player is gone, after a replayed screen closed just
    /// before it.
    /// </summary>
    void OnDestroy()
    {
        if (!running) LogManager.disabled = false;
    }

    private static string externalLogDir;

    Transform lfsContainerTrans { get { return transform.Find("LogFileSelectors"); } }

    /// <summary>
    /// Regenerates the selectors: deletes every one except the template, then clones it once for
    /// each ordered minigame type plus Journal.
    /// </summary>
    public override void Rebuild()
    {
        base.Rebuild();
        ctrl = GetComponentInChildren<LogPlaybackControl>(true);
        ctrl.InitComponents();

        var lfsTemplateTrans = transform.Find("LogFileSelectorTemplate");
        foreach (LogFileSelector comp in GetComponentsInChildren<LogFileSelector>())
        {
            if (comp.transform != lfsTemplateTrans)
            {
                DestroyImmediate(comp.gameObject);
            }
        }

        var minigames = GameControl.orderedMiniGameTypes;
        minigames.Add(typeof(Journal));
        foreach (var minigame in minigames)
        {
            Component newLfs = LogFileSelector.Create(lfsTemplateTrans.gameObject, minigame.Name);
            newLfs.transform.SetParent(lfsContainerTrans);
            newLfs.gameObject.SetActive(true);
        }
        lfsTemplateTrans.gameObject.SetActive(false);

    }

    List<LogEventBase> events;

    /// <summary>
    /// Both properties assume at least one event was loaded.
    /// </summary>
    private long startTimestamp { get { return events[0].time; } }

    /// <summary>
    /// Example: first event at time 1000 and last at 6000 give 5000 ms.
    /// </summary>
    private int durationMillis { get { return (int)(events[events.Count - 1].time - startTimestamp); } }

    void Load(string file)
    {
        LogManager.disabled = true;

        if (fileReader != null)
        {
            fileReader.Close();
        }

        fileReader = new StreamReader(file);
        // Skips the "logver:" header.
        fileReader.ReadLine();

        events = new List<LogEventBase>();
        string line;
        bool done = false;
        hasResult = false;
        while (!done && ((line = fileReader.ReadLine()) != null))
        {
            // Text before the first "{" is the type name, the rest is JSON; the type is looked up
            // in LogPlayback's assembly and objects that are not LogEventBase are dropped.
            int jsonStart = line.IndexOf("{");
            string type = line.Substring(0, jsonStart);
            string jsonStr = line.Substring(jsonStart);

            Type classType = typeof(LogPlayback).Assembly.GetType(type);
            var obj = JsonUtility.FromJson(jsonStr, classType);
            if (obj is LogEventBase)
            {
                var logEvent = obj as LogEventBase;
                hasResult |= logEvent.eventName == "result";

                // Reading stops at the screen's close event, which is not added.
                if (obj is ScreenBase.LogEvent && logEvent.eventName == "close")
                {
                    done = true;
                }
                else
                {
                    events.Add(obj as LogEventBase);
                }
            }
        }
        // Handlers are asked in this order and the first returning true consumes the event; the
        // screen recreated from the first event's src is asked last.
        eventHandlers = new List<PlaybackEventHandler>() { Heart.instance, SpeechBubble.instance };

        if (events[0] is ScreenBase.LogEvent)
        {
            var screenStartEvent = events[0] as ScreenBase.LogEvent;
            eventHandlers.Add(ScreenPrefabManager.CreateInstance(screenStartEvent.src));
        }

        foreach (var h in eventHandlers)
        {
            h.PreparePlayback();
        }

        ctrl.slider.maxValue = durationMillis;
        ctrl.Show(true);
    }

    public int GetStartPlayingOffset()
    {
        foreach (var e in events)
        {
            if (e.eventName == "startPlaying")
            {
                return (int)(e.time - startTimestamp);
            }
        }
        return 0;
    }

    /// <summary>
    /// Range is exclusive at the start and inclusive at the end, relative to the first event; with
    /// curTimeMillis at -1 the first event, at offset 0, is included. Scanning stops at the first
    /// event past the end, so events must be in time order.
    /// </summary>
    private List<LogEventBase> GetEvents(int fromMillisExlusive, int toMillisInclusive)
    {
        var ret = new List<LogEventBase>();
        long from = fromMillisExlusive + startTimestamp;
        long to = toMillisInclusive + startTimestamp;
        foreach (var e in events)
        {
            if (e.time > from)
            {
                if (e.time <= to)
                {
                    ret.Add(e);
                }
                else
                {
                    return ret;
                }
            }
        }
        return ret;
    }

    public int curTimeMillis = -1;

    private List<LogEventBase> eventsToDispatch = new List<LogEventBase>();

    public void SetTime(int millis)
    {
        if (events == null)
        {
            return;
        }
        millis = Mathf.Min(millis, durationMillis);

        if (millis == curTimeMillis) return;

        // Seeking backward restarts from -1 with an empty queue: moving from 5000 to 2000 queues
        // every event from offset 0 to 2000 again.
        if (millis < curTimeMillis)
        {
            curTimeMillis = -1;
            eventsToDispatch.Clear();
        }

        foreach (var e in GetEvents(curTimeMillis, millis))
        {
            if (!eventsToDispatch.Contains(e))
            {
                eventsToDispatch.Add(e);
            }
        }

        curTimeMillis = millis;
    }

    void HandleEvent(LogEventBase evt)
    {
        foreach (var h in eventHandlers)
        {
            if (h.HandlePlaybackEvent(evt))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Handles only the events sharing the head event's frameIdx, so each call replays one recorded
    /// frame. Example: queued frames 10, 10, 11 take two calls; later events wait even if the
    /// slider has passed them.
    /// </summary>
    public void Dispatch()
    {
        if (eventsToDispatch.Count > 0)
        {
            int frame = eventsToDispatch[0].frameIdx;
            while (eventsToDispatch.Count > 0 && eventsToDispatch[0].frameIdx == frame)
            {
                var evt = eventsToDispatch[0];
                HandleEvent(evt);
                eventsToDispatch.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Set during Load when any event is named "result"; it enables the result button.
    /// </summary>
    public bool hasResult;

}
