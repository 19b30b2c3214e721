/*
 * Drives the detail panel beside a listing, which shows one selected map, scenario or save and
 * switches to a workshop publish form for it. ListingPage calls UpdateViewWithGameData on each row
 * selection; that fills both the local and workshop panels from the same DataCollection and then
 * resets to the local page in new-item mode. Button and toggle handlers are attached in OnEnable
 * and detached in OnDisable, and the created-items dropdown is rebuilt whenever SteamWorkshop
 * raises createdItemsListUpdated. The three preset-diplomacy toggles read from and write back to
 * the static Settings fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DataShowcase : MonoBehaviour {
    #region Components
    [Header("Showcase")]
    [SerializeField] GameObject showcasePage;

    [Space]
    [SerializeField] Image previewImage;
    [SerializeField] TextMeshProUGUI showcaseName;
    [SerializeField] GameObject showcaseScenarioData;
    [SerializeField] TextMeshProUGUI showcaseMapSize;
    [SerializeField] TextMeshProUGUI showcaseMapNations;
    [SerializeField] TextMeshProUGUI showcaseMapCities;
    [SerializeField] TextMeshProUGUI showcaseMapTime;
    [SerializeField] Sprite[] mapSprites;
    [SerializeField] Image mapIcon;
    [SerializeField] TextMeshProUGUI mapType;
    [SerializeField] TextMeshProUGUI showcaseInfo;
    [SerializeField] Button infoButton;

    [SerializeField] public Button playButton;
    [SerializeField] public Button editButton;
    [SerializeField] public Button deleteButton;

    [SerializeField] public Button openWorkshopPageButton;

    [SerializeField] GameObject presetDiplomacy;
    [SerializeField] Toggle presetDiplomacyAlliances;
    [SerializeField] Toggle presetDiplomacyPuppets;
    [SerializeField] Toggle presetDiplomacyWars;
    [SerializeField] AutoLock playButtonLock;

    [Header("Workshop")]
    [SerializeField] GameObject workshopShowcasePage;
    [SerializeField] GameObject workshopPublishPage;

    [Space]
    [SerializeField] Sprite workshopLogo;
    [SerializeField] Image workshopPreview;
    [SerializeField] TextMeshProUGUI workshopShowcaseName;
    [SerializeField] GameObject workshopScenarioData;
    [SerializeField] TextMeshProUGUI workshopMapSize;
    [SerializeField] TextMeshProUGUI workshopMapNations;
    [SerializeField] TextMeshProUGUI workshopMapCities;
    [SerializeField] TextMeshProUGUI workshopMapTime;
    [SerializeField] TextMeshProUGUI workshopShowcaseInfo;

    [Space]
    [SerializeField] RectTransform workshopSettingsHeaderRect;
    [SerializeField] TextLocalizer workshopSettingsHeaderText;
    [SerializeField] Button updateButton;
    [SerializeField] Button cancelUpdateButton;

    [SerializeField] public TMP_Dropdown createdItemsDropdown;

    [Space]
    [SerializeField] public TMP_InputField itemTitleInput;
    [SerializeField] public TMP_InputField itemDescriptionInput;
    [SerializeField] public Toggle historicalTag;
    [SerializeField] public Toggle altHistoryTag;
    [SerializeField] public Toggle fantasyTag;
    [SerializeField] public Toggle modernDayTag;
    [SerializeField] public Button publishButton;
    #endregion

    [SerializeField] Button rulesButton;
    [SerializeField] Button cancelButton;

    /// <summary>
    /// Listeners are added on every enable and removed in OnDisable, so re-enabling the menu does
    /// not stack duplicate handlers.
    /// </summary>
    private void OnEnable() {
        openWorkshopPageButton.onClick.AddListener(OpenWorkshopView);
        rulesButton.onClick.AddListener(ShowRules);
        cancelButton.onClick.AddListener(() => SetWorkshopPageOn(false));
        updateButton.onClick.AddListener(() => UpdateToggle(true));
        cancelUpdateButton.onClick.AddListener(() => UpdateToggle(false));

        presetDiplomacyAlliances.onValueChanged.AddListener(isOn => Settings.presetDiplomacyAlliances = isOn);
        presetDiplomacyPuppets.onValueChanged.AddListener(isOn => Settings.presetDiplomacyPuppets = isOn);
        presetDiplomacyWars.onValueChanged.AddListener(isOn => Settings.presetDiplomacyWars = isOn);

        createdItemsDropdown.gameObject.SetActive(false);
        cancelUpdateButton.gameObject.SetActive(false);
        // The title names the uploaded map or scenario file, so it must be a valid file name.
        itemTitleInput.GetComponent<TextValidator>().validationType = TextValidator.ValidationType.ExcludePath;

        // Subscribed per enable, like the button listeners, so OnDisable's matching unsubscribe
        // keeps one handler at most.
        SteamWorkshop.createdItemsListUpdated += BuildCreatedItemsListOptions;
    }

    private void OnDisable() {
        SteamWorkshop.createdItemsListUpdated -= BuildCreatedItemsListOptions;
        openWorkshopPageButton.onClick.RemoveListener(OpenWorkshopView);
        rulesButton.onClick.RemoveListener(ShowRules);
        // RemoveAllListeners is used where the listeners are lambdas, which RemoveListener cannot
        // match; it also drops any listener other code put on these buttons or toggles.
        cancelButton.onClick.RemoveAllListeners();
        updateButton.onClick.RemoveAllListeners();
        cancelUpdateButton.onClick.RemoveAllListeners();
        presetDiplomacyAlliances.onValueChanged.RemoveAllListeners();
        presetDiplomacyPuppets.onValueChanged.RemoveAllListeners();
        presetDiplomacyWars.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// Switches the publish form between creating a new workshop item and updating one picked from
    /// createdItemsDropdown, swapping the localized header and showing the dropdown and cancel
    /// button only while updating.
    /// </summary>
    private void UpdateToggle(bool isUpdating) {
        if (isUpdating) {
            workshopSettingsHeaderText.SetKey("menu_ws_update_item");
            // The value steps to -1 before curVal is restored so the restore is treated as a new
            // selection; ListingPage subscribes OnItemSelectionChanged to this dropdown and uses
            // it to copy that item's title, description and tags into the form.
            int curVal = createdItemsDropdown.value;
            createdItemsDropdown.value = -1;
            createdItemsDropdown.value = curVal;
        } else {
            workshopSettingsHeaderText.SetKey("menu_ws_new_item");
        }

        cancelUpdateButton.gameObject.SetActive(isUpdating);
        createdItemsDropdown.gameObject.SetActive(isUpdating);
        // The update button offers itself only in new-item mode and only when there is at least
        // one created item to update.
        updateButton.gameObject.SetActive(!isUpdating && createdItemsDropdown.options.Count > 0);
    }

    /// <summary>
    /// Handler for SteamWorkshop.createdItemsListUpdated; each call replaces the dropdown options
    /// with the titles of the given items, in the list's order.
    /// </summary>
    private void BuildCreatedItemsListOptions(List<SteamUGCDetails_t> publishedItems) {
        createdItemsDropdown.ClearOptions();
        // Runs after ClearOptions, so the option count is zero here and UpdateToggle always hides
        // the update button; the non-empty branch below shows it again.
        UpdateToggle(false);

        if (publishedItems.Count == 0) {
            // With no created items the header rect is set to height 23, and the method stops
            // before any option is added.
            workshopSettingsHeaderRect.sizeDelta = new Vector2(workshopSettingsHeaderRect.sizeDelta.x, 23);
            return;
        }

        workshopSettingsHeaderRect.sizeDelta = new Vector2(workshopSettingsHeaderRect.sizeDelta.x, 11);
        updateButton.gameObject.SetActive(true);

        createdItemsDropdown.AddOptions(publishedItems.Select(item => item.m_rgchTitle).ToList());
    }

    /// <summary>
    /// Called for every selected row. For maps the stored texture is used; for any other type the
    /// preview is generated from gameData on each call.
    /// </summary>
    public void UpdateViewWithGameData(DataCollection dataCollection) {
        Texture2D previewTexture2D;
        if (dataCollection.dataType == DataType.Map) {
            previewTexture2D = dataCollection.mapTexture;
        } else {
            // dataCollection is a save that has no image jpg, so we should generate it.
            previewTexture2D = MapUtils.MapImageFromData(dataCollection.gameData, out int _);
        }

        // Point filtering keeps each map pixel a hard-edged block when the preview is scaled up.
        previewTexture2D.filterMode
            = FilterMode.Point; // Seam lines become more apparent when we use pixel images that are high res 
        // while Seams lines might be more visible is also helps the map look pixelated and nice
        Sprite previewSprite = Sprite.Create(previewTexture2D,
            new Rect(Vector2.zero, new Vector2(previewTexture2D.width, previewTexture2D.height)), Vector2.one * 0.5f);
        // Both panels share one sprite, created with a centered pivot and covering the whole
        // texture.
        previewImage.sprite       = previewSprite;
        previewImage.preserveAspect = true;
        workshopPreview.sprite    = previewSprite;
        workshopPreview.preserveAspect = true;

        // The chained assignment also seeds the publish title with the collection's display name,
        // so publishing without editing uses that name.
        showcaseName.text = workshopShowcaseName.text = itemTitleInput.text = dataCollection.GetNameLocalizedWithGroup();
        showcaseMapSize.text = workshopMapSize.text = $"{dataCollection.GetSize().x} x {dataCollection.GetSize().y}";

        // Nation, city and time rows only make sense when gameData exists beyond a bare map, so
        // maps hide both scenario blocks and their stale text is left untouched.
        if (dataCollection.isMap()) {
            showcaseScenarioData.SetActive(false);
            workshopScenarioData.SetActive(false);
        } else {
            showcaseScenarioData.SetActive(true);
            workshopScenarioData.SetActive(true);
            showcaseMapNations.text = workshopMapNations.text = dataCollection.gameData.GetNationCount().ToString();
            showcaseMapCities.text  = workshopMapCities.text  = dataCollection.gameData.GetCityCount().ToString();
            showcaseMapTime.text    = workshopMapTime.text    = TimeFunctions.GetGameDataTimeText(dataCollection);
        }

        // Premade uses sprite 0 with a yellow tint, Custom uses sprite 1, and every other source,
        // Workshop included, uses sprite 2, all three untinted except Premade.
        mapIcon.sprite = dataCollection.dataSource == DataSource.Premade ? mapSprites[0]
            : dataCollection.dataSource == DataSource.Custom ? mapSprites[1] : mapSprites[2];
        mapIcon.color = dataCollection.dataSource == DataSource.Premade ? Color.yellow : Color.white;
        mapType.text  = dataCollection.GetTypeText();

        showcaseInfo.text = workshopShowcaseInfo.text = GetInfo(dataCollection);
        itemDescriptionInput.text = "";
        
        if (dataCollection.dataSource == DataSource.Workshop) {
            infoButton.gameObject.SetActive(true);
            // Listeners are cleared first because this method runs on every selection; without it
            // each click would open one dialog per earlier selection.
            infoButton.onClick.RemoveAllListeners();
            infoButton.onClick.AddListener(() => {
                MySingleton<ModalWindowPanel>.Instance.Show("", null, SteamWorkshop.GetLongDescription(dataCollection.workshopItemId), "ok", "", "", () => { }, null, null, true);
            });
        } else {
            infoButton.gameObject.SetActive(false);
        }

        // Restores interactivity that DisableButtons may have removed after the list emptied.
        playButton.interactable = deleteButton.interactable = editButton.interactable = openWorkshopPageButton.interactable = true;
        // Delete is offered only for Custom entries, edit for anything but saves, and the workshop
        // view only for custom maps or scenarios.
        deleteButton.gameObject.SetActive(dataCollection.dataSource == DataSource.Custom);
        editButton.gameObject.SetActive(dataCollection.dataType != DataType.Save);
        openWorkshopPageButton.gameObject.SetActive(dataCollection.dataType != DataType.Save && dataCollection.dataSource == DataSource.Custom);

        // Setting isOn raises onValueChanged, which writes the same value back into Settings, so
        // this load does not change the stored choices.
        presetDiplomacyAlliances.isOn = Settings.presetDiplomacyAlliances;
        presetDiplomacyPuppets.isOn   = Settings.presetDiplomacyPuppets;
        presetDiplomacyWars.isOn      = Settings.presetDiplomacyWars;
        // Preset diplomacy options appear only for premade scenarios; ListingPage strips the same
        // data from these collections before play.
        presetDiplomacy.SetActive(!dataCollection.isMap() && dataCollection.dataSource == DataSource.Premade);

        // Every new selection returns to the local showcase page in new-item mode, whatever the
        // workshop form showed before.
        SetWorkshopPageOn(false);
        UpdateToggle(false);
    }

    /// <summary>
    /// Builds the info text. Premade entries get an empty string. Other non-map entries get a
    /// version line, then workshop items add last-edited and creator lines from SteamWorkshop,
    /// while local maps and scenarios add their own lastEdited as MM/dd/yyyy HH:mm on a 24-hour
    /// clock. A local save therefore shows only its version line.
    /// </summary>
    private string GetInfo(DataCollection data) {
        string info = "";

        if (data.dataSource != DataSource.Premade) {
            if (!data.isMap()) {
                info += LocalizationSystem.Localize("menu_info_version") + ": " + data.gameData.version + "\n";
            }

            if (data.dataSource == DataSource.Workshop) {
                info += LocalizationSystem.Localize("menu_info_last_edited") + ": " + SteamWorkshop.GetLastEdited(data.workshopItemId);
                info += "\n" + LocalizationSystem.Localize("menu_info_creator") + ": " + SteamWorkshop.GetCreatedByUser(data.workshopItemId);
            } else if (data.dataType != DataType.Save) {
                info += LocalizationSystem.Localize("menu_info_last_edited") + ": " + data.lastEdited.ToString("MM/dd/yyyy HH:mm");
            }
        }

        return info;
    }

    private void ShowRules() {
        MySingleton<ModalWindowPanel>.Instance.Show(LocalizationSystem.Localize("menu_ws_rules_h"), workshopLogo,
            LocalizationSystem.Localize("menu_ws_rules_d"), LocalizationSystem.Localize("ok"), "", "", Utils.DoNothing, null, null, false);
    }

    /// <summary>
    /// Opens the workshop view at once if the rules were accepted before; otherwise the rules
    /// dialog must be accepted first.
    /// </summary>
    private void OpenWorkshopView() {
        if (Settings.workshopRulesAccepted) {
            SetWorkshopPageOn(true);
        } else {
            MySingleton<ModalWindowPanel>.Instance.Show(LocalizationSystem.Localize("menu_ws_rules_h"),
                workshopLogo,
                LocalizationSystem.Localize("menu_ws_rules_d"),
                LocalizationSystem.Localize("menu_ws_rules_accept"),
                LocalizationSystem.Localize("cancel"),
                "",
                () => {
                    // Acceptance is kept both in Settings for this session and in PlayerPrefs as
                    // 1, so later sessions skip the dialog.
                    Settings.workshopRulesAccepted = true;
                    PlayerPrefs.SetInt("workshopRulesAccepted", Convert.ToInt32(true));
                    SetWorkshopPageOn(true);
                }, null, null, false);
        }
    }

    /// <summary>
    /// The local showcase page and the two workshop pages are never shown together.
    /// </summary>
    public void SetWorkshopPageOn(bool workshopPageOn) {
        showcasePage.SetActive(!workshopPageOn);
        workshopShowcasePage.SetActive(workshopPageOn);
        workshopPublishPage.SetActive(workshopPageOn);
    }

    /// <summary>
    /// Makes the four action buttons non-interactive while leaving them visible; the next
    /// UpdateViewWithGameData turns them back on.
    /// </summary>
    internal void DisableButtons() {
        playButton.interactable = deleteButton.interactable = editButton.interactable = openWorkshopPageButton.interactable = false;
    }
}
