// Stand-in for UnityEngine.Application, Debug and PlayerPrefs. The data folder is the one that the environment
// variable GAME_DATA_PATH names (default: game-data under the system's temporary folder); PlayerPrefs live in a file there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public const string DataPathVariable = "GAME_DATA_PATH";

        // Stand-in record of the links the game opened, oldest first.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// version, platform and isPlaying are fixed in this stub ("1.0", Android, true); Unity
        /// reads them from the build and the running player.
        /// </summary>
        public static string version => "1.0";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static bool IsQuitRequested { get; private set; }
        // The system's language, as the device reports it: the language of the system culture (LANG on the host).
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                string language = (culture.IsNeutralCulture ? culture : culture.Parent).EnglishName;
                return Enum.TryParse(language, out SystemLanguage value) ? value : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// This property is settable in this stub; in Unity it is read-only and reports the
        /// device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Unity hands the link to the system to open; this stub only records it in OpenedUrls and
        /// logs it.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            IsQuitRequested = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public static class Debug
    {
        private static readonly object s_lock = new object();

        // Stand-in record of the errors and exceptions logged since the last EngineLoop.Reset.
        public static readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Always false in this stub; Unity gives true in development builds and in the Editor.
        /// </summary>
        public static bool isDebugBuild => false;

        internal static void Reset()
        {
            lock (s_lock)
            {
                Errors.Clear();
            }
        }

        private static void Write(LogType type, string message, string stackTrace)
        {
            lock (s_lock)
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                {
                    Errors.Add(message);
                }
                Console.Error.WriteLine("[" + type + "] " + message + (type == LogType.Exception ? "\n" + stackTrace : ""));
            }
            Application.RaiseLog(message, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, Convert.ToString(message, CultureInfo.InvariantCulture), "");
        public static void LogWarning(object message) => Write(LogType.Warning, Convert.ToString(message, CultureInfo.InvariantCulture), "");
        public static void LogError(object message) => Write(LogType.Error, Convert.ToString(message, CultureInfo.InvariantCulture), Environment.StackTrace);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
    }

    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object s_lock = new object();
        private static Dictionary<string, string[]> s_values;
        private static string s_path;

        // Stand-in: forget the values held in memory, so the next read comes from the file as after a new start.
        public static void Reload()
        {
            lock (s_lock)
            {
                s_values = null;
            }
        }

        private static Dictionary<string, string[]> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (s_values == null || s_path != path)
            {
                s_path = path;
                s_values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
                    : new Dictionary<string, string[]>();
            }
            return s_values;
        }

        private static string Get(string key, string type)
        {
            lock (s_lock)
            {
                return Values().TryGetValue(key, out string[] entry) && entry[0] == type ? entry[1] : null;
            }
        }

        private static void Set(string key, string type, string value)
        {
            lock (s_lock)
            {
                // Every Set writes the whole file in this stub, whereas Unity keeps changes in
                // memory until Save or a normal quit.
                Values()[key] = new[] { type, value };
                Save();
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_lock)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void DeleteAll()
        {
            lock (s_lock)
            {
                Values().Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (s_lock)
            {
                File.WriteAllText(s_path ?? Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(Values()));
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => int.TryParse(Get(key, "int"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, "string", value ?? "");
    }
}
