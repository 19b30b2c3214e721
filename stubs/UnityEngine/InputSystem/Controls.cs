// Stand-in for the Input System's controls (InputControl, AxisControl, ButtonControl, KeyControl,
// Vector2Control): values set by the devices, with a this-frame press flag.
using System;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal abstract float Magnitude { get; }
        internal virtual InputControl Child(string childName) => null;
        internal virtual void BeginFrame() { }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float value;

        public override float ReadValue() => value;
        internal override float Magnitude => Math.Abs(value);
    }

    public class ButtonControl : AxisControl
    {
        public bool isPressed => value >= 0.5f;
        public bool wasPressedThisFrame { get; private set; }

        internal void SetPressed(bool down)
        {
            if (down == isPressed) return;
            value = down ? 1f : 0f;
            if (down) wasPressedThisFrame = true;
        }

        internal override void BeginFrame() => wasPressedThisFrame = false;
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; } = new AxisControl();
        public AxisControl y { get; } = new AxisControl();

        public override Vector2 ReadValue() => new Vector2(x.value, y.value);
        internal override float Magnitude => (float)Math.Sqrt(x.value * x.value + y.value * y.value);
        internal override InputControl Child(string childName) => childName == "x" ? x : childName == "y" ? y : null;

        internal void Set(Vector2 v)
        {
            x.value = v.x;
            y.value = v.y;
        }
    }
}
