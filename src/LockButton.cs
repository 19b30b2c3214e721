/*
 * Keeps a lock visible while the full version is absent and destroys it once access exists. It
 * checks Settings at start and listens for ActionService changes while enabled.
 */
using UnityEngine;

public class LockButton : MonoBehaviour
{
    private void Start()
    {
        UpdateLock(Settings.fullVersion);
    }

    private void OnEnable()
    {
        ActionService.fullVersionStateChange += UpdateLock;
    }

    private void OnDisable()
    {
        ActionService.fullVersionStateChange -= UpdateLock;
    }

    private void UpdateLock(bool hasAccessToFullVersion)
    {
        if (hasAccessToFullVersion)
            Destroy(gameObject);
        else
            gameObject.SetActive(true);
    }
}
