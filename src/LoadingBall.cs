using UnityEngine;
using DG.Tweening;

/// <summary>
/// A spinner shown while data loads; it removes itself through Kill.
/// </summary>
public class LoadingBall : MonoBehaviour
{
    RectTransform graphic;
    RectTransform graphicParent;

    void Awake()
    {
        graphicParent = GetComponent<RectTransform>();
        // The first child must be the RectTransform that spins.
        graphic = transform.GetChild(0).GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Spins 360 degrees per second whatever the frame rate.
        graphic.Rotate(Vector3.forward, 360f * Time.deltaTime);    
    }

    public void Kill()
    {
        // animate the whole thing vanish and delete afterwards
        graphicParent.DORotate(Vector3.up * 90, 0.25f);
        // The GameObject is destroyed only when the quarter-second scale tween completes.
        graphicParent.DOScale(Vector3.up * 2, 0.25f).OnComplete(delegate
        {
            Destroy(gameObject);
        });
    }
}
