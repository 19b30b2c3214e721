/*
 * Mirrors a slider's value in a TextMeshPro label or input field on the same GameObject, and lets
 * typed input set the slider. Start uses the label if one exists and otherwise the input field,
 * and adds listeners that keep the display in step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SliderValueText : MonoBehaviour
{
	[SerializeField] Slider slider;
	[SerializeField] string suffix;
	[SerializeField] bool maxInfinite;
	TextMeshProUGUI textField;
	TMP_InputField inputField;

	void Start()
	{
		// If component is Text
		if (TryGetComponent(out TextMeshProUGUI textF))
		{
			textField = textF;

			SetTextFieldText(slider.value);

			slider.onValueChanged.AddListener(value => {
				SetTextFieldText(value);
			});
		}
		// Else if it's a Input Field
		else if (TryGetComponent(out TMP_InputField inputF))
		{
			inputField = inputF;
			inputField.text = slider.value.ToString();

			slider.onValueChanged.AddListener(value =>
			{
				inputField.text = value.ToString();
			});

			inputField.onEndEdit.AddListener(OnInputSubmit);
		}
	}

	private void SetTextFieldText(float value)
	{
		// For example, with maxInfinite set and a max of 100, the value 100 shows "∞", while 50
		// with suffix "%" shows "50%".
		textField.text = maxInfinite && value == slider.maxValue ? "∞" : value.ToString() + suffix;
	}

	void OnInputSubmit(string text = "")
	{
		// The field's current text is parsed rather than the handler argument. Integer parsing
		// rejects entries such as "2.5", which are then restored.
		bool valid = int.TryParse(inputField.text, out int result);

		if (inputField.text.Length > 0 && valid && result >= slider.minValue && result <= slider.maxValue)
		{
			// Setting the value fires onValueChanged, which rewrites the input text in its
			// normalized form.
			slider.value = result;
		}
		else
		{
			// Restore original value if wrong input
			inputField.text = slider.value.ToString();
		}
	}
}
