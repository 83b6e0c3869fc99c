// Stand-in for the Unity engine (Time, Application, Screen, Cursor): written for this project, not
// Unity's code.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here; in Unity this default can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaledStep)
        {
            frameCount++;
            unscaledDeltaTime = unscaledStep;
            // No cap is applied here; Unity limits deltaTime to maximumDeltaTime, a third of a
            // second by default.
            deltaTime = unscaledStep * timeScale;
            unscaledTime += unscaledStep;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;

        public static bool CanStreamedLevelBeLoaded(string levelName) => EngineHost.IsSceneRegistered(levelName);

        public static void Quit() => EngineHost.QuitRequested = true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogError(object message, Object context) => Write(LogType.Error, message);

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception == null ? "null" : $"{exception.GetType().Name}: {exception.Message}",
                exception?.StackTrace);

        private static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine($"[{type}] {text}");
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}
