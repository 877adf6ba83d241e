// Stand-in for the Unity runtime's static services: Time, Debug, Input, Application, Screen, scenes and resources.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Unlike Unity, which measures real elapsed time, each call steps the clock by the fixed
        /// PlayerLoop.FrameTime (scaled by timeScale for time), so realtimeSinceStartup follows
        /// this simulated unscaled clock too.
        /// </summary>
        internal static void Advance() {
            frameCount++;
            deltaTime = PlayerLoop.FrameTime * timeScale;
            time += deltaTime;
            unscaledTime += PlayerLoop.FrameTime;
        }
        internal static void Reset() { time = 0; deltaTime = 0; unscaledTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Console.Error.WriteLine(e.ToString()); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool button, down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only the left button (0) is modelled; other buttons always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int b) { return b == 0 && button; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && down; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && up; }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int i) { return touchList[i]; }
        public static Touch[] touches { get { return touchList.ToArray(); } }

        /// <summary>Moves the pointer; pressed says whether the left button is held.</summary>
        public static void SetMouse(Vector3 position, bool pressed) {
            mouse = position;
            if (pressed && !button) down = true;
            if (!pressed && button) up = true;
            button = pressed;
        }
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        /// <summary>The fingers on the screen, in order; none lifts them all.</summary>
        public static void SetTouches(params Touch[] fingers) { touchList.Clear(); touchList.AddRange(fingers); }
        internal static void EndFrame() { down = false; up = false; keysDown.Clear(); }
        internal static void Reset() { mouse = Vector3.zero; button = down = up = false; keysDown.Clear(); touchList.Clear(); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
        public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
        public static string loadedLevelName { get { return PlayerLoop.ActiveScene; } }
        /// <summary>
        /// Logs and sets a flag rather than exiting as a Unity player does.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); PlayerLoop.QuitRequested = true; }
        /// <summary>
        /// Reachability, platform, isPlaying and version below are fixed values here, not read from
        /// the device or build as in Unity.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static SystemLanguage systemLanguage {
            get {
                SystemLanguage l;
                string s = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                return !string.IsNullOrEmpty(s) && Enum.TryParse(s, true, out l) ? l : SystemLanguage.English;
            }
        }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath { get { return Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)); } }
        public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static ScreenOrientation orientation { get; set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>
        /// Unlike Unity's built-in Resources folder, prefabs come from PlayerLoop, text from
        /// .xml/.txt/.json/.csv files under Resources beside the program, and other concrete types
        /// are fresh instances cached per type and path.
        /// </summary>
        public static Object Load(string path, Type type) {
            if (path == null) return null;
            GameObject prefab = PlayerLoop.Prefab(path);
            if (prefab != null) {
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
                return type.IsAssignableFrom(typeof(GameObject)) ? prefab : null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object)) {
                foreach (string ext in new string[] { ".xml", ".txt", ".json", ".csv" }) {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract) return null;
            Object asset;
            string key = type.FullName + ":" + path;
            if (!loaded.TryGetValue(key, out asset)) {
                asset = (Object)Activator.CreateInstance(type);
                asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return asset;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string name) { PlayerLoop.LoadScene(name); }
        public static void LoadScene(int index) {
            if (index >= 0 && index < PlayerLoop.SceneNames.Count) PlayerLoop.LoadScene(PlayerLoop.SceneNames[index]);
            else Debug.LogError("Scene with build index " + index + " couldn't be loaded");
        }
        /// <summary>
        /// The mode is ignored, so Additive replaces the scene as Single does.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) { LoadScene(name); }
        public static Scene GetActiveScene() {
            return new Scene { name = PlayerLoop.ActiveScene, buildIndex = PlayerLoop.SceneIndex(PlayerLoop.ActiveScene) };
        }
    }
}
