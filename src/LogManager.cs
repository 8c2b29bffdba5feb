/*
 * LogEventBase stamps each logged event with wall-clock milliseconds and the frame number at
 * construction. Each LogManager writes one file, created on its first Log call in a folder named
 * after its GameObject; every line is the object's full type name followed by its JsonUtility
 * JSON. Update flushes at most about once a second, OnDestroy closes the file, and GetFilesInUse
 * lets the uploader skip open files. The static disabled flag silences every manager, which
 * LogPlayback sets while replaying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class LogEventBase
{
    public static readonly string evtStart = "start";
    public static readonly string evtDestroy = "destroy";

    public long time;
    public int frameIdx;
    public string eventName;

    public LogEventBase(string eventName)
    {
        this.eventName = eventName;
        time = Utils.currentTimeMillis;
        frameIdx = Time.frameCount;
    }
}

public class LogManager : MonoBehaviour
{
    public static bool disabled;
    string filename;

    StreamWriter fileWriter;

    public static string GetLogDir(string name)
    {
        return Paths.log + name + "/";
    }

    /// <summary>
    /// The folder follows the GameObject's name.
    /// </summary>
    string logDir { get { return GetLogDir(name); } }

    public static List<string> GetFilesInUse()
    {
        var res = new List<string>();
        foreach (LogManager lm in FindObjectsOfType<LogManager>(true))
        {
            // A manager that has not logged yet adds null.
            res.Add(lm.filename);
        }
        return res;
    }

    /// <summary>
    /// Objects under a ScreenPrefabManager parent never write logs.
    /// </summary>
    public bool isPrefabish { get { return GetComponentInParent<ScreenPrefabManager>(); } }

    public void Log(object o)
    {
        if (o == null || disabled || isPrefabish)
        {
            return;
        }
        if (fileWriter == null)
        {
            // The name is the creation time in milliseconds, which LogFileSelector parses back
            // into its label.
            filename = Utils.FixPathSlashes(logDir + Utils.currentTimeMillis + ".log");
            try
            {
                Directory.CreateDirectory(logDir);
                fileWriter = new StreamWriter(File.Create(filename));
                // A version header line; LogPlayback skips it when loading.
                const int logVersion = 2;
                fileWriter.WriteLine("logver:" + logVersion);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            Debug.Log(filename);
        }
        // If the file could not be created, fileWriter stays null: each later call retries
        // creation, and the failed write is swallowed below.
        try
        {
            // The type name prefix lets the reader split at the first "{" and look the class up by
            // name.
            string json = o.GetType().FullName + JsonUtility.ToJson(o);
            fileWriter.WriteLine(json);
        }
        catch (Exception) { }
    }

    private long lastFlush;

    public void AddEvent(LogEventBase e)
    {
        Log(e);
    }

    /// <summary>
    /// Routes to the top screen's manager and does nothing when there is no top screen or it has
    /// none.
    /// </summary>
    public static void TryAddEvent(LogEventBase e)
    {
        if (ScreenStack.top)
        {
            var lm = ScreenStack.top.GetComponent<LogManager>();
            if (lm)
            {
                lm.AddEvent(e);
            }
        }
    }

    void Update()
    {
        // lastFlush starts at 0, so the first Update after the file opens flushes at once.
        if (fileWriter != null && Utils.currentTimeMillis - lastFlush > 1000)
        {
            fileWriter.Flush();
            lastFlush = Utils.currentTimeMillis;
        }
    }

    void OnDestroy()
    {
        if (fileWriter != null)
        {
            fileWriter.Close();
        }
        filename = null;
    }
}
