// Stand-in for UnityEngine's Input: the host sets the keys and clicks that the next frame sees (there are no touches); Engine.Step clears the one-frame states at its end (Input.EndFrame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        static readonly List<Touch> touches = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>The key goes down in the next frame (GetKeyDown for that frame) and stays held until ReleaseKey.</summary>
        public static void PressKey(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
        }

        /// <summary>A held key comes up in the next frame (GetKeyUp for that frame).</summary>
        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        /// <summary>The mouse button is pressed in the next frame (0 left, 1 right, 2 middle).</summary>
        public static void PressMouseButton(int button) => buttonsDown.Add(button);

        /// <summary>Ends the frame's one-frame states (key and button downs and ups, touches); Engine.Step calls it last.</summary>
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            buttonsDown.Clear();
            touches.Clear();
        }
    }
}
