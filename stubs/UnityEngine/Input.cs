// Stand-in for UnityEngine.Input, Screen, Gyroscope and Handheld (Unity engine): the mouse (one finger), keys
// and the gyro are set by the start's typed lines (or a test); "down" and "up" last for the frame after they
// were set, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0, -1, 0);
        public Vector3 userAcceleration { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public float updateInterval { get; set; } = 0.02f;
    }

    public static class Input
    {
        static readonly bool[] s_Buttons = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static readonly bool[] s_Up = new bool[3];
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        static Vector3 s_LastMouse;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Vector3 acceleration { get; set; } = new Vector3(0, -1, 0);
        public static bool touchSupported { get { return true; } }

        static Input() { EngineLoop.OnReset += Clear; }

        public static bool GetMouseButton(int button) { return s_Buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
        public static bool anyKey { get { return s_Keys.Count > 0 || s_Buttons[0] || s_Buttons[1]; } }
        public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_Down[0] || s_Down[1]; } }
        public static float GetAxis(string axisName) { return 0f; }

        public static int touchCount { get { return s_Buttons[0] || s_Up[0] ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            var phase = s_Down[0] ? TouchPhase.Began : s_Up[0] ? TouchPhase.Ended : mousePosition != s_LastMouse ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = mousePosition, deltaPosition = mousePosition - s_LastMouse, phase = phase, tapCount = 1 };
        }

        /// <summary>Moves the finger (or mouse) to a screen point, pressing or releasing it.</summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            if (pressed && !s_Buttons[0])
                s_Down[0] = true;
            if (!pressed && s_Buttons[0])
                s_Up[0] = true;
            s_Buttons[0] = pressed;
        }

        /// <summary>Presses a key for one frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_KeysDown.Add(key);
            s_KeysUp.Add(key);
        }

        internal static void EndFrame()
        {
            s_LastMouse = mousePosition;
            for (int i = 0; i < 3; i++)
                s_Down[i] = s_Up[i] = false;
            s_KeysDown.Clear();
            s_KeysUp.Clear();
        }

        static void Clear()
        {
            for (int i = 0; i < 3; i++)
                s_Buttons[i] = s_Down[i] = s_Up[i] = false;
            s_Keys.Clear();
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            mousePosition = s_LastMouse = Vector3.zero;
            gyro.enabled = false;
            gyro.rotationRateUnbiased = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get { return 320f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Handheld
    {
        /// <summary>How many times the game vibrated the device.</summary>
        public static int VibrateCount { get; private set; }

        static Handheld() { EngineLoop.OnReset += () => VibrateCount = 0; }

        public static void Vibrate() { VibrateCount++; }
    }
}
