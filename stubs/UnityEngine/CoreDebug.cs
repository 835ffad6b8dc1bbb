// Stand-in for Unity's Debug: everything logged goes into the host's log (StandIn.TakeLog).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>Log lines; drawing calls do nothing.</summary>
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message)
        {
            StandIn.Log(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            StandIn.Log("Error: " + message);
        }

        /// <summary>Type, message and the method that threw.</summary>
        public static void LogException(Exception exception)
        {
            var frame = new StackTrace(exception).GetFrame(0);
            var at = frame?.GetMethod();
            StandIn.Log("Exception: " + exception.GetType().Name + ": " + exception.Message
                + (at == null ? "" : " (at " + at.DeclaringType?.FullName + "." + at.Name + ")"));
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }
}

namespace UnityEngine
{
    /// <summary>Unity's own exception type.</summary>
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message)
            : base(message)
        {
        }
    }
}
