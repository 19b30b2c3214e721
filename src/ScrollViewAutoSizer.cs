using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ScrollRect is required because Start reads its content.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollViewAutoSizer : MonoBehaviour
{
    //Copy the content's Y size to self, clamped between the min and max height.

    public float minHeight;
    public float maxHeight;

    RectTransform content;
    RectTransform self;

    // Use this for initialization
    void Start()
    {
        self = GetComponent<RectTransform>();
        content = GetComponent<ScrollRect>().content;

    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, so the height follows content growth; e.g. min 100, max 400 and
        // content 650 give 400.
        self.sizeDelta = new Vector2(self.sizeDelta.x, Mathf.Clamp(content.sizeDelta.y, minHeight, maxHeight));
    }
}
