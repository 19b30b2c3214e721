/*
 * Modal text prompt. Show fills the header, description, input field and button labels, stores the
 * callbacks, and animates in, focusing the field once the animation finishes. Confirm, reached
 * from the button or from submitting the field, trims the text and rejects it if it is shorter
 * than the minimum length; otherwise it passes the text to the callback and closes. Decline and
 * Alternate run their callbacks and close. While open, the panel registers in movementBlockers and
 * clears isActive as soon as closing starts.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ModalInputPanel : MySingleton<ModalInputPanel>
{
    [SerializeField] Transform _modalWindow;
    [SerializeField] Image _background;

    [Header("Header")] [SerializeField] GameObject _headerArea;
    [SerializeField] TextMeshProUGUI _headerText;

    [Header("Content")] [SerializeField] TextMeshProUGUI _description;
    [SerializeField] TMP_InputField _inputField;

    [Header("Footer")] [SerializeField] Button _confirmButton;
    [SerializeField] TextMeshProUGUI _confirmText;
    [SerializeField] Button _declineButton;
    [SerializeField] TextMeshProUGUI _declineText;
    [SerializeField] Button _alternateButton;
    [SerializeField] TextMeshProUGUI _alternateText;

    public bool isActive;
    Action<string> onConfirmAction;
    Action onDeclineAction, onAlternateAction;
    const float UI_TRANSITION_TIME = .5f;
    private Sequence _sequence;
    private int _minimumLength;
    private TextValidator _textValidator;

    public override void Awake()
    {
        base.Awake();
        // Hidden and wired once in Awake; the validator is cached because Show sets its type on
        // every call.
        _modalWindow.gameObject.SetActive(false);
        _background.enabled = false;
        _confirmButton.onClick.AddListener(Confirm);
        _declineButton.onClick.AddListener(Decline);
        _alternateButton.onClick.AddListener(Alternate);
        _textValidator = _inputField.GetComponent<TextValidator>();
        _inputField.onSubmit.AddListener(OnSubmit);
    }

    private void OnSubmit(string arg0)
    {
        // Submitting from the keyboard plays the click sound that a button press would.
        MySingleton<UISounds>.Instance.PlayButtonClick();
        Confirm();
    }

    public void Confirm()
    {
        // Trims whitespace, then every trailing dot. For example, "  Rome.. " becomes "Rome". Text
        // that is too short leaves the panel open with no callback.
        string newValue = _inputField.text.Trim().TrimEnd('.');
        if (newValue.Length < _minimumLength)
            return;
        onConfirmAction?.Invoke(newValue);
        Close();
    }

    public void Decline()
    {
        onDeclineAction?.Invoke();
        Close();
    }
    public void Alternate()
    {
        onAlternateAction?.Invoke();
        Close();
    }

    public void ShowLoc(string title_key, string description_key, string initialValue, int minLength, Action<string> conficmAction, TextValidator.ValidationType validationType = TextValidator.ValidationType.None)
    {
        // An empty description key gives an empty description instead of being localized.
        Show(LocalizationSystem.Localize(title_key), string.IsNullOrEmpty(description_key)?"":LocalizationSystem.Localize(description_key), initialValue, minLength, validationType, "submit", "cancel", "", conficmAction);
    }

    public void Show(string title, string description, string initialValue, int minLength, Action<string> confirmAction, TextValidator.ValidationType validationType = TextValidator.ValidationType.None)
    {
        // Both public overloads use the submit/cancel labels and pass no decline or alternate
        // action.
        Show(title, description, initialValue, minLength, validationType, "submit", "cancel", "", confirmAction);
    }

    private void Show(string title, string description, string initialValue, int minLength, TextValidator.ValidationType validationType, string confirmMsg_key, string declineMsg_key, string alternateMsg_key, Action<string> confirmAction, Action declineAction = null, Action alternateAction = null)
    {
        // visuals
        bool hasTitle = !String.IsNullOrEmpty(title);
        // The header is hidden when there is no title.
        _headerArea.SetActive(hasTitle);
        _headerText.text = title;
        _minimumLength = minLength;
        // The disclaimer is always appended with minLength as its argument, so an empty
        // description still starts with a newline.
        _description.text = description + "\n" + LocalizationSystem.Localize("nv_rename_disclaimer", minLength);
        // input field
        _textValidator.validationType = validationType;
        _inputField.text = initialValue;
        // actions
        onConfirmAction = confirmAction;
        _confirmText.text = LocalizationSystem.Localize(confirmMsg_key);
        // Visibility depends only on the label key, so Decline shows with "cancel" even without an
        // action; it then falls back to DoNothing.
        bool hasDecline = !String.IsNullOrEmpty(declineMsg_key);
        _declineText.text = LocalizationSystem.Localize(declineMsg_key);
        _declineButton.gameObject.SetActive(hasDecline);
        if (declineAction != null)
            onDeclineAction = declineAction;
        else
            onDeclineAction = Utils.DoNothing;
        // alternate
        bool hasAlternate = alternateAction != null;
        // Shown only when an action is supplied, which neither public overload does.
        _alternateButton.gameObject.SetActive(hasAlternate);
        _alternateText.text = LocalizationSystem.Localize(alternateMsg_key);
        onAlternateAction = alternateAction;
        // show
        Show();
    }

    private void Show()
    {
        _modalWindow.gameObject.SetActive(true);
        Inputs.Instance?.movementBlockers.Add(this);
        _background.enabled = true;
        // Kills any running close tween so its OnComplete cannot hide the panel as it reopens.
        _sequence.Kill();
        isActive = true;
        _sequence = DOTween.Sequence()
        .SetUpdate(true)
        .Append(_modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero))
        .Join(_background.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear))
        .OnComplete(() =>
        {
            // Focus is given only once the panel has fully scaled in.
            _inputField.ActivateInputField();
        });
    }

    private void Close()
    {
        // Cleared immediately rather than after the animation.
        isActive = false;
        Inputs.Instance?.movementBlockers.Remove(this);
        _sequence.Kill();
        _sequence = DOTween.Sequence()
        .SetUpdate(true)
        .Append(_modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one))
        .Join(_background.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2))
        .OnComplete(() =>
        {
            _modalWindow.gameObject.SetActive(false);
            _background.enabled = false;
        });
    }

    void OnDisable()
    {
        // Stops a running tween when the panel is disabled.
        _sequence.Kill();
    }
}
