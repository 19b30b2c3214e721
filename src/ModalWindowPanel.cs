/*
 * A general-purpose dialog with an optional header, an optional image, body text or a scrolling
 * body, and up to three buttons. Every public Show overload funnels into the full Show, which lays
 * out the parts, stores the three callbacks and plays the open tween. Confirm, Decline and
 * Alternate each run their stored callback and then Close. Only one dialog is shown at a time: a
 * request that arrives while isActive is true is dropped along with its callbacks. Button captions
 * are localization keys resolved through LocalizationSystem.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalWindowPanel : MySingleton<ModalWindowPanel>
{
    [SerializeField]
	private Transform modalWindow;
    [SerializeField]
    private Image darkBackground;

    [Header("Header")]
    [SerializeField]
    private GameObject headerArea;
    [SerializeField]
    private TextMeshProUGUI headerText;

    [Header("Content")]
    [SerializeField]
    private GameObject contentArea;
    [SerializeField]
    private Image contentImage;
    [SerializeField]
    private TextMeshProUGUI contentText;
    [SerializeField]
    private LayoutElement scrollview;
    [SerializeField]
    private TextMeshProUGUI scrollviewText;

    [Header("Footer")]
    [SerializeField]
    private Button confirmButton;
    [SerializeField]
    private TextMeshProUGUI confirmText;
    [SerializeField]
    private Button declineButton;
    [SerializeField]
    private TextMeshProUGUI declineText;
    [SerializeField]
    private Button alternateButton;
    [SerializeField]
    private TextMeshProUGUI alternateText;

    public bool isActive;

    /// <summary>
    /// All three callbacks are replaced on every accepted Show call.
    /// </summary>
    private Action onConfirmAction;
    private Action onDeclineAction;
    private Action onAlternateAction;

    private Sequence _sequence;

    private const float UI_TRANSITION_TIME = 0.5f;

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();

        this.modalWindow.gameObject.SetActive(false);
        this.darkBackground.enabled = false;

        this.confirmButton.onClick.AddListener(Confirm);
        this.declineButton.onClick.AddListener(Decline);
        this.alternateButton.onClick.AddListener(Alternate);
    }
	#endregion

	#region Listeners
	public void Confirm()
	{
        // The callback runs while isActive is still true, so if it asks this panel to show another
        // dialog, that request is dropped.
        if(onConfirmAction != null) onConfirmAction.Invoke();

        Close();
    }

	public void Decline()
	{
        if (onDeclineAction != null) onDeclineAction.Invoke();

        Close();
    }

    public void Alternate()
	{
        if (onAlternateAction != null) onAlternateAction.Invoke();

        Close();
    }
    #endregion

    #region Show
    /// <summary>
    /// A single-button notice: the empty decline key hides the decline button, and with no
    /// alternate action the third button is hidden too.
    /// </summary>
    public void ShowContinue(string title, string description, Action confirmAction)
    {
        Show(title, null, description, "ok", "", "", confirmAction);
    }
    /// <summary>
    /// Same as the three-argument Show, except that the title and description are localization
    /// keys.
    /// </summary>
    public void ShowLoc(string title_key, string description_key, Action confirmAction)
    {
        Show(LocalizationSystem.Localize(title_key), LocalizationSystem.Localize(description_key), confirmAction);
    }
    public void Show(string title, string description, Action confirmAction)
    {
        // A two-button form with "continue" and "cancel" captions; cancelling just closes.
        Show(title, null, description, "continue", "cancel", "", confirmAction);
    }

	public void Show(string title, Sprite imageToShow, string description, string confirmMsg_key, string declineMsg_key, string alternateMsg_key, Action confirmAction, Action declineAction = null, Action alternateAction = null, bool useScrollview = false)
	{
        // Because Close clears isActive at its start, a new dialog can open while the previous one
        // is still shrinking.
        if (this.isActive) return; //only show one of these at a time

        //Header
        bool showHeader = !string.IsNullOrEmpty(title);
        // A null or empty title hides the whole header area.
        this.headerArea.SetActive(showHeader);
        this.headerText.text = title;

        //Content
        bool showImage = imageToShow != null;
        // The image's parent container is toggled rather than the image itself; when no sprite is
        // given, the previous sprite stays assigned.
        this.contentImage.transform.parent.gameObject.SetActive(showImage);
        if (showImage) {
            this.contentImage.sprite = imageToShow;
        }

        // Both text views get the description, so whichever one is shown displays it.
        this.contentText.text = this.scrollviewText.text = description;

        this.scrollview.gameObject.SetActive(useScrollview);
        this.contentText.gameObject.SetActive(!useScrollview);

        if (useScrollview)
        {
            // Caps the scroll view at 150: a body with a preferred height of 90 gives 90, while
            // one of 400 gives 150 and scrolls.
            this.scrollview.preferredHeight = Mathf.Min(contentText.preferredHeight, 150.0f); //will cap to 150px, but shrink to the ideal height when its shorter
        }

        //Footer
        this.onConfirmAction = confirmAction;
        this.confirmText.text = LocalizationSystem.Localize(confirmMsg_key);

        // The decline button appears only when a caption key is given, whether or not a decline
        // action was passed.
        bool hasDecline = !string.IsNullOrEmpty(declineMsg_key);
        this.declineText.text = LocalizationSystem.Localize(declineMsg_key);
        this.declineButton.gameObject.SetActive(hasDecline);

        // Falling back to a no-op means Decline always has an action to run.
        if (declineAction != null)
            this.onDeclineAction = declineAction;
        else
            this.onDeclineAction = new Action(Utils.DoNothing); //do not keep it null

        // The alternate button shows only when an alternate action exists; a caption key on its
        // own is not enough.
        bool hasAlternate = alternateAction != null;
        this.alternateText.text = LocalizationSystem.Localize(alternateMsg_key);
        this.alternateButton.gameObject.SetActive(hasAlternate);
        this.onAlternateAction = alternateAction;

        Show();
    }

    private void Show()
	{

        this.modalWindow.gameObject.SetActive(true);
        this.darkBackground.enabled = true;
		
		// Killing without completion keeps a pending close OnComplete from hiding this newly
		// opened window.
		this._sequence.Kill(false);
        this.isActive = true;
		this._sequence = DOTween.Sequence();
		
		// Unscaled update, so the tween still plays when the time scale is zero.
		this._sequence.SetUpdate(true)
		.Append(this.modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero))
		.Join(this.darkBackground.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));		
	}

	private void Close()
	{
        this.isActive = false;
        this._sequence.Kill(false);
        this._sequence = DOTween.Sequence();
        this._sequence.SetUpdate(true)
		.Append(this.modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one))
		.Join(this.darkBackground.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2))
		.OnComplete(() =>
		{
			this.modalWindow.gameObject.SetActive(false);
            this.darkBackground.enabled = false;
        });
    }
    #endregion

    private void OnDisable()
	{
		// Stops any running tween without firing its OnComplete.
		this._sequence.Kill(false);
	}
}
