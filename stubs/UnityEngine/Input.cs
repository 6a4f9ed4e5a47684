// Stand-in for UnityEngine.Input: the pointer state that the player injects (mouse position, buttons and the one
// touch they simulate, for the frames a press lasts); no keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static bool held, wasHeld;
        static int downFrame = -1, upFrame = -1;
        static Vector3 position, lastPosition;

        public static Vector3 mousePosition => position;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool mousePresent => true;
        public static bool anyKey => held;
        public static bool anyKeyDown => GetMouseButtonDown(0);

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && upFrame == Time.frameCount;
        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && held;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && GetMouseButtonDown(0);
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && GetMouseButtonUp(0);
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;
        /// <summary>
        /// Every axis, button or key name reads 0 or false here, even one that is not set up,
        /// unlike Unity, which throws an ArgumentException for an unknown name.
        /// </summary>
        public static float GetAxis(string name) => 0f;
        public static float GetAxisRaw(string name) => 0f;

        public static int touchCount => held || upFrame == Time.frameCount ? 1 : 0;
        public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };

        /// <summary>
        /// The index is ignored and fingerId is always 0 in this stub, unlike Unity, which throws
        /// for an index outside the current touches.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            TouchPhase phase = downFrame == Time.frameCount ? TouchPhase.Began
                : upFrame == Time.frameCount ? TouchPhase.Ended
                : position != lastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = position, deltaPosition = position - lastPosition, phase = phase, tapCount = 1 };
        }

        internal static void Press(Vector2 p)
        {
            position = p;
            held = true;
            downFrame = Time.frameCount + 1;
        }

        internal static void Move(Vector2 p) => position = p;

        internal static void Release(Vector2 p)
        {
            position = p;
            held = false;
            upFrame = Time.frameCount + 1;
        }

        internal static void BeginFrame() => lastPosition = position;

        internal static void Reset()
        {
            held = wasHeld = false;
            downFrame = upFrame = -1;
            position = lastPosition = Vector3.zero;
        }
    }
}
