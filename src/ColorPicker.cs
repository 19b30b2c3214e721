/*
 * Sliders and the hex field both write the shared hue, saturation, value and color, and every
 * change then rewrites all widgets through the without-notify setters, so the refresh never loops
 * back into the listeners. Only PickedColor and SubmitHex raise onColorChanged, and the widgets
 * react only after Start has added the listeners.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks an opaque colour with hue, saturation and value sliders or a hex code. Only the user's
/// changes raise onColorChanged; OverhaulColor sets the picker quietly.
/// </summary>
public class ColorPicker : MonoBehaviour
{
    [SerializeField] Slider hueSlider;
    [SerializeField] Slider saturationSlider;
    [SerializeField] Slider valueSlider;
    [SerializeField] TMP_InputField hexInput;
    [SerializeField] Image preview;

    public event Action<Color> onColorChanged;

    /// <summary>
    /// Last HSV in 0..1 as Color.RGBToHSV gives it; each slider sets one part and PickedColor
    /// rebuilds color from all three.
    /// </summary>
    float hue, saturation, value;
    Color color = Color.white;

    void Start()
    {
        hueSlider.onValueChanged.AddListener(h => { hue = h; PickedColor(); });
        saturationSlider.onValueChanged.AddListener(s => { saturation = s; PickedColor(); });
        valueSlider.onValueChanged.AddListener(v => { value = v; PickedColor(); });
        hexInput.onEndEdit.AddListener(SubmitHex);
    }

    public Color GetColor()
    {
        return color;
    }

    public void OverhaulColor(Color newColor)
    {
        Color.RGBToHSV(newColor, out hue, out saturation, out value);
        // Alpha is forced to 1 because the HSV parts carry no alpha, so the picker stays opaque.
        color = new Color(newColor.r, newColor.g, newColor.b, 1);
        UpdateWidgets();
    }

    void PickedColor()
    {
        color = Color.HSVToRGB(hue, saturation, value);
        UpdateWidgets();
        onColorChanged?.Invoke(color);
    }

    /// <summary>
    /// Takes "RRGGBB" with or without a leading '#'. Anything else puts the current code back.
    /// </summary>
    void SubmitHex(string hex)
    {
        hex = hex.Trim().TrimStart('#');
        if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb))
        {
            // For "FF8000", rgb is 0xFF8000 and the byte casts keep only the low eight bits of
            // each shift: r 255, g 128, b 0.
            Color32 parsed = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
            Color.RGBToHSV(parsed, out hue, out saturation, out value);
            color = parsed;
            UpdateWidgets();
            onColorChanged?.Invoke(color);
        }
        else
            UpdateWidgets();
    }

    void UpdateWidgets()
    {
        hueSlider.SetValueWithoutNotify(hue);
        saturationSlider.SetValueWithoutNotify(saturation);
        valueSlider.SetValueWithoutNotify(value);
        hexInput.SetTextWithoutNotify("#" + ColorUtility.ToHtmlStringRGB(color));
        preview.color = color;
    }
}
