// Stand-in for the game engine's runtime (UnityEngine 4.x): time, input and screen fed by the host,
// levels, resources, saved preferences and the log, and the loop that runs one frame at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1f;
    }

    public enum KeyCode { Return, Escape, Q, E, Z, RightAlt, RightControl }

    /// <summary>Set by the host before each frame: the mouse in pixels with y up, buttons and keys.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld, mouseDown, mouseUp;
        public static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static string inputString = string.Empty;

        /// <summary>
        /// Every button number reads the same single mouse state, unlike Unity, which tracks each
        /// button separately.
        /// </summary>
        public static bool GetMouseButton(int button) { return mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return mouseDown; }
        public static bool GetMouseButtonUp(int button) { return mouseUp; }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, unlike Unity, where these follow the window.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        internal string levelName;
    }

    public static class Application
    {
        /// <summary>What builds each level: the host registers them, as the engine's scene files would be.</summary>
        public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
        public static int targetFrameRate;
        public static string loadedLevelName;
        internal static string pendingLevel;
        internal static AsyncOperation loading;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            pendingLevel = name;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return loading = new AsyncOperation { levelName = name };
        }

        internal static void Load()
        {
            // Progress rises by a quarter each frame whatever the level, so an async load always
            // finishes at the end of its fourth frame.
            if (loading != null && (loading.progress = Mathf.Min(loading.progress + 0.25f, 1f)) >= 1f)
            {
                pendingLevel = loading.levelName;
                loading.isDone = true;
                loading = null;
            }
            if (pendingLevel == null) return;
            foreach (GameObject go in GameObject.all.ToArray())
            {
                // What was made before the first load stays for the whole run.
                if (loadedLevelName == null) go.persistent = true;
                else if (!go.persistent && ReferenceEquals(go.transform.parent, null)) Object.Destroy(go);
            }
            loadedLevelName = pendingLevel;
            pendingLevel = null;
            levels[loadedLevelName]();
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>For the host: a prefab or asset as the engine's resource folders would hold it.</summary>
        public static void Add(string name, Object asset)
        {
            assets[name] = asset;
            GameObject go = asset as GameObject;
            if (!ReferenceEquals(go, null)) foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) GameObject.all.Remove(t.gameObject);
        }

        public static Object Load(string name)
        {
            // A name that was never added throws KeyNotFoundException, unlike Unity, which returns
            // null.
            return assets[name];
        }
    }

    /// <summary>Kept in a small text file: PLAYERPREFS names it, else PlayerPrefs.txt in the working folder.</summary>
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";
        static string loadedPath;
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs()
        {
            if (loadedPath != path)
            {
                loadedPath = path;
                prefs = new Dictionary<string, string>();
                if (File.Exists(path)) foreach (string line in File.ReadAllLines(path)) prefs[line.Split('=')[0]] = line.Split('=')[1];
            }
            return prefs;
        }

        static void Set(string key, string value)
        {
            Prefs()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in prefs) lines.Add(pair.Key + "=" + pair.Value);
            // The whole file is rewritten on every set, unlike Unity, which writes preferences on
            // Save or on quit.
            File.WriteAllLines(path, lines);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            string value;
            return Prefs().TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return (int)GetFloat(key, defaultValue);
        }

        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    /// <summary>For the host: starts the engine afresh and runs one frame at a time.</summary>
    public static class EngineLoop
    {
        internal class Invocation
        {
            public float time;
            public MonoBehaviour target;
            public string methodName;
        }

        internal static List<Invocation> invokes = new List<Invocation>();

        public static void Reset()
        {
            GameObject.all.Clear();
            invokes.Clear();
            Application.levels.Clear();
            Application.loadedLevelName = Application.pendingLevel = null;
            Application.loading = null;
            Time.time = 0;
            Time.timeScale = 1;
            Random.generator = new System.Random(0);
        }

        /// <summary>Awake and OnEnable for the scripts under root that are active and have not had them.</summary>
        internal static void Wake(GameObject root)
        {
            MonoBehaviour[] scripts = root.GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour b in scripts)
            {
                if (!b.awakeSent && b)
                {
                    b.awakeSent = true;
                    b.Send("Awake");
                }
            }
            foreach (MonoBehaviour b in scripts)
            {
                if (b.enabled && !b.onEnableSent && b)
                {
                    b.onEnableSent = true;
                    b.Send("OnEnable");
                }
            }
        }

        static bool Running(MonoBehaviour b)
        {
            return b && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>Pending Starts, Updates, OnGUI, due Invokes, then a pending level load.</summary>
        public static void Frame(float step)
        {
            Time.unscaledDeltaTime = step;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            GUI.textFields.Clear();
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (ReferenceEquals(go.transform.parent, null)) Wake(go);
            }
            foreach (GameObject go in GameObject.all)
            {
                if (go.activeInHierarchy) foreach (Component c in go.components) if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            }
            foreach (MonoBehaviour b in scripts)
            {
                if (!b.startSent && Running(b))
                {
                    b.startSent = true;
                    b.Send("Start");
                }
            }
            foreach (MonoBehaviour b in scripts) if (Running(b) && b.startSent) b.Send("Update");
            // OnGUI is called once per frame, unlike Unity, which calls it for layout, for repaint
            // and for each input event.
            foreach (MonoBehaviour b in scripts) if (Running(b) && b.startSent) b.Send("OnGUI");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.time <= Time.time && invokes.Remove(i) && i.target) i.target.Send(i.methodName);
            }
            Application.Load();
        }
    }
}
