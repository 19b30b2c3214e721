using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Cleans the text of the input field it sits on whenever the text changes, typed or set from
/// code. ExcludePath keeps out every character that can't stand in a file or folder name on any
/// platform, since these names become save, scenario, map and flag pack folders.
/// </summary>
[RequireComponent(typeof(TMP_InputField))]
public class TextValidator : MonoBehaviour
{
    public enum ValidationType { None, ExcludePath }

    public ValidationType validationType;

    static readonly char[] invalidPathChars = Path.GetInvalidFileNameChars()
        .Concat(Constants.PATH_CHARS).Distinct().ToArray();

    TMP_InputField inputField;

    void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
        inputField.onValueChanged.AddListener(OnValueChanged);
    }

    void OnValueChanged(string text)
    {
        string validated = Validate(text);
        if (validated != text)
        {
            // Without notify, so the cleaned text does not come back through this listener.
            inputField.SetTextWithoutNotify(validated);
        }
    }

    string Validate(string text)
    {
        switch (validationType)
        {
            case ValidationType.ExcludePath:
                // Control characters are invalid in Windows names even where the platform's own
                // list lacks them.
                return new string(text.Where(c => !char.IsControl(c) && !invalidPathChars.Contains(c)).ToArray());
            default:
                return text;
        }
    }
}
