// Stand-in for the Unity engine, made for this project: time, screen, application, settings, input, log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, whereas Unity reports the current window or display size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static bool fullScreen { get; set; } = true;
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static string persistentDataPath { get; internal set; }
        /// <summary>
        /// Always true in this stub, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        // Как Unity, при выходе настройки пишутся на диск
        public static void Quit() { PlayerPrefs.Save(); Engine.quit = true; }
        // Браузера здесь нет: адрес печатается
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
    }

    // Настройки в памяти; Save() пишет их в файл в persistentDataPath
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        private static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> p in prefs)
            {
                string kind = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                string value = p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : p.Value.ToString();
                lines.Add(kind + "\t" + p.Key + "\t" + value.Replace("\\", "\\\\").Replace("\n", "\\n"));
            }
            System.IO.File.WriteAllLines(File, lines);
        }

        internal static void Load()
        {
            prefs.Clear();
            if (!System.IO.File.Exists(File)) return;
            foreach (string line in System.IO.File.ReadAllLines(File))
            {
                string[] p = line.Split('\t');
                string value = p[2].Replace("\\n", "\n").Replace("\\\\", "\\");
                if (p[0] == "int") prefs[p[1]] = int.Parse(value);
                else if (p[0] == "float") prefs[p[1]] = float.Parse(value, CultureInfo.InvariantCulture);
                else prefs[p[1]] = value;
            }
        }
    }

    /// <summary>
    /// Only six keys, numbered 0 to 5 in declaration order, unlike Unity's KeyCode, where Return is
    /// 13 and Space is 32.
    /// </summary>
    public enum KeyCode { None, Return, KeypadEnter, Space, Tab, LeftControl }

    // Ввод кадра задаёт хост
    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        private static readonly HashSet<int> mouseDown = new HashSet<int>();
        private static float scroll;

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
        /// <summary>
        /// Only the scroll axis gives a value and any other name gives 0, while Unity reads axes
        /// set in the Input Manager and throws for an undefined name.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }

        public static void PressKey(KeyCode key) { down.Add(key); held.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static bool ReleaseAll()
        {
            bool any = held.Count > 0;
            foreach (KeyCode key in new List<KeyCode>(held)) ReleaseKey(key);
            return any;
        }
        public static void ClickMouse(int button) { mouseDown.Add(button); }
        public static void Scroll(float value) { scroll = value; }

        internal static void EndFrame() { down.Clear(); up.Clear(); mouseDown.Clear(); scroll = 0f; }
        internal static void Clear() { EndFrame(); held.Clear(); }
    }

    // Ошибки хранятся, чтобы тест мог проверить, что их не было
    public static class Debug
    {
        public static readonly List<string> errors = new List<string>();
        /// <summary>
        /// Empty here, unlike Unity, which writes the message to the console and log.
        /// </summary>
        public static void Log(object message) { }
        public static void LogWarning(object message) { }
        public static void LogError(object message)
        {
            errors.Add(message.ToString());
            Console.Error.WriteLine("error: " + message);
        }
    }
}
