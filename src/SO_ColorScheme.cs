/*
 * Editor-created asset holding an ordered list of colors for a scheme.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Color Scheme", menuName = "Color Scheme")]
public class SO_ColorScheme : ScriptableObject
{
    public List<Color> colors;
}
