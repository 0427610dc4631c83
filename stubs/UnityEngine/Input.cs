// A stand-in for Unity's engine, written for this game: keys and the mouse, as the host holds them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        LeftShift = 304,
        LeftControl = 306
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, string> names = new Dictionary<KeyCode, string>
        {
            { KeyCode.Escape, "escape" }, { KeyCode.Return, "return" }, { KeyCode.Backspace, "backspace" },
            { KeyCode.Tab, "tab" }, { KeyCode.LeftShift, "left shift" }, { KeyCode.LeftControl, "left ctrl" }
        };
        private static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        private static Vector3 mouseBefore;

        public static Vector3 mousePosition { get; set; }

        public static void SetKeys(IEnumerable<string> keys)
        {
            held = new HashSet<string>(keys);
        }

        internal static void EndFrame()
        {
            heldBefore = held;
            mouseBefore = mousePosition;
        }

        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKey(KeyCode key) => GetKey(names[key]);
        public static bool GetKeyDown(string name) => held.Contains(name) && !heldBefore.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(names[key]);
        public static bool GetKeyUp(string name) => !held.Contains(name) && heldBefore.Contains(name);
        public static bool GetMouseButton(int button) => GetKey("mouse " + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp("mouse " + button);

        /// <summary>
        /// Any name but "Mouse X" gives the pointer's y movement here, whereas Unity reads keys for
        /// axes such as "Horizontal" and throws for an undefined name.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            Vector3 moved = mousePosition - mouseBefore;
            return (axisName == "Mouse X" ? moved.x : moved.y) * 0.1f;
        }
    }
}
