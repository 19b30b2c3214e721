// Stand-in for TextMesh Pro's TMP_Dropdown: its options and chosen value; the list is never
// drawn open.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int m_Value;

        public List<OptionData> options { get; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();
        /// <summary>
        /// Always false here, since the list never opens; in TextMesh Pro it is true while the
        /// option list is shown.
        /// </summary>
        public bool IsExpanded => false;

        public int value { get => m_Value; set => SetValue(value); }

        void SetValue(int input)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue() { }

        public void AddOptions(List<string> newOptions) { foreach (string s in newOptions) options.Add(new OptionData(s)); }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
}
