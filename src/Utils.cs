/*
 * Static helpers shared across the game: hierarchy and transform utilities, Resources loading with
 * fallbacks, and texture scans that build a fill lookup table or write a mask PNG. It also has
 * JSON file load and save that log errors instead of throwing, recursive file listing, and list
 * shuffling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public static class Utils
{
    public static void RemoveAllChildren(Component c)
    {
        while (c.transform.childCount > 0)
        {
            Transform child = c.transform.GetChild(0);
            // Destroy is deferred in play mode, so childCount would not drop and the loop would
            // never end. Detaching each child first lets the loop advance.
            child.SetParent(null);
            // Outside play mode the deferred Destroy cannot be used, so DestroyImmediate removes
            // the child at once.
            if (Application.isPlaying) UnityEngine.Object.Destroy(child.gameObject);
            else UnityEngine.Object.DestroyImmediate(child.gameObject);
        }
    }

    public static float RoundToPresicion(float f, int decimalCnt)
    {
        // Scales, rounds, then scales back. For example, 3.14159 with 2 decimals becomes
        // round(314.159) = 314, which gives 3.14.
        float pow = Mathf.Pow(10f, decimalCnt);
        return Mathf.Round(f * pow) / pow;
    }

    static readonly System.DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static long currentTimeMillis {
        get {
            // Milliseconds elapsed since the Unix epoch in UTC.
            return (long)(System.DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
        }
    }

    public static T TryLoadAsset<T> (string path, T def) where T : UnityEngine.Object
    {
        // The as-cast yields null for a missing asset or one of the wrong type, and either case
        // returns def.
        var asset = Resources.Load(path) as T;
        return asset ? asset : def;
    }

    public static Sprite TryLoadSprite(string path, Sprite def, out bool success)
    {
        var tex = Resources.Load<Texture2D>(path);
        // success is true only when a texture loaded.
        success = tex;

        if (!tex)
        {
            return def;
        }

        // Creates a new sprite on every call. It covers the whole texture and pivots at its
        // center.
        return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), Vector2.one * 0.5f);
    }

    public static Sprite TryLoadSprite(string path, Sprite def)
    {
        bool success;
        return TryLoadSprite(path, def, out success);
    }

    public static Sprite GetStarSprite(int cnt, GraphicAlternative graphicAlternative)
    {
        bool success;
        // For example, count 3 loads Graphics/Interface/Stars/<alternative>/Stars3. If the texture
        // is missing, the result is null.
        return TryLoadSprite(Paths.graphicsInterface + "Stars/" + graphicAlternative.ToString() + "/" + "Stars" + cnt, null, out success);
    }

    public static T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        var c = go.GetComponent<T>();
        return c ? c : go.AddComponent<T>();
    }

    public static T GetChildComponentByName<T>(this Component c, string name, bool includeInactive = false) where T : Component
    {
        // GetComponentsInChildren also covers c's own object. The first component whose GameObject
        // name matches is returned, or null if none matches.
        foreach (var co in c.GetComponentsInChildren<T>(includeInactive))
        {
            if (co.name == name) return co;
        }
        return null;
    }

    public static float[] GetFillPercentageLookup(Texture2D srcTexture)
    {
        var white = new List<int>();
        int itr = 0;
        // Pixels arrive row by row, so a pixel's index divided by the width is its row number.
        var pixels = srcTexture.GetPixels32();
        for (int i = 0; i < pixels.Length; i++)
        {
            // Only pixels with alpha above 128 count as filled, and their indices are kept in scan
            // order.
            if (pixels[i].a > 128)
            {
                white.Add(itr);
            }
            itr++;
        }

        var lookup = new float[101];

        int lastUpdatedIdx = 0;
        float lastUpdatedValue = 0f;
        for (int i = 0; i < white.Count; i++)
        {
            // The percent of filled pixels counted so far. For example, with 200 filled pixels, i
            // = 3 gives 1.5, which truncates to 1.
            int lookupIdx = (int)((float)i / white.Count * 100.0f);
            // The integer division runs before the cast, so the value is the row of this pixel as
            // a fraction of the height. For example, a 4-wide, 10-high texture and index 13 give
            // row 3, which gives 0.3.
            lastUpdatedValue = (float)(white[i] / srcTexture.width) / srcTexture.height;
            // The first pixel of each new percent is stored, also in the percents it skipped. Entry
            // 0 is never written and stays 0.
            if (lookupIdx != lastUpdatedIdx)
            {
                for (int p = lastUpdatedIdx + 1; p <= lookupIdx; p++) lookup[p] = lastUpdatedValue;
                lastUpdatedIdx = lookupIdx;
            }
        }

        // Percents after the last filled pixel take its row fraction. A texture with no filled
        // pixels yields all zeros.
        for (int p = lastUpdatedIdx + 1; p <= 100; p++) lookup[p] = lastUpdatedValue;

        return lookup;
    }

    public static Texture2D CreateMaskTexture(Texture2D srcTexture, string filenamePrefix)
    {
        var mask = new Texture2D(srcTexture.width, srcTexture.height, TextureFormat.ARGB32, false);
        // Read only to get an array of the right size to fill.
        var maskPixels = mask.GetPixels32();

        int itr = 0;
        foreach (var pixel in srcTexture.GetPixels32())
        {
            // Every mask pixel is red. Alpha is 255 only where the source alpha exceeds 250, and 0
            // everywhere else.
            var maskPixel = new Color32(255, 0, 0, 0);
            if (pixel.a > 250)
            {
                maskPixel.a = 255;
            }
            maskPixels[itr] = maskPixel;
            itr++;
        }

        mask.SetPixels32(maskPixels);
        mask.Apply();
        // Writes the mask as <filenamePrefix>_Mask.png before returning it.
        File.WriteAllBytes(filenamePrefix + "_Mask.png", mask.EncodeToPNG());
        return mask;
    }

    public static void ResetTransform(this Transform trans)
    {
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
    }

    public static void SetButtonText(Button btn, string text)
    {
        btn.GetComponentInChildren<TextMeshProUGUI>(true).text = text;
    }

    public static void SetButtonClickAction(Button btn, UnityAction action)
    {
        // Clearing first makes this action the only runtime listener.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(action);
    }

    public static int GetChildIdx(Transform parent, Transform child)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i) == child) return i;
        }
        // Returned when child is not a direct child of parent.
        return -1;
    }

    public static void RandomizeChildOrder(Transform parent)
    {
        var list = new List<Transform>(parent.childCount);
        for (int i = 0; i < parent.childCount; i++)
        {
            list.Add(parent.GetChild(i));
        }
        // Each pick moves a random remaining child to the front, so the final order is the picks
        // reversed. Every order is equally likely.
        while (list.Count > 0)
        {
            var randChild = list[UnityEngine.Random.Range(0, list.Count)];
            list.Remove(randChild);
            randChild.SetAsFirstSibling();
        }
    }

    public static List<T> GetComponentsIncludingChildren<T>(Component parent)
    {
        var list = new List<T>();
        foreach (var component in parent.GetComponents<T>())
        {
            list.Add(component);
        }
        // GetComponentsInChildren includes parent's own components again, and the Contains check
        // drops those duplicates. Inactive children are skipped.
        foreach (var component in parent.GetComponentsInChildren<T>())
        {
            if (!list.Contains(component)) list.Add(component);
        }
        return list;
    }

    public static T LoadFromJsonFile<T>(T obj, string filename)
    {
        try
        {
            StreamReader r = new StreamReader(filename);
            string json = r.ReadToEnd();
            r.Close();
            // Overwrites matching fields of the existing obj. If the file cannot be read, obj is
            // returned as it was and the error is logged.
            JsonUtility.FromJsonOverwrite(json, obj);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(filename + " error " + ex);
        }
        return obj;
    }

    public static void SaveToJsonFile(object obj, string filename)
    {
        try
        {
            // Pretty-printed JSON. Any failure is logged and swallowed, so callers get no signal.
            string json = JsonUtility.ToJson(obj, true);
            StreamWriter w = new StreamWriter(filename);
            w.Write(json);
            w.Close();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }
    }

    public static string FixPathSlashes(string path)
    {
        return path.Replace("\\", "/");
    }

    public static List<string> GetFullFileNames(string dir)
    {
        List<string> list = new List<string>();
        foreach (string subDir in Directory.GetDirectories(dir))
        {
            // Depth-first: a directory's subfolder files come before its own files, and all
            // returned paths use forward slashes.
            list.AddRange(GetFullFileNames(subDir));
        }
        foreach (string filepath in Directory.GetFiles(dir))
        {
            list.Add(FixPathSlashes(filepath));
        }
        return list;
    }

    public static List<T> Randomize<T>(List<T> list)
    {
        List<T> rndList = new List<T>();
        // Works on a copy, so the caller's list is left unchanged and a new shuffled list is
        // returned.
        var tempList = new List<T>(list);
        while (tempList.Count > 0)
        {
            var randItem = tempList[UnityEngine.Random.Range(0, tempList.Count)];
            tempList.Remove(randItem);
            rndList.Add(randItem);
        }
        return rndList;
    }

    /// <summary>
    /// Builds a new array of every GraphicAlternative value on each read.
    /// </summary>
    public static GraphicAlternative[] graphicAlternatives { get { return (GraphicAlternative[])System.Enum.GetValues(typeof(GraphicAlternative)); } }
}
