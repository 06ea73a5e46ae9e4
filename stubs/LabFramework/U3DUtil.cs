// Stand-in for the lab framework's log helpers (the host program is not available here).
using UnityEngine;

namespace RalvoRo
{
    public static class U3DUtil
    {
        public static void LogEngineError(string message)
        {
            Debug.LogError(message);
        }

        public static void LogAppError(string message)
        {
            Debug.LogError(message);
        }
    }
}
