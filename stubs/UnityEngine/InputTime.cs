// Part of the Unity engine stand-in: Time, Input, Screen.
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            unscaledDeltaTime = (float)(now - lastFrame);
            lastFrame = now;
            // There is no time scale or cap here, so deltaTime always equals unscaledDeltaTime,
            // while Unity multiplies it by Time.timeScale and clamps it to Time.maximumDeltaTime.
            deltaTime = unscaledDeltaTime;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum KeyCode { Escape = 27, Mouse0 = 323 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        internal static void Inject(KeyCode key) => pending.Add(key);
        internal static void Latch() { down.UnionWith(pending); pending.Clear(); }
        internal static void Clear() => down.Clear();
        internal static void Reset() { pending.Clear(); down.Clear(); }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && down.Contains(KeyCode.Mouse0);
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        static ScreenOrientation requested = ScreenOrientation.AutoRotation;
        public static ScreenOrientation orientation
        {
            get => requested == ScreenOrientation.AutoRotation ? EngineHost.DeviceOrientation : requested;
            set => requested = value;
        }
        static bool Landscape => orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight;
        /// <summary>
        /// These sizes are fixed, swapped in landscape, while Unity reports the real display.
        /// </summary>
        internal static int width => Landscape ? 1920 : 1080;
        internal static int height => Landscape ? 1080 : 1920;
        internal static void Reset() => requested = ScreenOrientation.AutoRotation;
    }
}
