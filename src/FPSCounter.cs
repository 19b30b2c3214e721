/*
 * Shows the average frame rate over each second of unscaled time on this object's TextMeshProUGUI,
 * rounded to whole frames.
 */
using UnityEngine;
using TMPro;

public class FPSCounter : MonoBehaviour
{
    private float time = 0;
    private int frameCount = 0;

    private TextMeshProUGUI fpsText = null;
    private float pollingTime = 1.0f;

    void Start()
    {
        fpsText = GetComponent<TextMeshProUGUI>();
    }
    void Update()
    {
        time += Time.unscaledDeltaTime;
        frameCount++;

        if (time >= pollingTime)
        {
            int fps = Mathf.RoundToInt(frameCount / time);
            fpsText.text = fps.ToString() + " fps";

            // Subtracting keeps the overshoot, e.g. 61 frames in 1.016 s shows 60 and carries
            // 0.016 s on.
            time -= pollingTime;

            frameCount = 0;
        }
    }
}
