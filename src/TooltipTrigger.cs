using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the shared tooltip box next to the pointer after a short hover. Keys win over plain
/// text: a non-empty content_key is localized with the parameters from SetLocParameters, otherwise
/// content is shown as it is. Nothing shows while both header and content are empty.
/// </summary>
public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string header;
    [TextArea] public string content;
    public string header_key;
    public string content_key;

    [SerializeField] GameObject tooltipBox;
    [SerializeField] TextMeshProUGUI headerText;
    [SerializeField] TextMeshProUGUI contentText;
    [SerializeField] float showDelay = 0.5f;

    string[] parameters = new string[0];
    Coroutine showRoutine;
    bool showing;

    public void SetLocParameters(string header_key, string content_key, params string[] parameters)
    {
        this.header_key = header_key;
        this.content_key = content_key;
        this.parameters = parameters ?? new string[0];
    }

    string GetHeader() => string.IsNullOrEmpty(header_key) ? header : LocalizationSystem.Localize(header_key, parameters);

    string GetContent() => string.IsNullOrEmpty(content_key) ? content : LocalizationSystem.Localize(content_key, parameters);

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (showRoutine != null) StopCoroutine(showRoutine);
        showRoutine = StartCoroutine(ShowAfterDelay());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Hide();
    }

    void OnDisable()
    {
        Hide();
    }

    /// <summary>
    /// Realtime wait, so tooltips also work while the game is paused.
    /// </summary>
    IEnumerator ShowAfterDelay()
    {
        yield return new WaitForSecondsRealtime(showDelay);
        showRoutine = null;

        string headerValue = GetHeader();
        string contentValue = GetContent();
        if (string.IsNullOrEmpty(headerValue) && string.IsNullOrEmpty(contentValue))
            yield break;

        headerText.gameObject.SetActive(!string.IsNullOrEmpty(headerValue));
        headerText.text = headerValue;
        contentText.text = contentValue;
        tooltipBox.transform.position = Utils.GetMousePosition();
        tooltipBox.SetActive(true);
        showing = true;
    }

    void Hide()
    {
        if (showRoutine != null)
        {
            StopCoroutine(showRoutine);
            showRoutine = null;
        }
        // Only the trigger that opened the box closes it, so leaving one widget does not hide the
        // tooltip of another.
        if (showing && tooltipBox != null)
            tooltipBox.SetActive(false);
        showing = false;
    }
}
