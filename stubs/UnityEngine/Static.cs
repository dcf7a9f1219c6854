// Unity engine stand-in: Time, Screen, Application, SystemInfo, Debug, Input and Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_frameTime;
        internal static double s_fixedTime;
        internal static float s_time;
        internal static float s_deltaTime;
        internal static float s_realtimeSinceStartup;
        private static float s_timeScale = 1f;

        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;

        public static float time { get { return s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static float realtimeSinceStartup { get { return s_realtimeSinceStartup; } }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = Math.Max(0f, value); }
        }

        internal static void Reset()
        {
            s_frameTime = 0;
            s_fixedTime = 0;
            s_time = 0f;
            s_deltaTime = 0f;
            s_realtimeSinceStartup = 0f;
            s_timeScale = 1f;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3,
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Headless player"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        /// <summary>
        /// Fixed values, unlike Unity, which reads them from the device.
        /// </summary>
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceUniqueIdentifier { get { return "headless-" + Environment.MachineName; } }
        public static bool supportsImageEffects { get { return false; } }
    }

    public static class Application
    {
        internal static string s_loadedLevelName = string.Empty;
        internal static int s_loadedLevel;

        public static string persistentDataPath { get { return EngineRuntime.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineRuntime.StreamingAssetsPath; } }
        public static string loadedLevelName { get { return s_loadedLevelName; } }

        public static void LoadLevel(string name)
        {
            EngineRuntime.RequestLoadLevel(name);
        }

        /// <summary>
        /// Only logs and sets the runtime's flag; the process is not closed here the way a Unity
        /// player closes.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineRuntime.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Logs the address without opening it.
            Debug.Log("Application.OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineRuntime.WriteLog(message == null ? "Null" : message.ToString());
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            EngineRuntime.WriteLog("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            EngineRuntime.WriteLog("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        /// <summary>
        /// Draws nothing in this stub.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        private static readonly List<KeyCode> s_queuedKeys = new List<KeyCode>();
        internal static Vector2? s_pendingClick;
        private static Vector2? s_queuedClick;
        private static Vector3 s_mousePosition;

        public static Vector3 mousePosition { get { return s_mousePosition; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        /// <summary>Queues a key press for the next frame.</summary>
        public static void QueueKey(KeyCode key)
        {
            s_queuedKeys.Add(key);
        }

        /// <summary>Queues a click at a point of GUI space (origin top left) for the next frame.</summary>
        public static void QueueClick(float x, float y)
        {
            s_queuedClick = new Vector2(x, y);
        }

        internal static void BeginFrame()
        {
            s_keysDown.Clear();
            foreach (KeyCode k in s_queuedKeys)
                s_keysDown.Add(k);
            s_queuedKeys.Clear();
            s_pendingClick = s_queuedClick;
            s_queuedClick = null;
            if (s_pendingClick.HasValue)
                s_mousePosition = new Vector3(s_pendingClick.Value.x, Screen.height - s_pendingClick.Value.y, 0f);
        }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
            s_pendingClick = null;
        }

        internal static void Reset()
        {
            s_keysDown.Clear();
            s_queuedKeys.Clear();
            s_pendingClick = null;
            s_queuedClick = null;
            s_mousePosition = Vector3.zero;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Assets.LoadResource(path);
        }

    }
}
