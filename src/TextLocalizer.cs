/*
 * Keeps a TextMeshProUGUI label showing the localized text for its key, refreshing it when
 * enabled, when the key changes and on every language change while enabled.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextLocalizer : MonoBehaviour
{
    [SerializeField] private string key;
    private TextMeshProUGUI textField;

    void OnEnable()
    {
        UpdateText();
        LocalizationSystem.languageChanged += UpdateText;
    }

    void OnDisable()
    {
        LocalizationSystem.languageChanged -= UpdateText;
    }

    public void SetKey(string key)
    {
        this.key = key;
        UpdateText();
    }

    private void UpdateText()
    {
        if (string.IsNullOrEmpty(key)) return;
        // Fetched lazily because SetKey can run before OnEnable.
        if (this.textField == null) this.textField = GetComponent<TextMeshProUGUI>();
        textField.text = LocalizationSystem.Localize(key);
    }
}
