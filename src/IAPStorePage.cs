/*
 * On Awake it destroys the full-version button's parent object, the full-version screen and its
 * own GameObject. The store page therefore removes itself and its entry point as soon as it loads.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IAPStorePage : MonoBehaviour
{
    [SerializeField] private Button fullVersionButton;
    [SerializeField] private GameObject loadingBall;

    [SerializeField] private GameObject fullVersionScreen;
    [SerializeField] private TextMeshProUGUI purchaseButtonText;
    [SerializeField] private Button purchaseButton;
    [SerializeField] private Button restoreButton;
    [SerializeField] private Button cancelButton;
    void Awake()
    {
        Destroy(fullVersionButton.transform.parent.gameObject);
        Destroy(fullVersionScreen);
        Destroy(gameObject);
    }
}
