// Part of the Unity engine stand-in: the host's handle on the engine (scenes, frames, input, records), and SceneManager.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> records = new List<string>();
        static string dataPath;

        public static string DataPath
        {
            get => dataPath ??= Environment.GetEnvironmentVariable("CROSSWORD_DATA_DIR") is string d && d != "" ? d : Path.Combine(Directory.GetCurrentDirectory(), "data");
            set { dataPath = value; PlayerPrefs.Forget(); }
        }

        public static ScreenOrientation DeviceOrientation { get; set; } = ScreenOrientation.Portrait;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: not registered."); return; }
            Runtime.UnloadScene();
            build();
        }

        public static void Frame() => Runtime.Frame();

        public static void RunFor(float seconds)
        {
            var sw = Stopwatch.StartNew();
            do { Frame(); Thread.Sleep(16); } while (sw.Elapsed.TotalSeconds < seconds);
        }

        public static bool RunUntil(Func<bool> cond, float timeoutSeconds)
        {
            var sw = Stopwatch.StartNew();
            while (!cond())
            {
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                Frame();
                Thread.Sleep(16);
            }
            return true;
        }

        public static bool RunUntilIdle(float timeoutSeconds)
        {
            var sw = Stopwatch.StartNew();
            do
            {
                if (!RunUntil(() => RequestsInFlight == 0, timeoutSeconds - (float)sw.Elapsed.TotalSeconds)) return false;
                Frame();
            }
            while (RequestsInFlight > 0);
            return true;
        }

        public static int RequestsInFlight => WWW.InFlight;

        public static void PressKey(KeyCode key) => Input.Inject(key);
        public static void Tap() => Input.Inject(KeyCode.Mouse0);

        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour mb in Runtime.ActiveComponents<MonoBehaviour>().ToList())
                if (mb.live && !mb.destroyed) Runtime.Call(mb, "OnApplicationPause", paused);
        }

        public static IEnumerable<GameObject> AllObjects => Runtime.AllObjects().ToList();

        public static void Record(string text)
        {
            lock (records) records.Add(text);
        }

        public static List<string> TakeRecords()
        {
            lock (records)
            {
                var taken = records.ToList();
                records.Clear();
                return taken;
            }
        }

        public static void Reset()
        {
            Runtime.Reset();
            lock (records) records.Clear();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Forget();
            Advertisements.Advertisement.Reset();
            DeviceOrientation = ScreenOrientation.Portrait;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Runtime.pendingScene = sceneName;
    }
}
