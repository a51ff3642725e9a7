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

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
    }

    public static class Input
    {
        static readonly bool[] s_Buttons = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static readonly bool[] s_Up = new bool[3];
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Gyroscope gyro { get; } = new Gyroscope();

        static Input() { EngineLoop.OnReset += Clear; }

        public static bool GetMouseButton(int button) { return s_Buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_Down[0] || s_Down[1]; } }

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
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
                s_Down[i] = s_Up[i] = false;
            s_KeysDown.Clear();
        }

        static void Clear()
        {
            for (int i = 0; i < 3; i++)
                s_Buttons[i] = s_Down[i] = s_Up[i] = false;
            s_KeysDown.Clear();
            mousePosition = Vector3.zero;
            gyro.enabled = false;
            gyro.rotationRateUnbiased = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public static class Handheld
    {
        /// <summary>How many times the game vibrated the device.</summary>
        public static int VibrateCount { get; private set; }

        static Handheld() { EngineLoop.OnReset += () => VibrateCount = 0; }

        public static void Vibrate() { VibrateCount++; }
    }
}
