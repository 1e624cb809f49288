// Stand-in for Unity's services: Time, Debug, Application, PlayerPrefs, Resources, TextAsset, ScriptableObject, Input, Screen, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1f;

        /// <summary>The scaled clock, kept in double as Unity does inside, so that a tiny time scale still moves it.</summary>
        internal static double Clock;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)Clock; } }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Follows the host's frame steps, unlike Unity, where this reads the real clock and moves
        /// even within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Counts from the start of the run, unlike Unity, which restarts it at each scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime = 0.02f;

        public static float timeScale
        {
            get { return scale; }
            set { scale = Mathf.Max(0f, value); }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            unscaledTime += dt;
            Clock += (double)dt * scale;
        }

        internal static void ResetClock()
        {
            scale = 1f;
            deltaTime = unscaledDeltaTime = unscaledTime = 0f;
            Clock = 0d;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message?.ToString() ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public enum SystemLanguage { English, Korean, Japanese, Unknown }

    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor, LinuxPlayer }

    public static class Application
    {
        private static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");

        /// <summary>
        /// A writable field that defaults to 30 here, while Unity's property defaults to -1.
        /// </summary>
        public static int targetFrameRate = 30;
        /// <summary>
        /// Fixed values the host may change, whereas Unity reads the language and platform from the
        /// device.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }

        /// <summary>The folder where saved data lives; the host names it.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // Unity's property is read-only; here the host can set it, and the cached prefs are
            // dropped so that they load from the new folder.
            set { dataPath = value; PlayerPrefs.Reload(); }
        }

        /// <summary>
        /// Only logs the address, while Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[open url] " + url); }

        /// <summary>
        /// Only raises a flag for the host, while Unity closes the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("[application quit]"); }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        private static void Set(string key, object value)
        {
            JsonElement element = JsonSerializer.SerializeToElement(value);
            // The same value again (a game that sets its coins every frame) leaves the file as it is.
            if (Values.TryGetValue(key, out JsonElement old) && old.GetRawText() == element.GetRawText()) return;
            Values[key] = element;
            // Writes the file on every change, whereas Unity writes prefs on Save or when the
            // application quits.
            Save();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public class TextAsset : Object
    {
        private readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private static string DataFile(string path)
        {
            string dir = Path.Combine(Engine.ResourcesRoot, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            Object result = null;
            string file = DataFile(path);
            if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                result = so;
            }
            else if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                result = new TextAsset(File.ReadAllText(file));
            else
                result = Engine.MakeAsset(path);
            if (result is GameObject go && !typeof(GameObject).IsAssignableFrom(type) && type != typeof(Object))
                result = go.GetComponent(type);
            if (result != null) { result.name = Path.GetFileName(path); loaded[key] = result; }
            return result;
        }

        internal static void Clear() { loaded.Clear(); }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string folder = path.TrimEnd('/');
            foreach (string name in Engine.AssetNames(folder))
                if (Load(folder + "/" + name, typeof(T)) is T t) list.Add(t);
            return list.ToArray();
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None, Escape, Space, Return, A, C, D, Q, S, W, X, Z, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5 }

    /// <summary>Input as the host sets it: the mouse (one finger), touches and keys, for the frame that comes.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool mouseHeld, mouseDown, mouseUp;
        private static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is modelled here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>The host presses (true) or releases (false) the mouse button at a screen point.</summary>
        public static void SetMouse(Vector3 position, bool held)
        {
            mousePosition = position;
            if (held && !mouseHeld) mouseDown = true;
            if (!held && mouseHeld) mouseUp = true;
            mouseHeld = held;
        }

        public static void SetTouches(params Touch[] touches) { touchList.Clear(); touchList.AddRange(touches); }

        /// <summary>The host presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); keysHeld.Add(key); }

        internal static void EndFrame()
        {
            mouseDown = mouseUp = false;
            foreach (KeyCode k in keysDown) keysHeld.Remove(k);
            keysDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            mouseHeld = false;
            touchList.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fields here, while Unity's are read-only properties that report the real
        /// display.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed answers that do not reflect the host's real device.
        /// </summary>
        public static string deviceModel { get { return "Host"; } }
        public static string deviceName { get { return "Host"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
    }

    /// <summary>Fills an object's serialized fields from JSON, as Unity's JsonUtility does for assets.</summary>
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object target)
        {
            Fill(target, JsonDocument.Parse(json).RootElement);
        }

        /// <summary>
        /// Fills every instance field whose name appears in the JSON, including private fields
        /// without SerializeField, whereas Unity's JsonUtility only fills public and serialized
        /// fields.
        /// </summary>
        private static void Fill(object target, JsonElement e)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Read(v, f.FieldType));
        }

        private static object Read(JsonElement v, Type type)
        {
            if (type == typeof(string)) return v.GetString();
            if (type.IsEnum) return Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            object o = Activator.CreateInstance(type, true);
            Fill(o, v);
            return o;
        }
    }
}
