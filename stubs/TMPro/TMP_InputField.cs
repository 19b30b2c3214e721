// Stand-in for TextMesh Pro's TMP_InputField: its text, limits and events. Type and Submit are
// stand-in only: they do what typing into the field and pressing Enter do.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        string m_Text = "";
        bool focused;

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; } = new SubmitEvent();
        public SelectionEvent onSelect { get; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; } = new SelectionEvent();
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value = (value ?? "").Replace("\0", "");
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = value;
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
            onDeselect.Invoke(m_Text);
        }

        // Stand-in only: selects the field and types the text over what it held, one character
        // at a time through the field's validation and character limit.
        public void Type(string input)
        {
            if (!IsActive() || !IsInteractable()) return;
            Select();
            ActivateInputField();
            string typed = "";
            foreach (char c in input ?? "")
            {
                if (characterLimit > 0 && typed.Length >= characterLimit) break;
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
            if (onValidateInput != null) return onValidateInput(current, current.Length, c);
            switch (contentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || (c == '-' && current.Length == 0) ? c : '\0';
                case ContentType.DecimalNumber:
                    return char.IsDigit(c) || (c == '-' && current.Length == 0) || (c == '.' && !current.Contains('.')) ? c : '\0';
                case ContentType.Alphanumeric:
                    return char.IsLetterOrDigit(c) ? c : '\0';
                case ContentType.Pin:
                    return char.IsDigit(c) ? c : '\0';
                default:
                    return c;
            }
        }
    }
}
