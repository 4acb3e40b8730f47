/*
 * Forwards plain messages to Unity's console as normal log lines or as errors.
 */
using UnityEngine;

namespace Assets.Scripts.Shared
{
    public static class DebugLogger
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
