// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, SystemInfo, Debug, PlayerPrefs,
// JsonUtility and SceneManagement, with the values the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Gives the frame's unscaledTime, so it stays fixed within a frame, unlike Unity, where
        /// realtimeSinceStartup keeps advancing between calls in the same frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        internal static Touch[] s_touches = new Touch[0];
        internal static Vector3 s_mouse;
        internal static bool[] s_mouseHeld = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3];
        internal static readonly HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
        internal static float s_scroll;

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
        public static Vector3 mousePosition { get { return s_mouse; } }
        public static bool GetMouseButton(int button) { return s_mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return s_mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_mouseUp[button]; }
        public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }
        /// <summary>
        /// Only the scroll-wheel axis reads input here and any other name gives 0, unlike Unity,
        /// which reads each configured axis and throws for a name that is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return axisName == "Mouse ScrollWheel" ? s_scroll : 0f; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 2400;
        internal static Rect? s_safeArea;
        public static Rect safeArea { get { return s_safeArea ?? new Rect(0, 0, width, height); } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The new size and mode apply at once in this stub, whereas Unity applies a resolution
        /// change at the end of the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "standin-persistent");
        public static string streamingAssetsPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        internal static bool s_quitRequested;
        /// <summary>
        /// Only logs the URL in this stub; Unity opens it with the platform's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Only sets s_quitRequested and logs here; Unity ends the player itself.
        /// </summary>
        public static void Quit() { s_quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

    public static class SystemInfo
    {
        public static int systemMemorySize { get; internal set; } = 4096;
        public static float batteryLevel { get; internal set; } = 0.8f;
        public static BatteryStatus batteryStatus { get; internal set; } = BatteryStatus.Discharging;
    }

    public static class Debug
    {
        internal static readonly List<string> s_lines = new List<string>();
        static void Write(string level, object message)
        {
            string line = "[" + level + "] " + message;
            lock (s_lines) s_lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write("Log", message); }
        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning", message); }
        /// <summary>
        /// The context object is ignored in this stub; Unity uses it to link the message to that
        /// object in the Editor console.
        /// </summary>
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return s_values;
            }
        }
        internal static void Unload() { s_values = null; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) ? Convert.ToString(v) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue; }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public static class JsonUtility
    {
        sealed class SerializedFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> fields = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Runtime.Serialized));
                return fields;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
            // As the engine's serializer, a missing key leaves a nested serializable object created, not null.
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator != null) contract.DefaultCreator = () => Runtime.InitSerialized(Activator.CreateInstance(objectType, true));
                return contract;
            }
        }
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings { ContractResolver = new SerializedFields() };

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, s_settings); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene s_active = new Scene { name = "", buildIndex = -1 };
        public static Scene GetActiveScene() { return s_active; }
        public static void LoadScene(string sceneName) { Runtime.PendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { Runtime.PendingScene = StandIn.Engine.SceneName(sceneBuildIndex); }
    }
}
