// Stand-in for the Unity engine (host): Time, Input/Touch, Random, PlayerPrefs, Debug, Application, Screen, inspector attributes
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    public static class Time {
        internal static double t, ut, rt;
        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        public static float realtimeSinceStartup => (float)rt;
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input {
        internal static readonly List<Touch> list = new List<Touch>();
        public static int touchCount => list.Count;
        public static Touch GetTouch(int index) => list[index];
        public static Touch[] touches => list.ToArray();
    }

    public static class Random {
        /// <summary>
        /// Starts from seed 0, so every run gives the same numbers, unlike Unity, which seeds from
        /// an arbitrary value at startup.
        /// </summary>
        static System.Random rng = new System.Random(0);
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
        /// <summary>
        /// NextDouble stays below 1, so max itself never comes back, unlike Unity, whose float
        /// Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    // Kept in <folder>/playerprefs.txt, one "kind<TAB>key<TAB>value" a line, written on every change.
    public static class PlayerPrefs {
        static Dictionary<string, object> d;
        static string folder;

        internal static string Folder { get { _ = D; return folder; } }
        static string File_ => Path.Combine(folder, "playerprefs.txt");
        static Dictionary<string, object> D {
            get { if (d == null) Open(Environment.GetEnvironmentVariable("TAPGUNS_PREFS") ?? ".tapguns"); return d; }
        }

        internal static void Open(string prefsFolder) {
            folder = Path.GetFullPath(prefsFolder);
            d = new Dictionary<string, object>();
            if (!File.Exists(File_)) return;
            foreach (string line in File.ReadAllLines(File_)) {
                string[] p = line.Split('\t');
                if (p.Length < 3) continue;
                string k = Unescape(p[1]), v = Unescape(p[2]);
                d[k] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
            }
        }

        static void Write() {
            Directory.CreateDirectory(folder);
            File.WriteAllLines(File_, D.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t"
                + Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        static T Get<T>(string key, T def) => D.TryGetValue(key, out object v) && v is T x ? x : def;
        static void Set(string key, object value) { D[key] = value; Write(); }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) { D.Remove(key); Write(); }
        public static void DeleteAll() { D.Clear(); Write(); }
        public static void Save() => Write();
    }

    public static class Debug {
        public static void Log(object message) => EngineHost.Log(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        /// <summary>
        /// Warnings and errors are plain log lines with a text prefix, unlike Unity, which logs
        /// them with their own log type.
        /// </summary>
        public static void LogWarning(object message) => Log("[Warning] " + message);
        public static void LogError(object message) => Log("[Error] " + message);
        public static void LogException(Exception exception) => Log("[Exception] " + exception);
        public static void DrawLine(Vector3 start, Vector3 end) => DrawLine(start, end, Color.white);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) => EngineHost.DrawLine(start, end, color, duration);
        public static void DrawRay(Vector3 start, Vector3 dir) => DrawLine(start, start + dir, Color.white);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) => DrawLine(start, start + dir, color, duration);
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Platform and editor flag are fixed values here, as are the Screen sizes below, unlike
        /// Unity, which reports the real device.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string persistentDataPath => PlayerPrefs.Folder;
        /// <summary>
        /// OpenURL and Quit only write a log line, unlike Unity, where they open the address and
        /// end the player.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Log("[OpenURL] " + url);
        public static void Quit() => EngineHost.Log("[Quit]");
    }

    public static class Screen {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Header, Space and Range drop their arguments, unlike Unity, whose attributes keep them in
    /// public fields.
    /// </summary>
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8f) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class ExecuteInEditMode : Attribute { }
}
