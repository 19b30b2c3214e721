// Stand-in for TextMesh Pro's TMP_InputField: its text, content type and events. Type and Submit
// are stand-in only: they do what typing into the field and pressing Enter do.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber }

        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        string m_Text = "";
        bool focused;

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; } = new SubmitEvent();
        public SelectionEvent onSelect { get; } = new SelectionEvent();
        public ContentType contentType { get; set; }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value = (value ?? "").Replace("\0", "");
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            focused = true;
        }

        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
        }

        // Stand-in only: selects the field and types the text over what it held, one character
        // at a time through the field's validation.
        public void Type(string input)
        {
            if (!IsActive() || !IsInteractable()) return;
            Select();
            ActivateInputField();
            string typed = "";
            foreach (char c in input ?? "")
            {
                char ch = Validate(typed, c);
                if (ch != '\0') typed += ch;
            }
            text = typed;
        }

        // Stand-in only: Enter in the field being edited: onSubmit, then editing ends (onEndEdit).
        public void Submit()
        {
            if (!focused) return;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        char Validate(string current, char c)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || (c == '-' && current.Length == 0) ? c : '\0';
                default:
                    return c;
            }
        }
    }
}
