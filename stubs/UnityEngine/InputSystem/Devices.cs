// Stand-in for the Input System's devices (InputDevice, Keyboard, Pointer, Mouse). Their state is
// driven by the console player through the stand-in-only Press/Release/SetPosition/Scroll methods;
// a change is taken in at the start of the next frame, when bound InputActions react to it.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Only a few keys exist here, and their numeric values mostly differ from the Input System's
    /// Key enum, so a key kept as a number does not match between the two.
    /// </summary>
    public enum Key
    {
        None, Space, A, D, E, F, Q, S, W, Z,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        F1, F2, F3, F4, F5, F6, F11,
    }

    public enum MouseButton { Left, Right, Middle }

    public abstract class InputDevice : InputControl
    {
        readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        internal override float Magnitude => 0f;

        protected T Add<T>(string controlName, T control) where T : InputControl
        {
            controls[controlName] = control;
            return control;
        }

        // A control by its path below the device, e.g. "f11" or "scroll/y".
        internal InputControl FindControl(string path)
        {
            string[] parts = path.Split('/');
            controls.TryGetValue(parts[0], out InputControl c);
            for (int i = 1; c != null && i < parts.Length; i++) c = c.Child(parts[i]);
            return c;
        }

        internal override void BeginFrame()
        {
            foreach (InputControl c in controls.Values) c.BeginFrame();
        }
    }

    public class Keyboard : InputDevice
    {
        static Keyboard instance;
        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        /// <summary>
        /// Here a keyboard is made on first use, so this is never null; the Input System gives null
        /// when no keyboard is connected.
        /// </summary>
        public static Keyboard current => instance ??= new Keyboard();

        Keyboard()
        {
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                if (k != Key.None) keys[k] = Add(ControlName(k), new KeyControl());
            }
            shiftKey = Add("shift", new ButtonControl());
            ctrlKey = Add("ctrl", new ButtonControl());
            altKey = Add("alt", new ButtonControl());
            InputUpdate.Add(this);
        }

        // The control's name in binding paths: "space", "leftShift", "f11".
        static string ControlName(Key k)
        {
            string s = k.ToString();
            return char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        public ButtonControl shiftKey { get; }
        public ButtonControl ctrlKey { get; }
        public ButtonControl altKey { get; }

        /// <summary>
        /// Only these key properties exist here; the Input System's Keyboard has one for each key,
        /// plus an indexer by Key.
        /// </summary>
        public KeyControl spaceKey => keys[Key.Space];
        public KeyControl f1Key => keys[Key.F1];
        public KeyControl f2Key => keys[Key.F2];
        public KeyControl f3Key => keys[Key.F3];
        public KeyControl f4Key => keys[Key.F4];
        public KeyControl f5Key => keys[Key.F5];
        public KeyControl f6Key => keys[Key.F6];

        // Stand-in only: a key name as typed ("space", "escape", "f11", "z", "leftShift", "shift").
        public static bool TryParseKey(string keyName, out Key key)
        {
            switch (keyName.ToLowerInvariant())
            {
                case "shift": keyName = "LeftShift"; break;
                case "ctrl": keyName = "LeftCtrl"; break;
                case "alt": keyName = "LeftAlt"; break;
                case "esc": keyName = "Escape"; break;
            }
            return Enum.TryParse(keyName, true, out key) && char.IsLetter(keyName[0]) && Enum.IsDefined(key) && key != Key.None;
        }

        // Stand-in only: the player presses or releases a key; taken in at the next frame.
        public void Press(Key key) => InputUpdate.Queue(() => Set(key, true));
        public void Release(Key key) => InputUpdate.Queue(() => Set(key, false));

        void Set(Key key, bool down)
        {
            keys[key].SetPressed(down);
            shiftKey.SetPressed(keys[Key.LeftShift].isPressed || keys[Key.RightShift].isPressed);
            ctrlKey.SetPressed(keys[Key.LeftCtrl].isPressed || keys[Key.RightCtrl].isPressed);
            altKey.SetPressed(keys[Key.LeftAlt].isPressed || keys[Key.RightAlt].isPressed);
        }
    }

    public class Pointer : InputDevice
    {
        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public ButtonControl press { get; }

        protected Pointer()
        {
            position = Add("position", new Vector2Control());
            delta = Add("delta", new Vector2Control());
            press = Add("press", new ButtonControl());
        }
    }

    public class Mouse : Pointer
    {
        static Mouse instance;

        /// <summary>
        /// As with Keyboard.current, a mouse is always made here, while the Input System gives null
        /// when no mouse is connected.
        /// </summary>
        public static Mouse current => instance ??= new Mouse();

        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }

        Mouse()
        {
            scroll = Add("scroll", new Vector2Control());
            leftButton = Add("leftButton", new ButtonControl());
            rightButton = Add("rightButton", new ButtonControl());
            middleButton = Add("middleButton", new ButtonControl());
            InputUpdate.Add(this);
        }

        ButtonControl Button(MouseButton b) => b == MouseButton.Left ? leftButton : b == MouseButton.Right ? rightButton : middleButton;

        // Stand-in only: the player moves the pointer (screen pixels), presses, releases or turns
        // the wheel; taken in at the next frame. Delta and scroll last one frame.
        public void SetPosition(Vector2 screenPosition) => InputUpdate.Queue(() =>
        {
            Vector2 old = position.ReadValue();
            Vector2 d = delta.ReadValue();
            delta.Set(new Vector2(d.x + screenPosition.x - old.x, d.y + screenPosition.y - old.y));
            position.Set(screenPosition);
        });

        public void Press(MouseButton button) => InputUpdate.Queue(() =>
        {
            Button(button).SetPressed(true);
            press.SetPressed(leftButton.isPressed);
        });

        public void Release(MouseButton button) => InputUpdate.Queue(() =>
        {
            Button(button).SetPressed(false);
            press.SetPressed(leftButton.isPressed);
        });

        public void Scroll(float y) => InputUpdate.Queue(() => scroll.Set(new Vector2(scroll.x.value, scroll.y.value + y)));

        internal override void BeginFrame()
        {
            base.BeginFrame();
            delta.Set(Vector2.zero);
            scroll.Set(Vector2.zero);
        }
    }
}
