/*
 * Captures Unity error and exception log messages in memory and appends them to a per-version text
 * file under the persistent data folder. It can also hand device details to an Android email
 * activity. One instance lives on a persistent GameObject, created on first access to Instance.
 * Initialize must run before GetSystemInfo or any logged error, because it creates the buffers and
 * subscribes HandleLog. GetSystemInfo writes a one-time header when no log file exists, later
 * errors build up in _fullLog and are flushed on pause, and the email methods disarm the next
 * flush.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;
using System.Text.RegularExpressions;


namespace Assets.Scripts
{
    class ExceptionHandler : MonoBehaviour
    {
        /// <summary>
        /// Pending text for the log file: the system-info header from GetSystemInfo and every error
        /// or exception buffered by HandleLog; emptied after each write.
        /// </summary>
        private StringBuilder _fullLog;
        /// <summary>
        /// Save-folder listing built by GetSystemInfo; it is never written to the log file and only
        /// goes into the body built by SendLogToEmail.
        /// </summary>
        private StringBuilder _headerLog;
        /// <summary>
        /// Set when HandleLog buffers an error and cleared after OnApplicationPause writes it, so
        /// pauses with nothing new leave the file untouched.
        /// </summary>
        private bool _writeLog;

        /// <summary>
        /// Stops a second Initialize call from replacing the buffers or subscribing HandleLog
        /// again, which would record every error twice.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// When false, the next pause skips writing and sets this back to true; both email methods
        /// clear it before opening the external activity.
        /// </summary>
        private bool _isNeedSave = true;

        /// <summary>
        /// Static, so every access to Instance shares the same lock.
        /// </summary>
        private static readonly object _lockObject = new object();
        
        /// <summary>
        /// Digits of Application.version used as the log file name suffix; it is null until
        /// Initialize runs, and the name is then just log.txt.
        /// </summary>
        private string _versionDigits;

        private string LogFilePath
        {
            get
            {
                string path;
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                    path = Application.persistentDataPath;
                else
                {
                    path = Application.persistentDataPath;
                }
                // Example: version "1.4.2" gives digits "142" and the file
                // <persistentDataPath>/log142.txt.
                return path + "/log" + _versionDigits + ".txt";
            }
        }

        private static ExceptionHandler _instance;
        public static ExceptionHandler Instance
        {
            get
            {
                // Double-checked: the unlocked test keeps the usual case cheap, and the locked
                // retest stops two threads from each creating an object.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            GameObject singletonObject = new GameObject("Singleton: " + typeof(ExceptionHandler));
                            // AddComponent runs Awake at once, which already stores this component
                            // in _instance and marks the object to survive scene loads; this
                            // assignment stores the same reference again.
                            _instance = singletonObject.AddComponent<ExceptionHandler>();
                        }
                    }
                }
                return _instance;
            }
        }

        private void Awake()
        {
            // Any later handler, such as one placed in a scene after Instance created the first,
            // is destroyed with its whole GameObject, so only one instance receives pause events.
            if (_instance)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                _instance = GetComponent<ExceptionHandler>();
                DontDestroyOnLoad(gameObject);
                LateAwake();
            }
        }

        private void LateAwake()
        {
        }

        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            try {
                // Strips every non-digit character; if this throws, the catch leaves an empty
                // suffix so a file name can still be formed.
                _versionDigits = Regex.Replace (Application.version, "[^0-9]", string.Empty);

            } catch (System.Exception) {
                _versionDigits = string.Empty;
            }

            _isNeedSave = true;
            _initialized = true;
            _fullLog = new StringBuilder();
            _headerLog = new StringBuilder();
            // From here on every Unity log message reaches HandleLog; this class never removes the
            // subscription.
            Application.logMessageReceived += HandleLog;
        }

        public void GetSystemInfo()
        {
            // The header is written only when this version's log file is missing, meaning on first
            // run or after SaveLogToFile deleted it; otherwise the method does nothing.
            if (!File.Exists(LogFilePath))
            {
                // An empty stored path is set to the current saves path, and a stored path that
                // differs from it is flagged as changed for the report below.
                if (AppData.PersistentDataPath == string.Empty)
                {
                    AppData.PersistentDataPath = AppPathsConfig.SavesPath;
                }

                if (AppData.PersistentDataPath != AppPathsConfig.SavesPath)
                {
                    AppData.ChangePersistentDataPath = true;
                }

                try
                {
                    _fullLog.Append("======" + DateTime.Now + "======");
                    _fullLog.Append('\n');
                    _fullLog.Append("====== SessionId = " + AppData.SessionId + "======");
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.batteryLevel = " + SystemInfo.batteryLevel);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.graphicsDeviceName = " + SystemInfo.graphicsDeviceName);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.graphicsDeviceVersion = " + SystemInfo.graphicsDeviceVersion);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.operatingSystem = " + SystemInfo.operatingSystem);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.processorType = " + SystemInfo.processorType);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.batteryStatus = " + SystemInfo.batteryStatus);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.deviceType = " + SystemInfo.deviceType);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.deviceModel = " + SystemInfo.deviceModel);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.graphicsMemorySize = " + SystemInfo.graphicsMemorySize);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.graphicsMultiThreaded = " + SystemInfo.graphicsMultiThreaded);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.graphicsShaderLevel = " + SystemInfo.graphicsShaderLevel);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.maxTextureSize = " + SystemInfo.maxTextureSize);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.operatingSystemFamily = " + SystemInfo.operatingSystemFamily);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.processorCount = " + SystemInfo.processorCount);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.processorFrequency = " + SystemInfo.processorFrequency);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.supportedRenderTargetCount = " + SystemInfo.supportedRenderTargetCount);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.supports2DArrayTextures = " + SystemInfo.supports2DArrayTextures);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.supports3DRenderTextures = " + SystemInfo.supports3DRenderTextures);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.supports3DTextures = " + SystemInfo.supports3DTextures);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.systemMemorySize = " + SystemInfo.systemMemorySize);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.PersistentDataPath = " + AppPathsConfig.SavesPath);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.ChangePersistentDataPath = " + AppData.ChangePersistentDataPath);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.CheckModificationPlayerPrefs = " + SystemToolsWrapper.CheckModificationPlayerPrefs());
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.CheckModificationManifest = " + SystemToolsWrapper.CheckModificationManifest());
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.ch.player.info = " + AppData.GPCheater);
                    _fullLog.Append('\n');
                    _fullLog.Append("SystemInfo.server.player.info = " + AppData.GPCheaterServer);
                    _fullLog.Append("===========================================");
                    _fullLog.Append('\n');
                    _fullLog.Append('\n');
                    _fullLog.Append('\n');

                    // The header gives the total file count but lists only the first five entries
                    // in GetFiles order; with 8 files it reads 8 and five lines follow.
                    DirectoryInfo dir = new DirectoryInfo (AppPathsConfig.SavesPath);
                    FileInfo[] files = dir.GetFiles("*.*");
                    string line = ".......... Save Files Count = " + files.Length + " ............";
                    _headerLog.Append(line);
                    _headerLog.Append('\n');
                    line = string.Empty;
                    int count = 0;
                    foreach (FileInfo file in files)
                    {
                        if (count < 5)
                        {
                            line = " File Name = " + file.Name + " File Size = " + file.Length + " File LastAccessTime = " + file.LastAccessTime + " File LastWriteTime = " + file.LastWriteTime;
                            _headerLog.Append(line);
                            _headerLog.Append('\n');
                            count++;
                        }
                        else break;
                    }
                    _headerLog.Append("..........");
                    _headerLog.Append('\n');

                    // The system-info part goes straight to the file and the buffer is emptied, so
                    // the next pause does not write it again; _headerLog stays in memory for the
                    // email body.
                    SaveLogToFile(_fullLog.ToString());
                    _fullLog.Length = 0;
                }
                catch (System.Exception error)
                {
                    // On failure the error text stays unsaved in _fullLog, together with anything
                    // appended before the failure, and is written by the next flush that follows a
                    // buffered error.
                    _fullLog.Append("SystemInfo.Error = " + error.Message);
                }
            }
        }

        private void HandleLog(string condition, string stacktrace, LogType type)
        {
            // Example: an exception yields "<Exception> " plus the message, a space, a newline and
            // the stack trace; the text is built for every type but kept only for the two below.
            string log = string.Format("<{0}> {1} {2}", type, condition, '\n' + stacktrace);
            if (type == LogType.Exception || type == LogType.Error)
            {
                // Only errors and exceptions are buffered; plain logs, warnings and asserts never
                // reach the file.
                _fullLog.Append(log);
                _fullLog.Append('\n');
                _writeLog = true;
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Writes only when the app goes to the background, saving is armed and an error
            // arrived since the last write. A resume, or a pause while disarmed, sets _isNeedSave
            // to true.
            if (pauseStatus && _isNeedSave)
            {
                if (_writeLog)
                {
                    SaveLogToFile(_fullLog.ToString());
                    _fullLog.Length = 0;
                    _writeLog = false;
                }
            }
            else
            {
                _isNeedSave = true;
            }
        }

        private void DeleteLogFile()
        {
            if (File.Exists(LogFilePath))
            {
                File.Delete(LogFilePath);
            }
        }

        private void SaveLogToFile(string log)
        {
            // When AppData.SessionIdException has reached 20 and a file exists, the counter is
            // zeroed and the file removed, so the text below starts a new file.
            if (File.Exists(LogFilePath) && AppData.SessionIdException >= 20)
            {
                AppData.SessionIdException = 0;
                DeleteLogFile();
            }

            UTF8Encoding encoding = new UTF8Encoding(true);
            byte[] bytes = encoding.GetBytes(log);
            AppendAllBytes(LogFilePath, bytes);
        }

        public void AppendAllBytes(string path, byte[] bytes)
        {
            // Append mode creates the file when it is missing and writes at its end; the using
            // block closes the stream after every call.
            using (FileStream stream = new FileStream(path, FileMode.Append))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// The body holds device details, the save-folder listing from GetSystemInfo and Unity's
        /// last crash report if there is one. The Java call also receives the log file path and the
        /// saves path.
        /// </summary>
        public void SendLogToEmail()
        {
            StringBuilder infoMessage = new StringBuilder();
            infoMessage.Append("User ID = " + SystemToolsWrapper.GetInstanceId());
            infoMessage.Append('\n');
            infoMessage.Append("App version = " + Application.version + " OS version : " + SystemInfo.operatingSystem);
            infoMessage.Append('\n');
            infoMessage.Append("Device Model = " + SystemInfo.deviceModel);
            infoMessage.Append('\n');
            infoMessage.Append("Current Language = " + LocalizationManager.Instance.CurrentLanguage);
            infoMessage.Append('\n');
            infoMessage.Append("Type Connection = " + ZenDeskWrapper.HelperConnection());
            infoMessage.Append('\n');
            infoMessage.Append("GPServiceEnable = " + AppData.GPServiceEnable);
            infoMessage.Append('\n');
            infoMessage.Append(_headerLog);
            if (CrashReport.lastReport != null)
            {
                infoMessage.Append("-=== CrashReport===-");
                infoMessage.Append(CrashReport.lastReport.time);
                infoMessage.Append(CrashReport.lastReport.text);
            }

            // The pause caused by opening the email activity will then skip writing to the log and
            // set _isNeedSave to true.
            _isNeedSave = false;
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject sender = new AndroidJavaObject("com.briralix.androidemail.sendemail.SendEmail");
            sender.CallStatic("Send", currentActivity, "Gallery Bug", "support@mail.example", infoMessage.ToString(), LogFilePath, AppPathsConfig.SavesPath);
        }

        /// <summary>
        /// Builds the same body as SendLogToEmail but without the save-folder listing, and the Java
        /// call gets no file paths.
        /// </summary>
        public void SendToEmail()
        {

            StringBuilder infoMessage = new StringBuilder();
            infoMessage.Append("User ID = " + SystemToolsWrapper.GetInstanceId());
            infoMessage.Append('\n');
            infoMessage.Append("Android version = " + Application.version + " Android : " + SystemInfo.operatingSystem);
            infoMessage.Append('\n');
            infoMessage.Append("Device Model = " + SystemInfo.deviceModel);
            infoMessage.Append('\n');
            infoMessage.Append("Current Language = " + LocalizationManager.Instance.CurrentLanguage);
            infoMessage.Append('\n');
            infoMessage.Append("Type Connection = " + ZenDeskWrapper.HelperConnection());
            infoMessage.Append('\n');
            infoMessage.Append("GPServiceEnable = " + AppData.GPServiceEnable);
            infoMessage.Append('\n');
            if (CrashReport.lastReport != null)
            {
                infoMessage.Append("-=== CrashReport===-");
                infoMessage.Append(CrashReport.lastReport.time);
                infoMessage.Append(CrashReport.lastReport.text);
            }

            // As in SendLogToEmail, the next pause skips the file write.
            _isNeedSave = false;
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject sender = new AndroidJavaObject("com.briralix.androidemail.sendemail.SendEmail");
            sender.CallStatic("Send", currentActivity, "Pixel Art: Color by number", "support@mail.example", infoMessage.ToString());
        }

    }
}
