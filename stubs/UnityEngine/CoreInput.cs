// Stand-in for Unity's Input: the mouse and keys as the host presses them (StandIn.Pointer*/Key*).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Down and up flags last one frame; held state lasts until released.</summary>
    public static class Input
    {
        internal static bool mouseHeld;
        internal static bool mouseDown;
        internal static bool mouseUp;
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal static readonly HashSet<string> down = new HashSet<string>();
        internal static readonly HashSet<string> up = new HashSet<string>();

        /// <summary>Screen pixels, y up.</summary>
        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button)
        {
            // Only the left button (0) is tracked here, so buttons 1 and 2 always give false,
            // unlike Unity, which reports them.
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(Name(key));
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(Name(key));
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(Name(key));
        }

        /// <summary>Unity's key names: "f", "escape", "up", "space", "1", ...</summary>
        public static bool GetKeyDown(string name)
        {
            return down.Contains(Name(name));
        }

        private static string Name(KeyCode key)
        {
            return key.ToString().ToLowerInvariant();
        }

        private static string Name(string name)
        {
            name = name.ToLowerInvariant();
            switch (name)
            {
                case "up":
                case "down":
                case "left":
                case "right":
                    return name + "arrow";
                case "enter":
                    return "keypadenter";
                default:
                    return name.Length == 1 && char.IsDigit(name[0]) ? "alpha" + name : name;
            }
        }

        internal static void Pointer(Vector2 guiPos)
        {
            mousePosition = new Vector3(guiPos.x, Screen.height - guiPos.y, 0f);
        }

        internal static void EndFrame()
        {
            mouseDown = mouseUp = false;
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mouseHeld = false;
            held.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
