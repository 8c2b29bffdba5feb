/*
 * Holds relative folder prefixes that callers join with asset names when loading from Resources,
 * plus a data folder under Unity's persistent data path.
 */
using System.IO;
using UnityEngine;

public class Paths
{
    public static readonly string prefabs = "Prefabs/";
    public static readonly string graphics = "Graphics/";
    public static readonly string graphicsInterface = graphics + "Interface/";
    public static readonly string graphicsFoodItems = graphics + "FoodItems/";
    public static readonly string graphicsActivities = graphics + "Activities/";
    public static readonly string resourcesRoot = "Assets/Resources/";

    public static readonly string audio = "Audio/";
    public static readonly string audioSfx = audio + "Sfx/";

    public static string persistentData
    {
        get
        {
            // Reading this property calls Directory.CreateDirectory every time, which does nothing
            // if the folder already exists, so callers can write into the returned path at once.
            string p = Application.persistentDataPath + "/data/";
            Directory.CreateDirectory(p);
            return p;
        }
    }

    public static string log
    {
        get
        {
            // Only the parent data folder is created by this read; the log subfolder itself is
            // not.
            return persistentData + "log/";
        }
    }
}
