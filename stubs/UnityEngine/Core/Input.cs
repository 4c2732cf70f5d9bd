// Stand-in for the Unity engine (headless): Input (keys, axes, buttons, mouse) driven by the Headless host, KeyCode, Touch.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static HashSet<string> queued = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly HashSet<string> held = new HashSet<string>(), holding = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> activeButtons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static Vector3 mousePos, queuedMousePos;

        // Unity's key name for a KeyCode, e.g. "return", "up", "1", "joystick button 3".
        internal static string Name(KeyCode k)
        {
            if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ((int)(k - KeyCode.Alpha0)).ToString();
            if (k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton11) return "joystick button " + (int)(k - KeyCode.JoystickButton0);
            if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) return "mouse " + (int)(k - KeyCode.Mouse0);
            switch (k)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
            }
            var s = k.ToString(); var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++) { if (i > 0 && char.IsUpper(s[i])) b.Append(' '); b.Append(char.ToLowerInvariant(s[i])); }
            return b.ToString().Replace("control", "ctrl");
        }
        static string Norm(string name) => (name ?? "").Trim().ToLowerInvariant();

        internal static void Press(string name) { lock (queued) queued.Add(Norm(name)); }
        internal static void Hold(string name, bool on) { lock (queued) { if (on) holding.Add(Norm(name)); else holding.Remove(Norm(name)); } }
        internal static void SetAxis(string name, float v) { lock (queued) axes[name] = v; }
        internal static void Click(Vector3 pos) { lock (queued) { queued.Add("mouse 0"); queuedMousePos = pos; } }
        internal static void Reset()
        {
            lock (queued) { queued.Clear(); down.Clear(); up.Clear(); holding.Clear(); held.Clear(); axes.Clear(); activeButtons.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); }
        }

        // Frame step: queued presses (held for this frame) and the keys the host holds are down this frame, the rest come up.
        internal static void NextFrame()
        {
            lock (queued)
            {
                var pressed = new HashSet<string>(queued); pressed.UnionWith(holding);
                down = new HashSet<string>(pressed); down.ExceptWith(held);
                up = new HashSet<string>(held); up.ExceptWith(pressed);
                held.Clear(); held.UnionWith(pressed);
                queued = new HashSet<string>();
                // The mouse position changes only on a click queued by the host; Unity updates it
                // every frame as the pointer moves.
                if (down.Contains("mouse 0")) mousePos = queuedMousePos;
                var now = new HashSet<string>();
                foreach (var n in new[] { "Horizontal", "Vertical", "Jump" }) if (Axis(n) != 0f) now.Add(n);
                foreach (var kv in axes) if (kv.Value != 0f) now.Add(kv.Key);
                buttonsDown = new HashSet<string>(now); buttonsDown.ExceptWith(activeButtons);
                buttonsUp = new HashSet<string>(activeButtons); buttonsUp.ExceptWith(now);
                activeButtons = now;
            }
        }

        static float Keys(string plus, string minus, string plus2 = null, string minus2 = null) =>
            (held.Contains(plus) || (plus2 != null && held.Contains(plus2)) ? 1f : 0f) - (minus != null && (held.Contains(minus) || (minus2 != null && held.Contains(minus2))) ? 1f : 0f);
        static float Axis(string name)
        {
            if (axes.TryGetValue(name, out var v) && v != 0f) return v;
            switch (name)
            {
                case "Horizontal": return Keys("right", "left", "d", "a");
                case "Vertical": return Keys("up", "down", "w", "s");
                case "Jump": return Keys("space", null);
            }
            return 0f;
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(Name(key));
        public static bool GetKey(KeyCode key) => held.Contains(Name(key));
        public static bool GetKeyUp(KeyCode key) => up.Contains(Name(key));
        /// <summary>
        /// An unknown key name gives false here, where Unity throws an ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) => down.Contains(Norm(name));
        public static bool GetKey(string name) => held.Contains(Norm(name));
        public static bool GetKeyUp(string name) => up.Contains(Norm(name));
        /// <summary>
        /// Key-driven axes jump straight to -1, 0 or 1 with none of the smoothing Unity applies in
        /// GetAxis, and an axis that is not set up gives 0 here where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static float GetAxis(string axisName) => Axis(axisName);
        public static float GetAxisRaw(string axisName) { float v = Axis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
        /// <summary>
        /// A button name that is not set up gives false here, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetButton(string buttonName) => activeButtons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => buttonsUp.Contains(buttonName);
        public static bool GetMouseButtonDown(int button) => down.Contains("mouse " + button);
        public static bool GetMouseButton(int button) => held.Contains("mouse " + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("mouse " + button);
        public static Vector3 mousePosition => mousePos;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;
        public static string[] GetJoystickNames() => (string[])(Headless.JoystickNames ?? new string[0]).Clone();
    }
}
