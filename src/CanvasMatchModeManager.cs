/*
 * When the component starts, it sets the attached CanvasScaler to match height on screens wider
 * than a fixed aspect ratio and to match width otherwise; inverted swaps the two.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasMatchModeManager : MonoBehaviour
{
    [SerializeField] private bool inverted;

    private void Start()
    {
        if ((Screen.width / (float)Screen.height) > 1.6842105f)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = inverted ? 0 : 1;
        }
        else
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = inverted ? 1 : 0;
        }
    }
}
