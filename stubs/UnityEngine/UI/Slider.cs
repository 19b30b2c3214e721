// Stand-in for the engine's Slider: a value kept within its range (whole numbers if asked) that
// raises onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, current;
        bool whole;

        /// <summary>
        /// The event is get-only here, while Unity's Slider also lets onValueChanged be replaced
        /// with a new event.
        /// </summary>
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float minValue { get => min; set { if (min != value) { min = value; Set(current, true); } } }
        public float maxValue { get => max; set { if (max != value) { max = value; Set(current, true); } } }
        public bool wholeNumbers { get => whole; set { if (whole != value) { whole = value; Set(current, true); } } }
        public float value { get => whole ? Mathf.Round(current) : current; set => Set(value, true); }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole) v = Mathf.Round(v);
            if (current == v) return;
            current = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }
}
