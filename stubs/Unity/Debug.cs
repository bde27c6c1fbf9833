// Stand-in for UnityEngine.Debug and Time. The log goes to the console; errors and exceptions are
// also kept in Host.Errors so that a host can see them.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// The context is dropped, whereas Unity links the message to that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
            Host.Errors.Add(message?.ToString());
        }

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Host.Errors.Add(exception.ToString());
        }

        public static void LogException(Exception exception, Object context) => LogException(exception);

        /// <summary>
        /// Draws nothing, while Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
