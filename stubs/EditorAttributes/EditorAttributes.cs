// Stand-in for the EditorAttributes package: inspector-only attributes, no effect at run time.
using System;
using UnityEngine;

namespace EditorAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, int titleSize = 20, float titleSpace = 0f, bool drawLine = true, float lineThickness = 2f, TextAnchor alignment = TextAnchor.MiddleLeft) { }
    }
}
