// Stand-in for the engine's runtime services (Unity's UnityEngine namespace): assets and
// Resources, textures, audio, physics shapes, time, input, logging and the application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class Resources
    {
        const string root = "Assets/Resources/";

        /// <summary>A prefab registered under the path, else a PNG file there.</summary>
        public static Object Load(string path)
        {
            // Only a registered prefab or a PNG under Assets/Resources is found here; Unity loads
            // any asset type from a Resources folder.
            var prefab = EngineHost.FindPrefab(path);
            if (prefab) return prefab;
            var file = root + path + ".png";
            if (!File.Exists(file)) return null;
            var tex = Texture2D.FromPng(File.ReadAllBytes(file));
            tex.name = Path.GetFileName(path);
            return tex;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>Reads folder/*.json into new instances named after their files.</summary>
        public static T[] LoadAll<T>(string folder) where T : ScriptableObject
        {
            var r = new List<T>();
            // A missing folder throws DirectoryNotFoundException here, whereas Unity's LoadAll
            // returns an empty array.
            foreach (var file in Directory.GetFiles(root + folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                var o = ScriptableObject.CreateInstance<T>();
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), o);
                o.name = Path.GetFileNameWithoutExtension(file);
                r.Add(o);
            }
            return r.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.all.OfType<T>().Where(o => o).ToArray();
    }

    public enum TextureFormat { ARGB32, RGBA32 }

    /// <summary>Pixels are kept bottom row first, as the engine gives them.</summary>
    public class Texture2D : Object
    {
        Color32[] pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        /// <summary>
        /// No length check here; Unity rejects an array whose length is not width times height.
        /// </summary>
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();

        public void Apply() { }

        internal static Texture2D FromPng(byte[] png)
        {
            var img = ImageResult.FromMemory(png, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var tex = new Texture2D(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                    tex.pixels[y * img.Width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return tex;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = p.r; data[i + 1] = p.g; data[i + 2] = p.b; data[i + 3] = p.a;
                }
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are dropped here; a Unity sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    /// <summary>No sound is made; a clip is a named placeholder.</summary>
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name };
    }

    /// <summary>Keeps what is played; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop here, while in Unity it turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip c) { }
    }

    public class Camera : Behaviour { }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size, offset;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class AsyncOperation
    {
        public virtual bool isDone { get; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => EngineHost.frameTime;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }

        /// <summary>Set by the start.</summary>
        public static string persistentDataPath { get; set; } = ".";

        public static bool quitRequested { get; private set; }

        /// <summary>
        /// Only sets the flag here; Unity's Quit ends the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    /// <summary>Prints to standard output as the messages come.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }
}
