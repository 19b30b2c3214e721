/*
 * Drives a CanvasScaler's reference resolution from the UI scale setting and follows later
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasSize : MonoBehaviour
{
    public Vector2 limitValues = new Vector2Int(-3, 3);
    public bool scaleLimit = false;

    CanvasScaler canvasScaler;

    private void Start()
    {
        canvasScaler = GetComponent<CanvasScaler>();

        UpdateScale(Settings.uiScale);
        ActionService.uiScaleChanged += UpdateScale;
    }

    private void OnDestroy()
    {
        ActionService.uiScaleChanged -= UpdateScale;
    }

    void UpdateScale(float value)
    {
        if (scaleLimit)
        {
            value = Mathf.Clamp(value, limitValues.x, limitValues.y);
        }

        // Each scale step shrinks the reference by 10%. For example, a value of 2 gives 0.8 of the
        // constant. With scaleLimit and the default limits, a value of 5 is clamped to 3, giving
        // 0.7.
        canvasScaler.referenceResolution = Constants.UI_REFERENCE_RESOLUTION * (1 - (value * 0.1f));
    }
}
