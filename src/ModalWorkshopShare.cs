using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Workshop form for a flag pack: title, description, and either a new item or one of the user's
/// published flag packs to update. The callback gets the filled item and the index of the item to
/// update in SteamWorkshop.publishedWorkshopItems, or -1 for a new one.
/// </summary>
public class ModalWorkshopShare : MySingleton<ModalWorkshopShare>
{
    [SerializeField] Transform _modalWindow;
    [SerializeField] Image _background;

    [Header("Content")] [SerializeField] TMP_InputField _titleInput;
    [SerializeField] TMP_InputField _descriptionInput;
    [SerializeField] Toggle _updateToggle;
    [SerializeField] TMP_Dropdown _createdItemsDropdown;

    [Header("Footer")] [SerializeField] Button _confirmButton;
    [SerializeField] Button _declineButton;

    Action<WorkshopItemContent, int> onConfirmAction;
    /// <summary>
    /// Index in SteamWorkshop.publishedWorkshopItems of each dropdown entry; only flag packs are
    /// listed, so a pack can never replace a map or scenario.
    /// </summary>
    readonly List<int> createdItemIndices = new List<int>();
    const float UI_TRANSITION_TIME = .5f;
    const int MIN_TITLE_LENGTH = 3;
    private Sequence _sequence;

    public override void Awake()
    {
        base.Awake();
        _modalWindow.gameObject.SetActive(false);
        _background.enabled = false;
        _confirmButton.onClick.AddListener(Confirm);
        _declineButton.onClick.AddListener(Close);
        _updateToggle.onValueChanged.AddListener(UpdateToggle);
        _createdItemsDropdown.onValueChanged.AddListener(OnItemSelectionChanged);
        // The title names the uploaded image file, so it must be a valid file name.
        _titleInput.GetComponent<TextValidator>().validationType = TextValidator.ValidationType.ExcludePath;
    }

    public void Show(string title, Action<WorkshopItemContent, int> onConfirm)
    {
        onConfirmAction = onConfirm;
        _titleInput.text = title;
        _descriptionInput.text = "";
        BuildCreatedItemsOptions();
        _updateToggle.SetIsOnWithoutNotify(false);
        UpdateToggle(false);

        _modalWindow.gameObject.SetActive(true);
        Inputs.Instance?.movementBlockers.Add(this);
        _background.enabled = true;
        _sequence.Kill();
        _sequence = DOTween.Sequence()
        .SetUpdate(true)
        .Append(_modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero))
        .Join(_background.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));
    }

    void BuildCreatedItemsOptions()
    {
        createdItemIndices.Clear();
        List<string> titles = new List<string>();
        for (int i = 0; i < SteamWorkshop.publishedWorkshopItems.Count; i++)
        {
            var item = SteamWorkshop.publishedWorkshopItems[i];
            if (item.m_rgchTags != null && item.m_rgchTags.Contains(SteamWorkshop.TAG_F_FLAGPACKS))
            {
                createdItemIndices.Add(i);
                titles.Add(item.m_rgchTitle);
            }
        }
        _createdItemsDropdown.ClearOptions();
        _createdItemsDropdown.AddOptions(titles);
        // Nothing to update without a published pack.
        _updateToggle.interactable = createdItemIndices.Count > 0;
    }

    void UpdateToggle(bool isUpdating)
    {
        _createdItemsDropdown.gameObject.SetActive(isUpdating);
        if (isUpdating)
            OnItemSelectionChanged(_createdItemsDropdown.value);
    }

    /// <summary>
    /// Choosing an item to update loads its title and description into the form.
    /// </summary>
    void OnItemSelectionChanged(int index)
    {
        if (index < 0 || index >= createdItemIndices.Count)
            return;
        var item = SteamWorkshop.publishedWorkshopItems[createdItemIndices[index]];
        _titleInput.text = item.m_rgchTitle;
        _descriptionInput.text = item.m_rgchDescription;
    }

    public void Confirm()
    {
        string title = _titleInput.text.Trim();
        if (title.Length < MIN_TITLE_LENGTH)
        {
            MySingleton<ModalAlertPanel>.Instance.ShowLoc("menu_ws_item_title_short_h", "menu_ws_item_title_short_d", true, 2);
            return;
        }

        WorkshopItemContent item = new WorkshopItemContent();
        item.dataType = DataType.FlagPack;
        item.contentFolderPath = Constants.WORKSHOP_DELIVERY_PATH;
        item.itemTitle = title;
        item.itemDescription = _descriptionInput.text;
        item.itemTags = new List<string> { SteamWorkshop.TAG_F_FLAGPACKS };

        int updatedItemIndex = _updateToggle.isOn && _createdItemsDropdown.value < createdItemIndices.Count ? createdItemIndices[_createdItemsDropdown.value] : -1;
        Close();
        onConfirmAction?.Invoke(item, updatedItemIndex);
    }

    void Close()
    {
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
        _sequence.Kill();
    }
}
