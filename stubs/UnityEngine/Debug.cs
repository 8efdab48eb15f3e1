// Stand-in for Unity's Debug (UnityEngine), written for this game's build; not Unity's code.
// Lines go to the player loop's log and the console; drawing calls draw nothing.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message)
        {
            PlayerLoop.WriteLog(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            PlayerLoop.WriteLog("Warning: " + message);
        }

        public static void LogError(object message)
        {
            PlayerLoop.WriteLog("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            PlayerLoop.WriteLog("Exception: " + exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }
}
