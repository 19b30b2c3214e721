// Stand-in for the Input System's InputAction: bindings to device controls by path
// ("<Keyboard>/f11", "<Mouse>/scroll/y", a "2DVector" or "1DAxis" composite), and started/performed/canceled
// as the engine raises them: a Button action on press and release, a Value action when its value
// changes. Only enabled actions react.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction : IDisposable
    {
        class Binding
        {
            public InputControl control;
            public Dictionary<string, InputControl> parts;
        }

        readonly List<Binding> bindings = new List<Binding>();
        float magnitude, axis;
        Vector2 vector;
        bool actuated;

        /// <summary>
        /// The name argument is dropped here, so the action has no name; an Input System
        /// InputAction keeps it as its name property.
        /// </summary>
        public InputAction(string name = null, InputActionType type = InputActionType.Button, string binding = null)
        {
            this.type = type;
            if (binding != null) AddBinding(binding);
        }

        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void AddBinding(string path) => bindings.Add(new Binding { control = Resolve(path) });

        /// <summary>
        /// The composite string is ignored here: every composite binding is read both as a 2D
        /// vector (up, down, left, right) and as a 1D axis (positive, negative), while the Input
        /// System builds the composite type that the string names.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var b = new Binding { parts = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase) };
            bindings.Add(b);
            return new CompositeSyntax(b.parts);
        }

        public struct CompositeSyntax
        {
            readonly Dictionary<string, InputControl> parts;

            internal CompositeSyntax(Dictionary<string, InputControl> parts) { this.parts = parts; }

            public CompositeSyntax With(string name, string binding)
            {
                parts[name] = Resolve(binding);
                return this;
            }
        }

        // "<Device>/control/child"; a device the stand-in lacks (e.g. Touchscreen) binds nothing.
        static InputControl Resolve(string path)
        {
            int close = path.IndexOf('>');
            if (!path.StartsWith("<") || close < 0 || close + 2 > path.Length) return null;
            string device = path.Substring(1, close - 1);
            string control = path.Substring(close + 2);
            // Here "<Pointer>" binds only the mouse; in the Input System it matches any pointer
            // device, pens and touchscreens included.
            InputDevice d = device == "Keyboard" ? Keyboard.current : device == "Mouse" || device == "Pointer" ? Mouse.current : (InputDevice)null;
            return d?.FindControl(control);
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            // A button already held when the action is enabled counts only once released and pressed
            // again; a value is checked at the next frame.
            actuated = type == InputActionType.Button && Read(out _, out _) >= 0.5f;
            magnitude = axis = 0f;
            vector = Vector2.zero;
            InputUpdate.enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            if (inProgress) Fire(canceled, InputActionPhase.Canceled);
            enabled = false;
            phase = InputActionPhase.Disabled;
            actuated = false;
            magnitude = axis = 0f;
            vector = Vector2.zero;
            InputUpdate.enabledActions.Remove(this);
        }

        public void Dispose() => Disable();

        public TValue ReadValue<TValue>() where TValue : struct
        {
            object v = typeof(TValue) == typeof(Vector2) ? vector : axis;
            // A TValue other than Vector2 or float gives default here; the Input System throws
            // InvalidOperationException when the type does not match the value type of the bound
            // control.
            return enabled && v is TValue t ? t : default;
        }

        public bool IsPressed() => enabled && magnitude >= 0.5f;

        // The binding actuated most drives the action.
        float Read(out float a, out Vector2 v)
        {
            float best = 0f;
            a = 0f;
            v = Vector2.zero;
            foreach (Binding b in bindings)
            {
                float m;
                float ba = 0f;
                Vector2 bv = Vector2.zero;
                if (b.parts != null)
                {
                    float x = Part(b, "right") - Part(b, "left"), y = Part(b, "up") - Part(b, "down");
                    m = (float)Math.Sqrt(x * x + y * y);
                    if (m > 0f) bv = new Vector2(x / m, y / m);
                    // A "1DAxis" composite: positive minus negative.
                    ba = Part(b, "positive") - Part(b, "negative");
                    m = Math.Min(Math.Max(m, Math.Abs(ba)), 1f);
                }
                else if (b.control is Vector2Control vc)
                {
                    bv = vc.ReadValue();
                    m = vc.Magnitude;
                }
                else if (b.control is AxisControl ac)
                {
                    ba = ac.ReadValue();
                    m = ac.Magnitude;
                }
                else continue;
                if (m <= best) continue;
                best = m;
                a = ba;
                v = bv;
            }
            return best;
        }

        static float Part(Binding b, string part) => b.parts.TryGetValue(part, out InputControl c) && c != null ? c.Magnitude : 0f;

        internal void Evaluate()
        {
            float m = Read(out float a, out Vector2 v);
            bool changed = a != axis || v != vector;
            magnitude = m;
            axis = a;
            vector = v;
            if (type == InputActionType.Button)
            {
                bool now = m >= 0.5f;
                if (now == actuated) return;
                actuated = now;
                if (now)
                {
                    Fire(started, InputActionPhase.Started);
                    Fire(performed, InputActionPhase.Performed);
                }
                else if (inProgress) Fire(canceled, InputActionPhase.Canceled);
            }
            else if (changed)
            {
                if (m > 0f)
                {
                    if (!inProgress) Fire(started, InputActionPhase.Started);
                    Fire(performed, InputActionPhase.Performed);
                }
                else if (inProgress) Fire(canceled, InputActionPhase.Canceled);
            }
        }

        // As the engine does, an exception in a callback is logged and the others still run.
        void Fire(Action<CallbackContext> callbacks, InputActionPhase p)
        {
            phase = p;
            var context = new CallbackContext();
            if (callbacks != null)
            {
                foreach (Action<CallbackContext> c in callbacks.GetInvocationList())
                {
                    try { c(context); }
                    catch (Exception e) { Engine.errors++; Debug.LogException(e); }
                }
            }
            if (p == InputActionPhase.Canceled && enabled) phase = InputActionPhase.Waiting;
        }

        /// <summary>
        /// Empty here, so callbacks get no action, control, value or phase from it; the Input
        /// System's CallbackContext carries all of these.
        /// </summary>
        public struct CallbackContext { }
    }

    // The frame step of the stand-in's input: clears last frame's flags, then takes in the
    // player's changes in order, letting the enabled actions react to each.
    internal static class InputUpdate
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Add(InputDevice device)
        {
            if (devices.Count == 0) Engine.FrameStarted += Tick;
            devices.Add(device);
        }

        internal static void Queue(Action change) => pending.Enqueue(change);

        static void Tick()
        {
            foreach (InputDevice d in devices) d.BeginFrame();
            EvaluateActions();
            while (pending.Count > 0)
            {
                pending.Dequeue()();
                EvaluateActions();
            }
        }

        static void EvaluateActions()
        {
            foreach (InputAction a in enabledActions.ToArray())
            {
                if (a.enabled) a.Evaluate();
            }
        }
    }
}
