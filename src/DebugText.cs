/*
 * Writes the map's total land value into this text every frame, plus the selected nation's land
 * value and its share as a two-decimal percentage. Start destroys the parent object.
 */
using TMPro;
using UnityEngine;

public class DebugText : MonoBehaviour
{
    TextMeshProUGUI text;

    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        Destroy(transform.parent.gameObject);
    }

    private void Update()
    {
        if (Session.Instance.selectedNation != null)
            text.text = $"{MySingleton<Map>.Instance.totalLandValue} - {Session.Instance.selectedNation.LandValue()} ({(100f * Session.Instance.selectedNation.LandValue() / MySingleton<Map>.Instance.totalLandValue):F2}%)";
        else
            text.text = $"{MySingleton<Map>.Instance.totalLandValue}";
    }
}
