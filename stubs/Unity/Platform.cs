// Stand-in for the Unity engine: Application, Input, PlayerPrefs (kept in a JSON file) and script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Korean = 23 }
    public enum KeyCode { Escape = 27 }

    public static class Application
    {
        /// <summary>
        /// Platform, language and identifier are fixed values here, while Unity reports those of
        /// the running device and app.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string identifier => "com.example.tycoon";
        /// <summary>
        /// Reachability follows the UNITY_OFFLINE environment variable instead of the device's
        /// network state.
        /// </summary>
        public static NetworkReachability internetReachability =>
            Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() { Engine.QuitRequested = true; PlayerPrefs.Flush(); }
        /// <summary>
        /// The URL is only printed, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[device] open URL " + url);
    }

    public class AndroidJavaObject { }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysNow.Contains(key);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;
        static bool dirty;
        static Dictionary<string, string> Values { get { if (values == null) Load(); return values; } }

        // Reads the file that UNITY_PREFS names; what is set is written back to it by Save, at a new run (Engine.Reset),
        // on Application.Quit and when the process ends, as Unity writes them on quit.
        static PlayerPrefs() => AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush();
        internal static void Load()
        {
            file = Environment.GetEnvironmentVariable("UNITY_PREFS") is string p && p != "" ? p : "playerprefs.json";
            values = System.IO.File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(file)) : new Dictionary<string, string>();
            dirty = false;
        }
        public static void Save() { dirty = true; Flush(); }
        internal static void Flush()
        {
            if (!dirty || values == null) return;
            System.IO.File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            dirty = false;
        }

        static void Set(string key, string tagged) { Values[key] = tagged; dirty = true; }
        static string Get(string key, char type) => Values.TryGetValue(key, out var v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() { Values.Clear(); dirty = true; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Unity's attribute also has a third required type and a three-type constructor, which
        /// this stub lacks.
        /// </summary>
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) => m_Type1 = requiredComponent2;
    }
}
