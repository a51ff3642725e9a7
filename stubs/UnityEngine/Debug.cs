// Stand-in for UnityEngine.Debug (Unity engine): the game's log lines print to the console as they come.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where the log goes (the console; tests may silence it).</summary>
        public static Action<string> Output = Console.WriteLine;

        public static void Log(object message) { Output?.Invoke(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Output?.Invoke("Warning: " + message); }
        public static void LogError(object message) { Output?.Invoke("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Output?.Invoke("Exception: " + exception); }
    }
}
