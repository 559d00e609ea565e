// Stand-in for Unity's Debug (UnityEngine): log lines go to standard output; warnings start with
// "Warning: ", errors with "Error: ", exceptions with "Exception: ".
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
            {
                Console.WriteLine(prefix + text);
            }
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        /// <summary>
        /// The context argument is ignored in this stub; Unity uses it to link the log entry to
        /// that object in the Console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write("", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }
    }
}
