// Stand-in for Unity: Debug, LogType, StackTraceUtility, Application and Time.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    /// <summary>Every log goes to Application.logMessageReceived; nothing is printed here.</summary>
    public static class Debug
    {
        public static void Log(object message) => Send(message, LogType.Log);
        public static void LogWarning(object message) => Send(message, LogType.Warning);
        /// <summary>
        /// The context argument is ignored in this stub, in every overload. Unity uses it to select
        /// the object when the message is clicked in the Editor console.
        /// </summary>
        public static void LogWarning(object message, Object context) => Send(message, LogType.Warning);
        public static void LogError(object message) => Send(message, LogType.Error);
        public static void LogError(object message, Object context) => Send(message, LogType.Error);
        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            Application.RaiseLog($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
        }

        static void Send(object message, LogType type)
        {
            Application.RaiseLog(message?.ToString() ?? "Null", StackTraceUtility.ExtractStackTrace(), type);
        }
    }

    public static class StackTraceUtility
    {
        /// <summary>
        /// This text is in the .NET StackTrace format, not in the layout that Unity writes for its
        /// log stack traces.
        /// </summary>
        public static string ExtractStackTrace() => new System.Diagnostics.StackTrace(1, false).ToString();
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always false in this stub. Unity returns true when the game runs inside the Editor.
        /// </summary>
        public static bool isEditor => false;

        /// <summary>Asks the host to end its loop; OnApplicationQuit is sent at the end of the frame.</summary>
        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH when set, else a folder under the user's local data; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                    path = Path.Combine(string.IsNullOrEmpty(localData) ? Path.GetTempPath() : localData, "ColonyGame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    /// <summary>Advanced only by Host.Step; realtimeSinceStartup is the sum of the unscaled steps.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
