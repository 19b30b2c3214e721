/*
 * Shows a temporary alert banner with red or green styling, a title and body text, then slides the
 * window down and back with a DOTween sequence. Each new alert kills the previous sequence before
 * building its own, and disabling the object kills it too.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalAlertPanel : MySingleton<ModalAlertPanel>
{
    [SerializeField]
    private RectTransform _modalWindow;

    [SerializeField]
    private Sprite _greenBackground;

    [SerializeField]
    private Sprite _redBackground;

    [SerializeField]
    private Color _greenTextBackground;

    [SerializeField]
    private Color _redTextBackground;

    [Header("Header")]
    [SerializeField]
    private Image _headerArea;

    [SerializeField]
    private TextMeshProUGUI _titleText;

    [Header("Content")]
    [SerializeField]
    private Image _contentArea;

    [SerializeField]
    private TextMeshProUGUI _description;

    private const float UI_TRANSITION_TIME = 0.4f;

    private Sequence _sequence;

    public void ShowLoc(string title_key, string description_key, bool isError, float showTime = 2f)
    {
        // Both keys are localized, but a null or empty description key gives an empty body instead
        // of a lookup.
        Show(LocalizationSystem.Localize(title_key), string.IsNullOrEmpty(description_key) ? "" : LocalizationSystem.Localize(description_key), isError, showTime);
    }
    public void Show(string title, string description, bool isError, float showTime = 2f)
    {
        _modalWindow.GetComponent<Image>().sprite = isError ? _redBackground : _greenBackground;
        _headerArea.color = isError ? _redTextBackground : _greenTextBackground;
        _contentArea.color = isError ? _redTextBackground : _greenTextBackground;

        // A null or empty title hides the header area, which leaves a body-only alert.
        var hasHeader = !string.IsNullOrEmpty(title);

        _headerArea.gameObject.SetActive(hasHeader);
        _titleText.text = title;

        _description.text = description;

        StartCoroutine(PullDown(showTime));
    }

    /// <summary>
    /// Waits one frame, then moves the window from (0,0) to (0, -height - 20) over 0.4 s, holds it
    /// there for showTime, and moves it back to (0,0) over 0.4 s. With a height of 100 and showTime
    /// 2, it rests at y = -120 for 2 s. SetUpdate(true) lets the sequence run regardless of
    /// Time.timeScale.
    /// </summary>
    private IEnumerator PullDown(float showTime)
    {
        yield return null;
        _sequence.Kill();
        _sequence = DOTween.Sequence();
        _sequence.SetUpdate(true)
            .Append(_modalWindow.DOAnchorPos(new Vector2(0, -_modalWindow.sizeDelta.y - 20), UI_TRANSITION_TIME).From(Vector2.zero))
            .Append(_modalWindow.DOAnchorPos(Vector2.zero, UI_TRANSITION_TIME).SetDelay(showTime));
    }

    /// <summary>
    /// Stops any running slide when the panel is disabled.
    /// </summary>
    private void OnDisable()
    {
        _sequence.Kill();
    }
}
