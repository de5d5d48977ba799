// Part of the engine stand-in (stubs/UnityEngine): Application, PlayerPrefs, SystemInfo, Screen, Input, Debug and Random.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, Unknown = 42 }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineLoop.PersistentDataPath); return EngineLoop.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineLoop.StreamingAssetsPath; } }
        public static string dataPath { get { return EngineLoop.DataPath; } }
        public static string version { get { return EngineLoop.Version; } }
        public static bool isPlaying { get { return true; } }
        // The stand-in cannot check that the build is unaltered.
        public static bool genuineCheckAvailable { get { return false; } }
        public static bool genuine { get { return true; } }
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only these eight cultures map to a language. Every other culture, even one that
                // Unity's enum names, such as Japanese or Chinese, gives Unknown here.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    case "tr": return SystemLanguage.Turkish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
        /// <summary>
        /// The URL is only written to the console here, while Unity opens it in the system's
        /// browser or the app that handles it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { EngineLoop.quit(); }
    }

    /// Preferences are kept in a file under persistentDataPath.
    public static class PlayerPrefs
    {
        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        public static void DeleteAll() { if (File.Exists(file)) File.Delete(file); }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        // Nothing is drawn: no graphics device.
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
        /// <summary>
        /// This gives the OS architecture and the machine name, not a hardware model as Unity
        /// reports.
        /// </summary>
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
        public static string deviceUniqueIdentifier
        {
            get
            {
                var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Screen
    {
        public static int width { get { return EngineLoop.ScreenWidth; } }
        public static int height { get { return EngineLoop.ScreenHeight; } }
    }

    public enum KeyCode { None = 0, Return = 13, KeypadEnter = 271 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        /// Stand-in only: the object that the host's touch is on.
        internal GameObject _on;
    }

    /// Input as the host feeds it (EngineLoop.SetMouse, PressMouse, ReleaseMouse, PressKey, ReleaseKey, SetTouches);
    /// a press or release counts as "this frame" in the next frame run.
    public static class Input
    {
        internal static readonly HashSet<int> _held = new HashSet<int>(), _downQueued = new HashSet<int>(), _upQueued = new HashSet<int>();
        internal static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>(), _keysQueued = new HashSet<KeyCode>();
        static HashSet<int> _down = new HashSet<int>(), _up = new HashSet<int>();
        static HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        internal static Touch[] _touches = new Touch[0];

        internal static void reset()
        {
            _held.Clear(); _downQueued.Clear(); _upQueued.Clear(); _keysHeld.Clear(); _keysQueued.Clear();
            _down.Clear(); _up.Clear(); _keysDown.Clear(); _touches = new Touch[0]; mousePosition = default(Vector3);
        }

        internal static void beginFrame()
        {
            _down = new HashSet<int>(_downQueued); _downQueued.Clear();
            _up = new HashSet<int>(_upQueued); _upQueued.Clear();
            _keysDown = new HashSet<KeyCode>(_keysQueued); _keysQueued.Clear();
        }

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) { return _held.Contains(button) || _down.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return _up.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        public static bool anyKeyDown { get { return _keysDown.Count > 0 || _down.Count > 0; } }
        public static Touch[] touches { get { return _touches.ToArray(); } }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly Logger _logger = new Logger();
        [Obsolete("Debug.logger is obsolete. Please use Debug.unityLogger instead")]
        public static ILogger logger { get { return _logger; } }

        static void write(string kind, object message)
        {
            if (!_logger.logEnabled) return;
            Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { write("", message); }
        public static void Log(object message, Object context) { write("", message); }
        public static void LogWarning(object message) { write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { write("Warning: ", message); }
        public static void LogError(object message) { write("Error: ", message); }
        public static void LogError(object message, Object context) { write("Error: ", message); }
        public static void LogFormat(string format, params object[] args) { write("", string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { write("Warning: ", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { write("Exception: ", exception); }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        /// <summary>
        /// NextDouble never reaches 1, so this value lies in [0, 1) here, while Unity's
        /// Random.value can be 1.
        /// </summary>
        public static float value { get { return (float)_random.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
        /// <summary>
        /// Likewise, max itself is never drawn here, barring float rounding, while Unity's float
        /// Range includes it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
        [Obsolete("Use Random.Range instead")]
        public static int RandomRange(int min, int max) { return Range(min, max); }
        [Obsolete("Use Random.Range instead")]
        public static float RandomRange(float min, float max) { return Range(min, max); }
    }
}
