// Stand-in for UnityEngine's Input and KeyCode: values set by the host (no devices here).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        // Stand-in only: the host moves the mouse.
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        // Stand-in only: the host presses or releases a key; a press reads as "down" for one frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed)
            {
                s_Held.Remove(key);
            }
            else if (s_Held.Add(key))
            {
                s_Down.Add(key);
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
        }
    }

    public enum KeyCode
    {
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        P = 112
    }
}
