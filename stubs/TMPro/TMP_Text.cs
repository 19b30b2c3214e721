// Stand-in for TextMesh Pro's texts (TMP_Text, TextMeshProUGUI, TextMeshPro), font asset and text
// enums: the text and its settings; nothing is drawn, so sizes are estimated from the characters.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Underline = 4 }

    public enum TextAlignmentOptions { TopLeft = 257 }

    public enum TextWrappingModes { NoWrap = 0, Normal = 1 }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        // Average glyph advance and line height as fractions of the font size.
        const float CharWidth = 0.5f, LineHeight = 1.2f;

        protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public virtual Material fontSharedMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public Vector4 margin { get; set; }

        public void ForceMeshUpdate() { }

        string[] Lines => m_text.Split('\n');
        public float preferredWidth => Lines.Max(l => l.Length) * fontSize * CharWidth + margin.x + margin.z;
        public float preferredHeight => Lines.Length * fontSize * LineHeight + margin.y + margin.w;

        // A line that does not fit the width and may not wrap is cut off.
        public bool isTextTruncated
        {
            get
            {
                float width = rectTransform.rect.width;
                return textWrappingMode == TextWrappingModes.NoWrap && width > 0 && preferredWidth > width;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
