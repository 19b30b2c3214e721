/*
 * A Unity panel for browsing flag packs, previewing one flag, copying it into the painter, and
 * editing custom packs. Packs come from bundled resources, from folders under FLAGGROUP_PATH, or
 * from downloaded workshop items. Each pack is one sprite-sheet texture of fixed-size cells plus a
 * list of names whose order matches the cell order. Edits are staged on the FlagGroup: new flags
 * in addedNames/addedFlags, removals in deletedNames, and overwrites of saved flags written
 * straight into groupTexture. Only SaveGroup writes the staged edits to disk, and RevertChanges
 * reloads the saved PNG. Initialize must run before anything is shown, because it builds the pack
 * list and the defaultFlag texture that the preview and ApplyFlag use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalFlagDefaultFlags : MonoBehaviour
{
    bool flagGroupsLoaded;
    /// <summary>
    /// Packs in load order: premade, then custom folders, then workshop items; NewGroup appends.
    /// The group toggles are created in the same order.
    /// </summary>
    List<FlagGroup> flagGroups;
    /// <summary>
    /// Set only by SelectGroup. Every pack button handler and CheckButtonStates act on this group.
    /// </summary>
    FlagGroup selectedGroup;
    /// <summary>
    /// Name of the flag last picked in the list. SelectGroup resets it to null, so RemoveFlag does
    /// nothing until a flag in the current pack is picked.
    /// </summary>
    string selectedName;    

    [SerializeField] ModalFlagPainter painter;
    [SerializeField] GameObject leftPanel, rightPanel;

    [Header("Flag Pack UI")]
    [SerializeField] Transform groupListContent;
    [SerializeField] GameObject groupTogglePrefab;
    [SerializeField] ToggleGroup groupToggleGroup;
    [SerializeField] TextMeshProUGUI selectedGroupTitle;
    [SerializeField] TextMeshProUGUI flagCountText;
    [SerializeField] TextMeshProUGUI unsavedChangesText;
    [SerializeField] Button toggleViewBtn, addFlagBtn, removeFlagBtn, saveGroupBtn, revertChangesBtn, deleteGroupBtn, newGroupBtn, shareGroupBtn;

    [Header("Flag List UI")]
    [SerializeField] Texture2D emptyFlag;
    [SerializeField] Image previewImage;
    [SerializeField] Button applyFlagButton;
    [SerializeField] TMP_InputField search;
    [SerializeField] Transform flagListContent;    
    [SerializeField] GameObject flagTogglePrefab;
    [SerializeField] ToggleGroup flagToggleGroup;

    string textFilter;
    /// <summary>
    /// The one preview texture. SelectDefaultFlag overwrites its pixels in place, the preview
    /// sprite shows them, and ApplyFlag hands the same texture to the painter.
    /// </summary>
    Texture2D defaultFlag;

    /// <summary>
    /// Raised with (name, edited, deleted): edited when AddFlag overwrites an existing name,
    /// deleted when RemoveFlag marks a name. Because it is static, listeners can subscribe without
    /// a reference to this panel.
    /// </summary>
    public static Action<string, bool, bool> onFlagEditedOrDeleted;
    public void OnFlagEditedOrDeleted(string name, bool edited, bool deleted) => onFlagEditedOrDeleted?.Invoke(name, edited, deleted);

    void Start()
	{
        toggleViewBtn.onClick.AddListener(DisplayToggle);
        search.onValueChanged.AddListener(OnSearchInput);
        applyFlagButton.onClick.AddListener(ApplyFlag);
        addFlagBtn.onClick.AddListener(AddFlag);
        removeFlagBtn.onClick.AddListener(RemoveFlag);
        saveGroupBtn.onClick.AddListener(SaveGroup);
        revertChangesBtn.onClick.AddListener(RevertChanges);
        deleteGroupBtn.onClick.AddListener(DeleteGroup);
        newGroupBtn.onClick.AddListener(NewGroup);
        shareGroupBtn.onClick.AddListener(ShareGroup);
    }

    /// <summary>
    /// Drops every staged edit by reloading the PNG from disk. This also undoes overwrites that
    /// AddFlag wrote into groupTexture. flagNames needs no reset because only SaveGroup changes it.
    /// The file must exist, and the revert button is enabled only when savedLocally is set.
    /// </summary>
    void RevertChanges()
    {
        byte[] savedTextureBytes = File.ReadAllBytes(Path.Combine(Constants.FLAGGROUP_PATH, selectedGroup.groupName, "flagPack.png"));
        // 1x1 placeholder; LoadImage resizes it to the dimensions of the PNG.
        var recoveredTexture = new Texture2D(1, 1);
        recoveredTexture.LoadImage(savedTextureBytes);

        selectedGroup.groupTexture = recoveredTexture;
        selectedGroup.addedNames.Clear();
        selectedGroup.addedFlags.Clear();
        selectedGroup.deletedNames.Clear();
        selectedGroup.UnsavedChanges(false);

        //Redraw all childrens in flagListContent with saved state
        SelectGroup(selectedGroup);
    }        

    public void Initialize()
    {
        // Packs are loaded only once, but the preview texture is rebuilt on every call, the last
        // one and its sprite released first.
        if (!flagGroupsLoaded)
        {
            LoadFlagGroups();
            flagGroupsLoaded = true;
        }
        // Releases the previous preview sprite and texture before creating new ones.
        if (defaultFlag) { Destroy(previewImage.sprite); Destroy(defaultFlag); }
        // Point filtering keeps the small flag's pixels hard-edged when scaled up in the preview.
        defaultFlag = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
        // emptyFlag must have exactly FLAG_WIDTH × FLAG_HEIGHT pixels, because SetPixels with a
        // whole array needs a matching count.
        defaultFlag.SetPixels(emptyFlag.GetPixels());
        defaultFlag.Apply();
        previewImage.sprite = Sprite.Create(defaultFlag, new Rect(0, 0, defaultFlag.width, defaultFlag.height), Vector2.zero);
        // Tint shown while no flag is chosen; SelectDefaultFlag switches it to white.
        previewImage.color = Constants.EMPTY_FLAG_COLOR;
    }

    public void Display(bool turnOn)
    {
        leftPanel.SetActive(turnOn);
        rightPanel.SetActive(turnOn);
        // Adding flags is possible only while the panels are visible and the pack is custom.
        addFlagBtn.interactable = turnOn && selectedGroup.IsCustom();
    }

    public void DisplayToggle()
    {
        leftPanel.SetActive(!leftPanel.activeSelf);
        rightPanel.SetActive(!rightPanel.activeSelf);
        // Reads the panel state after the flip, so the button follows the new visibility.
        addFlagBtn.interactable = leftPanel.activeSelf && selectedGroup.IsCustom();
    }

    /// <summary>
    /// Recomputes button states and labels from the selected group; called after every change to
    /// it. Save needs a custom pack with pending changes and at least one flag left. Revert also
    /// needs an earlier save to reload. Share needs no pending changes, because it copies the files
    /// already on disk.
    /// </summary>
    void CheckButtonStates()
    {
        saveGroupBtn.interactable = selectedGroup.IsCustom() & selectedGroup.unsavedChanges & selectedGroup.HasAtLeast1Flag();
        revertChangesBtn.interactable = selectedGroup.IsCustom() & selectedGroup.unsavedChanges & selectedGroup.savedLocally;

        deleteGroupBtn.interactable = selectedGroup.IsCustom();
        shareGroupBtn.interactable = selectedGroup.IsCustom() && !selectedGroup.unsavedChanges && selectedGroup.savedLocally;

        addFlagBtn.interactable = selectedGroup.IsCustom();
        removeFlagBtn.interactable = selectedGroup.IsCustom();

        flagCountText.text = LocalizationSystem.Localize("fl_flag_count") + ": " + selectedGroup.FlagCount();
        // The label checks in this order: premade first, then workshop, and only for custom packs
        // the unsaved state.
        unsavedChangesText.text = selectedGroup.dataSource == DataSource.Premade ? LocalizationSystem.Localize("fl_default_flag_pack") : 
                                    (selectedGroup.dataSource == DataSource.Workshop ? LocalizationSystem.Localize("fl_workshop_item") : 
                                        (selectedGroup.unsavedChanges ? LocalizationSystem.Localize("fl_unsaved_changes") : LocalizationSystem.Localize("fl_all_changes_saved")));
    }
    void NewGroup()
    {
        // Duplicate names are checked only among custom packs, so a custom pack can share a name
        // with a premade or workshop one. The folder on disk is keyed by this name.
        MySingleton<ModalInputPanel>.Instance.ShowLoc("fl_create_pack_h", "fl_create_pack_d", "", 3, (name) =>
        {
            if (flagGroups.Where(group => group.dataSource == DataSource.Custom && group.groupName == name).Count() > 0)
            {
                MySingleton<ModalAlertPanel>.Instance.ShowLoc("fl_create_pack_error", "", true, 2);
                return;                
            }

            // Starts unsaved with no folder on disk; nothing is written until SaveGroup.
            FlagGroup newGroup = new FlagGroup
            {
                groupName = name,
                unsavedChanges = true,
                dataSource = DataSource.Custom
            };

            GameObject newgroup = Instantiate(groupTogglePrefab, groupListContent);
            newgroup.GetComponentInChildren<TextMeshProUGUI>().text = newGroup.groupName;
            newgroup.GetComponent<Toggle>().group = groupToggleGroup;
            newgroup.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
            {
                if (isOn) SelectGroup(newGroup);
            });
            // The listener is attached first, so turning the toggle on immediately runs
            // SelectGroup and makes the new pack current.
            newgroup.GetComponent<Toggle>().isOn = true;
            newgroup.GetComponent<FlagToggle>().SetupGroupToggle(newGroup);
            flagGroups.Add(newGroup);
        }, TextValidator.ValidationType.ExcludePath);        
    }

    /// <summary>
    /// Writes the surviving flags into a freshly packed texture and names file, then makes that the
    /// group's saved state.
    /// </summary>
    void SaveGroup()
    {
        int numFlags = selectedGroup.FlagCount();
        // Nothing is written for a pack whose flags have all been removed.
        if (numFlags < 1) 
            return;

        if (selectedGroup.FlagCount() >= 1000) 
        {
            MySingleton<ModalAlertPanel>.Instance.Show("Failed to save!", "Over 1000 flags found.", true, 2);
            return;
        }

        // The canvas is sized for the surviving count, not for the original cell count.
        Texture2D flagBuffer = GetNewFlagCanvas(numFlags);
        List<string> savedFlagNames = new List<string>();

        // index is the destination cell and i is the source cell. Deleted flags are skipped, so
        // later ones shift down. Example: flagNames A,B,C with B deleted and D added gives A→0, C
        // from cell 2→1, D→2, and the names file A,C,D.
        int index = 0;
        for (int i = 0; i < selectedGroup.flagNames.Count; i++)
        {
            var flagName = selectedGroup.flagNames[i];
            if (!selectedGroup.deletedNames.Contains(flagName))
            {
                // Reads from the live groupTexture, so in-place overwrites made by AddFlag are
                // carried into the save.
                PutFlagToCanvasAtIndex(index, GetFlagColorsAtIndex(i, selectedGroup.groupTexture), flagBuffer);
                savedFlagNames.Add(flagName);
                index++;
            }
        }
        // Added flags follow the saved ones in the order they were added, matching their order in
        // addedNames.
        for (int i = 0; i < selectedGroup.addedNames.Count; i++)
        {
            var flagName = selectedGroup.addedNames[i];
            if (!selectedGroup.deletedNames.Contains(flagName))
            {
                PutFlagToCanvasAtIndex(index, selectedGroup.addedFlags[i].GetPixels(), flagBuffer);
                savedFlagNames.Add(flagName);
                index++;
            }
        }

        // Commits the SetPixels writes before the texture is encoded and becomes the group's
        // texture.
        flagBuffer.Apply();

        //Save
        try
        {
            string path = Path.Combine(Constants.FLAGGROUP_PATH, selectedGroup.groupName); 
            Directory.CreateDirectory(path);
            File.WriteAllBytes(Path.Combine(path, "flagPack.png"), flagBuffer.EncodeToPNG());
            // Line order in the names file is the cell order; LoadFlagGroups and the index lookups
            // depend on it.
            File.WriteAllLines(Path.Combine(path, "flagPackNames.txt"), savedFlagNames);

            //Clean up and update group
            MySingleton<ModalAlertPanel>.Instance.ShowLoc("save_successful", "", false, 2);
            // The group is updated only after both files are written. If writing throws, the catch
            // leaves all staged edits in place.
            selectedGroup.flagNames = savedFlagNames;
            selectedGroup.groupTexture = flagBuffer;
            selectedGroup.addedNames.Clear();
            selectedGroup.addedFlags.Clear();
            selectedGroup.deletedNames.Clear();
            selectedGroup.savedLocally = true;
            selectedGroup.UnsavedChanges(false);

            //Redraw all childrens in flagListContent with saved state
            SelectGroup(selectedGroup);
        }
        catch
        {
            MySingleton<ModalAlertPanel>.Instance.ShowLoc("save_failed", "error_occured", true, 2);
        }
    }

    void DeleteGroup()
    {
        // After confirmation, a pack with a folder on disk has the folder deleted. A pack without
        // one is dropped only if it has no saved flags, which covers a new, never-saved pack; any
        // flags added to it are discarded with it.
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("fl_delete_pack", "cant_be_undone", () =>
        {
            if (Directory.Exists(Path.Combine(Constants.FLAGGROUP_PATH, selectedGroup.groupName)))
            {
                try
                {
                    //Delete in FlagGroup
                    Directory.Delete(Path.Combine(Constants.FLAGGROUP_PATH, selectedGroup.groupName), true);
                    MySingleton<ModalAlertPanel>.Instance.ShowLoc("deletion_successful", "", false, 2);
                    flagGroups.Remove(selectedGroup);
                    // Raises onGroupDeleted so subscribers, such as the pack's toggle, can react.
                    selectedGroup.GroupDeleted();
                }
                catch
                {
                    MySingleton<ModalAlertPanel>.Instance.ShowLoc("deletion_failed", "", true, 2);
                }
            }
            else if (selectedGroup.flagNames.Count == 0)
            {//New pack, not yet saved, but contains empty names
                MySingleton<ModalAlertPanel>.Instance.ShowLoc("deletion_successful", "", false, 2);
                flagGroups.Remove(selectedGroup);
                selectedGroup.GroupDeleted();
            }
        });
    }

    void ShareGroup()
    {
        // Copies the saved pack files, not staged edits, into a freshly emptied delivery folder,
        // then submits it.
        MySingleton<ModalWorkshopShare>.Instance.Show(selectedGroup.groupName, (item, updatedItemIndex) =>
        {
            if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH))
                Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH, true);
            if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH_OLD))
                Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH_OLD, true);

            Directory.CreateDirectory(Constants.WORKSHOP_DELIVERY_PATH);
            // The PNG is renamed to the item title. LoadFlagGroups takes a workshop pack's name
            // from this file name.
            File.Copy(Path.Combine(Constants.FLAGGROUP_PATH, selectedGroup.groupName, "flagPack.png"), Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, item.itemTitle + ".png"), true);
            File.Copy(Path.Combine(Constants.FLAGGROUP_PATH, selectedGroup.groupName, "flagPackNames.txt"), Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, "flagPackNames.txt"), true);

            // A negative index means a new item; only new items get the flag count appended to the
            // description.
            bool isUpdate = updatedItemIndex >= 0;
                if (!isUpdate)
                    item.itemDescription += $"\n\nNumber of Flags: {selectedGroup.FlagCount()}";

            SteamWorkshop.SubmitToWorkshop(item, isUpdate, updatedItemIndex);
        });
    }

    /// <summary>
    /// Cells are stacked column-first: FLAGS_IN_FILE_COLUMN flags go upward in one column, then the
    /// next column to the right. Unity's y runs from the bottom, so index 0 is the bottom-left
    /// cell. Example: with 10 per column, index 23 gives x = 2·FLAG_WIDTH and y = 3·FLAG_HEIGHT.
    /// </summary>
    Color[] GetFlagColorsAtIndex(int index, Texture2D flagCanvas)
    {
        int x = Mathf.FloorToInt((float)index / Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_WIDTH;
        int y = (index % Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_HEIGHT;

        return flagCanvas.GetPixels(x, y, Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
    }

    void PutFlagToCanvasAtIndex(int index, Color[] colors, Texture2D flagCanvas)
    {
        // Integer division gives the same column as FloorToInt in GetFlagColorsAtIndex for
        // non-negative indices.
        int x = (index / Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_WIDTH;
        int y = (index % Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_HEIGHT;

        // colors must hold exactly FLAG_WIDTH × FLAG_HEIGHT entries.
        flagCanvas.SetPixels(x, y, Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT, colors);
    }

    /// <summary>
    /// Columns are rounded up and height is capped at one full column. Example with 10 per column:
    /// 23 flags gives 3 columns, 10 cells high; 4 flags gives 1 column, 4 cells high. Unused cells
    /// in the last column keep the texture's initial content.
    /// </summary>
    Texture2D GetNewFlagCanvas(int flagCount)
    {
        int textureWidth = Mathf.CeilToInt((float)flagCount / Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_WIDTH;
        int textureHeight = Mathf.Min(flagCount, Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_HEIGHT;

        return new Texture2D(textureWidth, textureHeight);
    }

    void AddFlag()
    {
        MySingleton<ModalInputPanel>.Instance.ShowLoc("fl_add_flag_to_pack_h", "fl_add_flag_to_pack_d", "", 1, (name) =>
        {
            // An existing name is overwritten rather than duplicated. Re-adding a name marked
            // deleted also removes that mark, so FlagCount counts it again.
            if (selectedGroup.flagNames.Contains(name) || selectedGroup.addedNames.Contains(name))
            {//If such flag exists
             //OverwriteFlag

                if (selectedGroup.deletedNames.Contains(name))
                {//Undo delete, remove marker flag changes at index
                    selectedGroup.deletedNames.Remove(name);
                }
                if (selectedGroup.flagNames.Contains(name))
                {//overwrite pixel in group texture
                    int index = selectedGroup.flagNames.IndexOf(name);
                    // A name's position in flagNames is its cell index in groupTexture, so the
                    // saved flag's cell is painted over directly.
                    PutFlagToCanvasAtIndex(index, painter.GetFlagColors(), selectedGroup.groupTexture);
                    OnFlagEditedOrDeleted(name, true, false);
                    selectedGroup.UnsavedChanges(true);
                    CheckButtonStates();
                }
                else if (selectedGroup.addedNames.Contains(name))
                {//Overwrite pixel in added texture
                    int index = selectedGroup.addedNames.IndexOf(name);
                    // An added flag has its own texture in addedFlags at the same index as its
                    // name in addedNames.
                    selectedGroup.addedFlags[index].SetPixels(painter.GetFlagColors());
                    selectedGroup.addedFlags[index].Apply();
                    OnFlagEditedOrDeleted(name, true, false);
                }
            }
            else
            {//Add new flag
                // A new flag gets its own texture and stays out of the pack texture until
                // SaveGroup packs it in.
                Texture2D newFlag = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
                newFlag.SetPixels(painter.GetFlagColors());
                newFlag.Apply();

                selectedGroup.addedNames.Add(name);
                selectedGroup.addedFlags.Add(newFlag);
                selectedGroup.UnsavedChanges(true);

                CheckButtonStates();

                //Create new flagtoggle 
                GameObject newflag = Instantiate(flagTogglePrefab, flagListContent);
                // A per-call copy gives each toggle's listener its own name.
                string nameCopy = name;
                newflag.GetComponentInChildren<TextMeshProUGUI>().text = nameCopy;
                newflag.GetComponent<Toggle>().group = flagToggleGroup;
                newflag.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
                {
                    if (isOn) SelectDefaultFlag(nameCopy);
                });
                // Marked as an added flag and not deleted, the same flags SelectGroup computes for
                // added names.
                newflag.GetComponent<FlagToggle>().SetupFlagToggle(nameCopy, true, false);
            }
        }, TextValidator.ValidationType.ExcludePath);
    }

    /// <summary>
    /// Removal only marks the name. Its cell and list entry stay until SaveGroup compacts them, and
    /// the toggle is informed through onFlagEditedOrDeleted.
    /// </summary>
    void RemoveFlag()
    {
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("fl_remove_flag_from_pack", "are_you_sure", () =>
        {
            // The name is recorded only once, because FlagCount subtracts one for every entry in
            // deletedNames; with no flag picked in this pack there is nothing to remove.
            if (selectedName == null)
                return;
            if (!selectedGroup.deletedNames.Contains(selectedName))
                selectedGroup.deletedNames.Add(selectedName);
            selectedGroup.UnsavedChanges(true);
            CheckButtonStates();
            OnFlagEditedOrDeleted(selectedName, false, true);
        });
    }

    void ApplyFlag()
    {
        // Before any flag is picked, this passes the copy of emptyFlag made by Initialize.
        painter.OverrideFlag(defaultFlag);
    }

    /// <summary>
    /// Builds flagGroups from the three sources and replaces every group toggle. No toggle is
    /// turned on here, so no group is selected until the user picks one.
    /// </summary>
    void LoadFlagGroups()
    {
        //Create groups and toggle them
        SteamWorkshop.LoadCreatedItems();

        flagGroups = new List<FlagGroup>();

        // Default Flag Packs
        SO_DefaultFlagPacks defaultFlagPacks = Resources.Load<SO_DefaultFlagPacks>("FlagPacks/Default Flag Packs");
        foreach (var pack in defaultFlagPacks.flagPacks)
        {
            var defaultGroup = new FlagGroup
            {
                flagNames = pack.flagNames.text.Split("\n", StringSplitOptions.RemoveEmptyEntries).Select(name => LocalizationSystem.Localize(name.Trim())).ToList(),
                groupName = LocalizationSystem.Localize(pack.packName),
                groupTexture = pack.flagCanvas,
                dataSource = DataSource.Premade
            };
            defaultGroup.groupTexture.name = "flagGroupTexture " + defaultGroup.groupName;
            flagGroups.Add(defaultGroup);
        }

        //Create custom created flag packs
        if (!Directory.Exists(Constants.FLAGGROUP_PATH))
            Directory.CreateDirectory(Constants.FLAGGROUP_PATH);

        foreach (var flagPackReadPath in Directory.GetDirectories(Constants.FLAGGROUP_PATH))
        {
            // Folders without both files are skipped.
            if (File.Exists(Path.Combine(flagPackReadPath, "flagPack.png")) && File.Exists(Path.Combine(flagPackReadPath, "flagPackNames.txt")))
            {
                //Contains 2 necessary files, for a flag group, can process
                var newGroup = new FlagGroup
                {
                    groupName = Path.GetFileName(flagPackReadPath)
                };

                byte[] flagTextureBytes = File.ReadAllBytes(Path.Combine(flagPackReadPath, "flagPack.png"));
                var flagTexture = new Texture2D(1, 1);
                flagTexture.name = "flagGroupTexture " + newGroup.groupName;
                flagTexture.LoadImage(flagTextureBytes);
                newGroup.groupTexture = flagTexture;

                string[] txtLines = File.ReadAllLines(Path.Combine(flagPackReadPath, "flagPackNames.txt"));
                newGroup.flagNames = txtLines.ToList();

                newGroup.dataSource = DataSource.Custom;
                newGroup.savedLocally = true;
                flagGroups.Add(newGroup);
            }
        }

        //Create workshop flag packs
        foreach (var itemDeliveryPath in SteamWorkshop.GetDownloadedItemPaths(DataType.FlagPack))
        {
            var newGroup = new FlagGroup();
            // The first PNG in the item folder is taken as the pack texture, and its file name
            // becomes the group name.
            string flagPackReadPath = Directory.GetFiles(itemDeliveryPath, "*.png")[0];

            newGroup.groupName = Path.GetFileNameWithoutExtension(flagPackReadPath);

            byte[] flagTextureBytes = File.ReadAllBytes(flagPackReadPath);
            var flagTexture = new Texture2D(1, 1);
            flagTexture.name = "flagGroupTexture " + newGroup.groupName;
            flagTexture.LoadImage(flagTextureBytes);
            newGroup.groupTexture = flagTexture;

            string[] txtLines = File.ReadAllLines(Path.Combine(itemDeliveryPath, "flagPackNames.txt"));
            newGroup.flagNames = txtLines.ToList();

            newGroup.dataSource = DataSource.Workshop;
            newGroup.savedLocally = true;
            flagGroups.Add(newGroup);
        }

        //Delete all group toggles
        for (int i = groupListContent.childCount - 1; i >= 0; i--)
            Destroy(groupListContent.GetChild(i).gameObject);

        //Instantiate group toggles to replace them
        foreach (var group in flagGroups)
        {
            GameObject newgroup = Instantiate(groupTogglePrefab, groupListContent);
            // A per-group copy for the listener's closure.
            FlagGroup groupCopy = group;
            newgroup.GetComponentInChildren<TextMeshProUGUI>().text = group.groupName;
            newgroup.GetComponent<Toggle>().group = groupToggleGroup;
            newgroup.GetComponent<Toggle>().onValueChanged.AddListener((isOn) => 
            {
                if (isOn) SelectGroup(groupCopy);
            });
            newgroup.GetComponent<FlagToggle>().SetupGroupToggle(groupCopy);
        }
    }

    /// <summary>
    /// Rebuilds the flag list: saved names sorted alphabetically, then added names in the order
    /// they were added. Sorting does not break cell lookup, because SelectDefaultFlag finds cells
    /// by name. Deleted names stay listed and are only marked.
    /// </summary>
    void SelectGroup(FlagGroup group)
    {//Create flag toggles for all flags in group
        selectedGroup = group;
        selectedName = null;

        //remove all old children in flagListContent
        for (int i = flagListContent.childCount - 1; i >= 0; i--)
            Destroy(flagListContent.GetChild(i).gameObject);

        //Instantiate flag toggles based on flags in selectedGroup
        string[] sortedFlaglist = group.flagNames.OrderBy(name => name).Concat(group.addedNames).ToArray();

        int orderNum = 0;
        foreach (var flag in sortedFlaglist)
        {            
            //Create new flagtoggle 
            GameObject newflag = Instantiate(flagTogglePrefab, flagListContent);
            string nameCopy = flag;
            newflag.GetComponentInChildren<TextMeshProUGUI>().text = nameCopy;
            newflag.GetComponent<Toggle>().group = flagToggleGroup;
            newflag.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
            {
                if (isOn) SelectDefaultFlag(nameCopy);
            });
            // Positions past flagNames.Count - 1 are added flags. Example: 3 saved and 2 added
            // give positions 0–2 marked saved and 3–4 marked added.
            newflag.GetComponent<FlagToggle>().SetupFlagToggle(nameCopy, orderNum > group.flagNames.Count - 1, group.deletedNames.Contains(nameCopy));
            orderNum++;
        }
        selectedGroupTitle.text = group.groupName;
        CheckButtonStates();
    }

    /// <summary>
    /// Copies the named flag into the preview texture and records it for RemoveFlag. flagNames is
    /// searched first, and only on a miss is addedNames searched.
    /// </summary>
    void SelectDefaultFlag(string name)
    {
        int index = selectedGroup.flagNames.FindIndex(n => n == name);
        if (index < 0)
        {
            int indexAdded = selectedGroup.addedNames.FindIndex(n => n == name);
            defaultFlag.SetPixels(selectedGroup.addedFlags[indexAdded].GetPixels());
        }
        else
        {
            // Same column-first mapping as GetFlagColorsAtIndex.
            int x = (int)Mathf.Floor((float)index / Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_WIDTH;
            int y = (index % Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_HEIGHT;
            Color[] pixels = selectedGroup.groupTexture.GetPixels(x, y, Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
            defaultFlag.SetPixels(pixels);
        }

        // Uploads the new pixels so the existing preview sprite shows them without being
        // recreated.
        defaultFlag.Apply();
        previewImage.color = Color.white;
        selectedName = name;
    }

    void OnSearchInput(string filter)
    {
        // The match is a case-insensitive substring of each toggle's label. An empty or all-space
        // filter shows every flag.
        textFilter = filter.Trim();
        for (int i = 0; i < flagListContent.childCount; i++)
        {
            var child = flagListContent.GetChild(i);
            if ((textFilter.Length < 1)
              || child.GetComponentInChildren<TextMeshProUGUI>().text.Contains(textFilter, StringComparison.OrdinalIgnoreCase))
                child.gameObject.SetActive(true);
            else
                child.gameObject.SetActive(false);
        }
    }
}

/// <summary>
/// One pack's data. flagNames and groupTexture are the saved state; addedNames/addedFlags (parallel
/// by index) and deletedNames are staged edits until SaveGroup.
/// </summary>
public class FlagGroup
{
    public string groupName;
    public List<string> flagNames;
    public Texture2D groupTexture;
    public DataSource dataSource;
    /// <summary>
    /// Assigning the field directly, as NewGroup's initializer does, does not raise
    /// unsavedChangesStateChanged; UnsavedChanges does.
    /// </summary>
    public bool unsavedChanges;
    /// <summary>
    /// True once the pack's files exist in a local folder; set for custom and workshop packs, left
    /// false for premade and new ones.
    /// </summary>
    public bool savedLocally;
    public List<string> addedNames;
    public List<Texture2D> addedFlags;
    public List<string> deletedNames;

    public Action unsavedChangesStateChanged;
    public Action onGroupDeleted;

    public FlagGroup()
    {
        flagNames = new List<string>();
        addedNames = new List<string>();
        addedFlags = new List<Texture2D>();
        deletedNames = new List<string>();
    }

    public bool IsCustom() => dataSource == DataSource.Custom;

    /// <summary>
    /// Subtracts one for each entry in deletedNames, so each removed name must be recorded only
    /// once, as RemoveFlag ensures.
    /// </summary>
    public int FlagCount() => flagNames.Count + addedNames.Count - deletedNames.Count;

    public void UnsavedChanges(bool newState)
    {
        // The event fires on every call, even when the state does not change.
        unsavedChanges = newState;
        unsavedChangesStateChanged?.Invoke();
    }

    public void GroupDeleted()
    {
        onGroupDeleted?.Invoke();
    }

    /// <summary>
    /// SaveGroup's button state requires this, so a pack with every flag removed cannot be saved.
    /// </summary>
    internal bool HasAtLeast1Flag() => FlagCount() > 0;
}
