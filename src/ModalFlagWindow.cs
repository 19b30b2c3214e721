/*
 * Hosts the flag painter in a modal window: Show loads a nation's flag into the painter, stores
 * the callbacks and animates the window in, while Confirm or Decline runs a callback and animates
 * it out. While isActive is set, Update drives the painter's brush preview, and the painter also
 * reads the flag to gate its undo shortcut. Confirm writes the edited texels back into the
 * nation's flag, or clears it when every texel is fully transparent.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalFlagWindow : MySingleton<ModalFlagWindow>
{
    public bool mobileVersion;
    [Header("Flag")] [SerializeField] ModalFlagPainter painter;
    [SerializeField] ModalFlagDefaultFlags defaultFlags;
    private Nation nation;

    [Header("Modal")] [SerializeField] Transform modalWindow;
    [SerializeField] Image darkBackground;
    [SerializeField] Button confirmButton, declineButton;
    public bool isActive;
    const float UI_TRANSITION_TIME = .5f;
    Action onConfirmAction, onDeclineAction;
    private Sequence _sequence;

    public void Show(Nation nation, Action confirmAction, Action declineAction = null)
    {
        Initialize(nation);
        onConfirmAction = confirmAction;
        if (declineAction != null)
            onDeclineAction = declineAction;
        else
            onDeclineAction = Utils.DoNothing;
        Show();
    }

    public void Initialize(Nation n)
    {
        this.nation = n;
        painter.Initialize(n);
        defaultFlags.Initialize();
    }

    public override void Awake()
    {
        // The mobile variant removes itself before base.Awake runs.
        if (mobileVersion)
        {
            Destroy(this.gameObject);
            return;
        }
        base.Awake();
    }

    private void Start()
    {
        //initial values
        modalWindow.gameObject.SetActive(false);
        defaultFlags.Display(false);
        darkBackground.enabled = false;
        // subscriptions
        confirmButton.onClick.AddListener(Confirm);
        declineButton.onClick.AddListener(Decline);
    }

    private void Update()
    {
        if (isActive)
            painter.UpdateLoop();
    }

    public void Confirm()
    {
        // get alpha
        bool hasAlpha = false;
        Color[] colors = painter.GetFlagColors();
        // Stops at the first texel with any alpha above zero.
        foreach (Color color in colors)
            if (color.a > 0)
            {
                hasAlpha = true;
                break;
            }

        // set colors
        if (hasAlpha)
        {
            // A nation without a flag gets a new texture of the flag dimensions.
            if (!nation.flag)
                nation.flag = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
            nation.flag.SetPixels(painter.GetFlagColors());
            nation.flag.Apply();
        }
        else
            nation.flag = null;

        // Runs after the flag is written, so the callback sees the new texture.
        onConfirmAction?.Invoke();
        Close();
    }

    public void Decline()
    {
        onDeclineAction?.Invoke();
        Close();
    }

    private void Show()
    {
        modalWindow.gameObject.SetActive(true);
        // Registered while open and removed in Close.
        Inputs.Instance?.movementBlockers.Add(this);
        darkBackground.enabled = true;
        // Killing an unfinished close tween stops its OnComplete from hiding the window just
        // reopened.
        _sequence.Kill();
        isActive = true;
        // SetUpdate(true) makes the tween ignore Time.timeScale.
        _sequence = DOTween.Sequence()
            .SetUpdate(true)
            .Append(modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero))
            .Join(darkBackground.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));
    }

    private void Close()
    {
        // Cleared at once, so the painter and Ctrl+Z stop working while the window animates out.
        isActive = false;
        Inputs.Instance?.movementBlockers.Remove(this);
        _sequence.Kill();
        _sequence = DOTween.Sequence()
            .SetUpdate(true)
            .Append(modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one))
            .Join(darkBackground.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2))
            .OnComplete(() =>
            {
                modalWindow.gameObject.SetActive(false);
                darkBackground.enabled = false;
            });
    }

    void OnDisable()
    {
        _sequence.Kill();
    }
}
