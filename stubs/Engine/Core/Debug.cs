// Stand-in for Unity's Debug and its logger: messages go to stderr.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        void Log(object message);
    }

    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public void Log(object message) { Debug.Log(message); }
        }

        static readonly ILogger s_Logger = new Logger();

        public static ILogger logger { get { return s_Logger; } }

        internal static void Write(string level, object message)
        {
            lock (s_Logger) Console.Error.WriteLine("[" + level + "] " + message);
        }

        public static void Log(object message) { Write("Log", message); }

        public static void LogError(object message) { Write("Error", message); }

        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args)); }

        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }

        /// <summary>
        /// DrawRay draws nothing in this stub; Unity draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
