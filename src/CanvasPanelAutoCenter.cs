/*
 * At Start, zeroes the RectTransform's offset and size delta so the panel fills its anchors
 * exactly.
 */
using UnityEngine;

public class CanvasPanelAutoCenter : MonoBehaviour
{
    private void Start()
    {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    }
}
