using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Event text over a map tile that drifts up, fades out and removes itself. Runs on unscaled time,
/// so it stays readable at any game speed.
/// </summary>
public class TextPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private float lifeTime = 4f;
    [SerializeField] private float fadeTime = 1f;
    [SerializeField] private float rise = 1f;

    private Sequence sequence;

    /// <summary>
    /// The text may be a key or text already localized; either way {0}, {1}, ... are filled from
    /// parameters, e.g. nations show their names.
    /// </summary>
    public void Init(Color color, Vector2Int basePos, string text, object[] parameters)
    {
        this.text.text = LocalizationSystem.Localize(text, parameters);
        this.text.color = color;

        Vector3 position = Map.grid.GetWorldPosition(basePos.x, basePos.y, true);
        transform.position = position;

        sequence = DOTween.Sequence()
        .SetUpdate(true)
        .Append(transform.DOMove(position + Vector3.up * rise, lifeTime))
        .Insert(lifeTime - fadeTime, this.text.DOFade(0, fadeTime))
        .OnComplete(() => Destroy(gameObject));
    }

    private void OnDestroy()
    {
        sequence.Kill();
    }
}
