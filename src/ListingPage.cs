/*
 * Base for a menu page that lists DataCollection entries and hands the selected one to a
 * DataShowcase. A subclass fills dataCollections and overrides the empty virtual hooks; CreateRows
 * then builds one toggle row per entry matching the search text, adds group header rows and links
 * rows to their neighbours. Turning a row's toggle on stores it in selectedRow and refreshes the
 * showcase, while play and edit prepare selectedRow's collection before it is handed on.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ListingPage : MonoBehaviour {
    public enum ListType {
        Maps,
        Saves,
        Scenarios
    }

    [Header("Base Listing Page Info")]
    public ListType listType;
    
    [SerializeField] protected GameObject mapRowPrefab;
    [SerializeField] protected GameObject mapRowSmall;
    [SerializeField] protected GameObject mapRowHeader;

    [Header("List contents")]
    [SerializeField] protected TextLocalizer headerText;
    [SerializeField] protected TMP_InputField searchField;
    [SerializeField] protected ToggleGroup toggleGroup;
    [SerializeField] protected RectTransform listRect;
    [SerializeField] protected Transform listContent;
    [SerializeField] protected DataShowcase showcase;
    [SerializeField] protected Button createNewMapButton;
    [SerializeField] protected Button workshopNotification;
    [SerializeField] protected TooltipTrigger infoBubble;
    [SerializeField] protected LoadingBall loadingBall;

    protected List<DataCollection> dataCollections;
    protected MenuListRow selectedRow;

    /// <summary>
    /// Empty by default so each subclass implements only the actions its page offers.
    /// </summary>
    protected virtual void SetupUIComponents()             { }
    protected virtual void CreateNewItem()                 { }
    protected virtual void DeleteItem()                    { }
    protected virtual void RenameItem()                    { }
    protected virtual void ApplyTags(string tagsList)      { }
    protected virtual void PublishToWorkshop()             { }
    protected virtual void DisplayDefaultWorkshopItemInfo(){ }

    protected virtual void Start() {
        // Runs before any listener is attached; a subclass may start loading its data here.
        SetupUIComponents();

        showcase.playButton.onClick.AddListener(PlayItem);
        showcase.editButton.onClick.AddListener(EditItem);
        showcase.deleteButton.onClick.AddListener(DeleteItem);
        showcase.publishButton.onClick.AddListener(PublishToWorkshop);
        showcase.createdItemsDropdown.onValueChanged.AddListener(OnItemSelectionChanged);
        
        searchField.onValueChanged.AddListener(OnSearch);
        createNewMapButton.onClick.AddListener(CreateNewItem);
        
        // Clicking the info bubble copies the persistent data folder path to the clipboard, and
        // its tooltip shows the same path.
        infoBubble.GetComponent<Button>().onClick.AddListener(() => {
            GUIUtility.systemCopyBuffer = Application.persistentDataPath;
        });

        infoBubble.SetLocParameters(null, "menu_data_folder_tooltip", Application.persistentDataPath);
    }

    protected void OnSearch(string searchText) {
        // A cyan field shows a filter is active; whitespace-only text counts as no filter.
        searchField.GetComponent<Image>().color = searchText.Trim().Length > 0 ? Color.cyan : Color.white;
            
        CreateRows();
        SelectFirst();
    }

    /// <summary>
    /// Rebuilds every row from dataCollections. Entries whose localized name lacks the trimmed
    /// search text, ignoring case, are skipped. A header row is inserted whenever a non-empty group
    /// differs from the previous entry's group, and grouped entries use the small row prefab.
    /// </summary>
    protected void CreateRows() {
        MenuListRow previousRow        = null;
        string      previousCollection = "";
        
        foreach (Transform child in listContent) {
            // Destroyed rows stay until the end of the frame; hidden, SelectFirst skips them.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        foreach (var collection in dataCollections) {
            if (searchField.text.Trim().Length > 0 &&
                !collection.GetNameLocalizedWithGroup().Contains(searchField.text.Trim(), StringComparison.OrdinalIgnoreCase)) {
                continue;
            }
            
            MenuListRow currentRow;

            if (!string.IsNullOrEmpty(collection.group)) {
                if (collection.group != previousCollection) {
                    GameObject separator = Instantiate(mapRowHeader, listContent);
                    separator.GetComponentInChildren<TextLocalizer>().SetKey(collection.group);
                }
                currentRow = Instantiate(mapRowSmall, listContent).GetComponent<MenuListRow>();
            } else {
                currentRow = Instantiate(mapRowPrefab, listContent).GetComponent<MenuListRow>();
            }

            currentRow.Init(collection);
            // Updated for ungrouped entries too, so a group that reappears after an ungrouped
            // entry gets a fresh header; groups A, A, B give a header A, two rows, a header B and
            // one row.
            previousCollection = collection.group;

            // Only rows are linked, never headers, so previous and next skip across group headers.
            if (previousRow != null) {
                currentRow.previous = previousRow;
                previousRow.GetComponent<MenuListRow>().next = currentRow;
            }
            
            previousRow = currentRow;
            // currentRow is declared inside the loop, so each lambda captures its own row.
            currentRow.selfToggle.onValueChanged.AddListener(isOn => { DisplayRow(isOn, currentRow); });
            currentRow.selfToggle.group = toggleGroup;
        }
    }

    void DisplayRow(bool isOn, MenuListRow current) {
        // A toggle group also reports the toggle that switched off; only the newly selected row
        // updates the showcase.
        if (!isOn) { return; }
            
        selectedRow = current;
        showcase.UpdateViewWithGameData(current.collection);
    }

    public void SelectFirst() {
        // Normalized position 1 scrolls the list to its top.
        toggleGroup.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            
        var firstRow = listContent.GetComponentInChildren<Toggle>();

        if (firstRow != null) {
            // Turning the toggle off and back on raises onValueChanged with true even if it was
            // already on, so the showcase is refreshed after every rebuild.
            firstRow.isOn = false;
            firstRow.isOn = true;
        }
    }

    void PlayItem() {
        SetupFileToBePlayed();
        // Maps start as an empty map, saves as a save, and scenarios fall to the default case.
        Settings.initState = listType switch {
            ListType.Maps     => SimStartState.PlayEmptyMap,
            ListType.Saves    => SimStartState.PlaySave,
            _                 => SimStartState.PlayScenario
        };
        // Build index 1 is the scene loaded for play.
        MySingleton<FadeCanvas>.Instance.FadeToScene(1);
    }

    protected virtual void EditItem() {
        SetupFileToBePlayed();
    }

    /// <summary>
    /// Requires a selected row. Localization, flags and diplomacy cleanup are applied to the
    /// collection before it is registered as the one to play, so the next scene receives the
    /// prepared data.
    /// </summary>
    void SetupFileToBePlayed() {
        if (selectedRow.collection.dataSource == DataSource.Premade) {
            selectedRow.collection.gameData?.ApplyChineseLoc(); //this will help Chinese map files import properly
        }

            
        selectedRow.collection.ApplyLocalizationToDataCollection();
            
        MySingletonPersistent<PersistentDataManager>.Instance.LoadFlagsForCollection(selectedRow.collection);
            
        if (!selectedRow.collection.isMap() && selectedRow.collection.dataSource == DataSource.Premade) {
            selectedRow.collection.gameData.CleanPresetDiplomacy();
        }

        MySingletonPersistent<PersistentDataManager>.Instance.SetCollectionToBePlayed(selectedRow.collection);
    }

    /// <summary>
    /// The index is used directly on publishedWorkshopItems, so the dropdown's options must be in
    /// that list's order.
    /// </summary>
    void OnItemSelectionChanged(int index) {
        showcase.itemTitleInput.text = SteamWorkshop.publishedWorkshopItems[index].m_rgchTitle;
        showcase.itemDescriptionInput.text = SteamWorkshop.publishedWorkshopItems[index].m_rgchDescription;

        ApplyTags(SteamWorkshop.publishedWorkshopItems[index].m_rgchTags);
    }
}
