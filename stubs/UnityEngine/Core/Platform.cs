// Stand-in for Unity's device and platform classes (Unity is not on this machine): Debug, Application, Screen, Input, SystemInfo, PlayerPrefs, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Unity keeps the log type apart from the message. Here every kind lands in one list of
        /// plain strings, and warnings, errors and exceptions differ only by a text prefix.
        /// </summary>
        static void Write(string s) { Host.Log.Add(s); if (Host.Echo) Console.WriteLine(s); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Write("Exception: " + exception);
    }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height start at a fixed 1280 by 720 and change only through SetResolution.
        /// Unity reports the real window or display size.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fixed string, the same on every run, unlike Unity, which gives an identifier
        /// tied to the device.
        /// </summary>
        public static string deviceUniqueIdentifier => "standin-0f3a6c2e9b5d4e71";
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode
    {
        None = 0, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public static class Input
    {
        internal static readonly List<Touch> pendingTouches = new List<Touch>();
        internal static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static Touch[] current = new Touch[0];
        static KeyCode[] keys = new KeyCode[0];

        internal static void Clear() { pendingTouches.Clear(); pendingKeys.Clear(); current = new Touch[0]; keys = new KeyCode[0]; acceleration = new Vector3(0, 0, -1); }
        internal static void BeginFrame()
        {
            current = pendingTouches.ToArray(); pendingTouches.Clear();
            keys = pendingKeys.ToArray(); pendingKeys.Clear();
        }
        internal static void EndFrame() { keys = new KeyCode[0]; current = new Touch[0]; }

        public static Vector3 acceleration { get; internal set; } = new Vector3(0, 0, -1);
        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
        public static Touch GetTouch(int index) => current[index];
        public static Vector3 mousePosition => current.Length > 0 ? (Vector3)current[0].position : Vector3.zero;

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Unity reports GetKeyDown only in the frame the key goes down. Here it is the same test
        /// as GetKey, true in each frame for which the key was queued.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        // Touches stand in for the mouse, as Unity does on a phone (simulateMouseWithTouches).
        public static bool GetMouseButton(int button) => button == 0 && current.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
        public static bool GetMouseButtonUp(int button) => button == 0 && current.Any(t => t.phase == TouchPhase.Ended);
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return current.Length > 0 ? current[0].deltaPosition.x * 0.1f : 0f;
                case "Mouse Y": return current.Length > 0 ? current[0].deltaPosition.y * 0.1f : 0f;
                case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
                // An axis name not listed gives 0 here, while Unity throws an ArgumentException
                // for an axis that is not set up.
                default: return 0f;
            }
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static bool dirty, loaded;
        static string FilePath => Path.Combine(Host.DataPath, "PlayerPrefs.txt");
        static PlayerPrefs() => AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush();

        internal static void Load()
        {
            prefs.Clear(); dirty = false; loaded = true;
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                var k = Uri.UnescapeDataString(p[1]); var v = Uri.UnescapeDataString(p[2]);
                prefs[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
            }
        }
        internal static void Flush()
        {
            if (!dirty) return;
            dirty = false;
            Directory.CreateDirectory(Host.DataPath);
            var sb = new StringBuilder();
            foreach (var kv in prefs)
                sb.Append(kv.Value is int ? "i" : kv.Value is float ? "f" : "s").Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t')
                  .Append(Uri.EscapeDataString(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }
        static void Set(string key, object v) { if (!loaded) Load(); prefs[key] = v; dirty = true; }
        static T Get<T>(string key, T def) { if (!loaded) Load(); return prefs.TryGetValue(key, out var v) && v is T t ? t : def; }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Airplane", "Trigger" };
        /// <summary>
        /// Only the names in this fixed table are known, and any other name gives -1. Unity looks
        /// names up among the 32 layers set in the project.
        /// </summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }
}
