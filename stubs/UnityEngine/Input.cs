// Part of the stand-in for the game engine: input (mouse, keys, typed text), written from what the
// scripts call; it is not the real engine's code. The shell sets the state before a frame and the
// frame loop clears the one-frame part with Input.EndFrame() at the end of every frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static float guiX, guiY;
        static readonly bool[] down = new bool[3], held = new bool[3];
        static readonly HashSet<string> keysDown = new HashSet<string>(), keysHeld = new HashSet<string>();
        static string typed = "";

        // ---- what the scripts read ----

        /// <summary>Pointer position in screen pixels, y up (0 at the bottom of the screen).</summary>
        public static Vector3 mousePosition => new Vector3(guiX, Screen.height - guiY, 0);

        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && held[button];
        public static bool GetKey(string name) => name != null && keysHeld.Contains(name.ToLowerInvariant());
        public static bool GetKeyDown(string name) => name != null && keysDown.Contains(name.ToLowerInvariant());

        // ---- host side: the shell and the frame loop ----

        /// <summary>Pointer position in GUI coordinates (y down), as the shell and the GUI use them.</summary>
        public static Vector2 guiMousePosition => new Vector2(guiX, guiY);

        /// <summary>Text typed this frame (read by the focused GUI.TextField).</summary>
        public static string typedText => typed;

        /// <summary>Moves the pointer; GUI coordinates, y down (mousePosition.y becomes height - guiY).</summary>
        public static void SetMousePosition(float guiX, float guiY) { Input.guiX = guiX; Input.guiY = guiY; }

        /// <summary>Mouse button goes down this frame and is held this frame (released at EndFrame).</summary>
        public static void PressMouse(int button) { if (button >= 0 && button < 3) down[button] = held[button] = true; }

        /// <summary>Key (a name like "q" or "escape") goes down this frame and is held this frame.</summary>
        public static void PressKey(string name) { keysDown.Add(name.ToLowerInvariant()); keysHeld.Add(name.ToLowerInvariant()); }

        /// <summary>Text typed this frame; '\b' in it erases one character in the focused text field.</summary>
        public static void Type(string text) { typed += text ?? ""; }

        /// <summary>End of a frame: clears what lasts one frame.</summary>
        public static void EndFrame()
        {
            for (int i = 0; i < 3; i++) down[i] = held[i] = false;
            keysDown.Clear(); keysHeld.Clear(); typed = "";
        }

        /// <summary>Back to the start state (pointer at 0,0, nothing pressed), e.g. between tests.</summary>
        public static void Reset()
        {
            EndFrame();
            guiX = guiY = 0;
        }
    }
}
