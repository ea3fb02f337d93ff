// Stand-in for Unity (the game engine): time, keyboard input, the application, the screen and the active scene.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This stub has no timeScale, so time and unscaledTime always advance together. In Unity,
        /// time follows Time.timeScale and unscaledTime does not.
        /// </summary>
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            unscaledTime += dt;
            frameCount++;
        }

        internal static void Reset() => time = unscaledTime = deltaTime = frameCount = 0;
    }

    /// <summary>Keys a caller holds, releases or presses; a key that goes down counts as GetKeyDown in the next frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Tapped = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static void Hold(KeyCode key)
        {
            if (Held.Add(key)) Pending.Add(key);
        }

        public static void Release(KeyCode key) => Held.Remove(key);

        /// <summary>Down for the next frame only.</summary>
        public static void Press(KeyCode key)
        {
            Hold(key);
            Tapped.Add(key);
        }

        internal static void BeginFrame()
        {
            foreach (KeyCode key in Tapped) if (!Pending.Contains(key)) Held.Remove(key);
            Tapped.RemoveWhere(k => !Pending.Contains(k));
            Down.Clear();
            Down.UnionWith(Pending);
            Pending.Clear();
        }

        internal static void Reset()
        {
            Held.Clear(); Pending.Clear(); Down.Clear(); Tapped.Clear();
        }
    }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        /// <summary>
        /// Settable here; in Unity, systemLanguage is read-only and comes from the operating
        /// system.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults unless a caller sets them, whereas Unity reports the real window size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CapsLock = 301, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        BackQuote = 96, Mouse0 = 323, Mouse1, Mouse2,
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public bool IsValid() => handle != 0;
    }

    public static class SceneManager
    {
        private static Scene _active = new Scene { handle = 1, name = "SampleScene" };

        public static Scene GetActiveScene() => _active;

        /// <summary>Makes the named scene the active one; objects stay where they are.</summary>
        public static void LoadScene(string sceneName) => _active = new Scene { handle = _active.handle + 1, name = sceneName };
    }
}
