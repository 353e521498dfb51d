// Part of the Unity engine stand-in: Debug, Application, PlayerPrefs, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Fixed at true in this stub, while Unity gives true only in the Editor or a development
        /// build.
        /// </summary>
        public static bool isDebugBuild => true;
        static void Write(string level, object message) => Console.Error.WriteLine(level + message);
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(EngineHost.DataPath); return Path.GetFullPath(EngineHost.DataPath); }
        }
        public static bool isPlaying => true;
        public static string version => "1.0.0";
        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("open url " + url);
            EngineHost.Record("open url " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Phone";
        public static string operatingSystem => "Android OS (stand-in)";
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> cache;
        static string cachePath;

        static string FilePath => Path.Combine(EngineHost.DataPath, "prefs.json");

        static Dictionary<string, JToken> Prefs
        {
            get
            {
                string path = Path.GetFullPath(FilePath);
                if (cache == null || cachePath != path)
                {
                    cachePath = path;
                    cache = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                }
                return cache;
            }
        }

        internal static void Forget() => cache = null;

        static void Write()
        {
            Directory.CreateDirectory(EngineHost.DataPath);
            string tmp = cachePath + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(cache, Formatting.Indented));
            File.Move(tmp, cachePath, true);
        }

        static void Set(string key, JToken value) { Prefs[key] = value; Write(); }
        static T Get<T>(string key, T defaultValue, JTokenType type) =>
            Prefs.TryGetValue(key, out JToken v) && v.Type == type ? v.ToObject<T>() : defaultValue;

        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue(value));
        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue, JTokenType.Integer);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue, JTokenType.Float);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue, JTokenType.String);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        /// <summary>
        /// Empty here because every Set already writes prefs.json at once; Unity instead keeps
        /// changes in memory until Save or a normal quit.
        /// </summary>
        public static void Save() { }
    }
}
