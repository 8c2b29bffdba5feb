/*
 * Builds one button per .log file in a minigame's log folder, newest first, cloned from the first
 * child button, which is then hidden. File names are millisecond timestamps, so each label is the
 * parsed time, and a click passes the full path to the parent LogPlayback. Create clones a
 * template selector and stores the minigame type name, which the caller uses to pick the folder
 * passed to Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LogFileSelector : MonoBehaviour
{
    public string minigameTypeName;

    public void Init(string logDir)
    {
        Button template = GetComponentInChildren<Button>();
        // A game with no log yet has no folder, and no files to list.
        List<string> files = new List<string>(System.IO.Directory.Exists(logDir) ? System.IO.Directory.GetFiles(logDir, "*.log") : new string[0]);
        // Sort then Reverse puts newest first, as timestamp names of equal length sort lexically
        // in numeric order.
        files.Sort();
        files.Reverse();
        foreach (string file in files)
        {
            string fixedFile = file.Replace("\\", "/");
            Button newBtn = Instantiate(template.gameObject).GetComponent<Button>();
            newBtn.transform.SetParent(template.transform.parent);
            long ticks = 0;
            // Strips folder and extension to leave the timestamp; a name that fails to parse
            // leaves 0 and is labelled 1970-01-01 00:00:00.
            long.TryParse(fixedFile.Replace(Utils.FixPathSlashes(logDir), "").Replace(".log", ""), out ticks);
            // Milliseconds are added to the epoch without any time zone conversion.
            DateTime time = new DateTime(1970, 1, 1);
            time = time.AddMilliseconds(ticks);
            newBtn.GetComponentInChildren<TextMeshProUGUI>().text = time.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss");
            newBtn.onClick.AddListener(() =>
            {
                GetComponentInParent<LogPlayback>().OnFileSelected(this, fixedFile);
            });
        }

        // Hidden only after cloning, so the clones start active.
        template.gameObject.SetActive(false);
    }

    public static LogFileSelector Create(GameObject template, string minigameTypeName)
    {
        LogFileSelector newSelector = Instantiate(template).GetComponent<LogFileSelector>();
        newSelector.minigameTypeName = minigameTypeName;
        newSelector.name = minigameTypeName;
        newSelector.transform.Find("Caption").GetComponentInChildren<TextMeshProUGUI>().text = minigameTypeName;
        return newSelector;
    }
}
