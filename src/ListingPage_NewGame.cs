/*
 * Lists the map images loaded by the menu data manager and lets the player start a new game, edit
 * or delete a map's PNG, or send a copy to the Steam Workshop. Each action overrides the base
 * listing page, which supplies the selected row, the showcase panel and the list container used
 * here. Deletion and publishing wait for a confirmation modal and do their file work only inside
 * its callback. Workshop tags travel as fixed strings: GetTags turns the four showcase toggles
 * into strings, and ApplyTags turns a comma-separated list back into toggle states.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
public class ListingPage_NewGame : ListingPage
{
    protected override void SetupUIComponents()
    {      
        // Maps load synchronously, so dataCollections is already filled when CreateRows runs on
        // the next line; the scenarios page instead waits for an event before building rows.
        dataCollections = MySingleton<MenuDataManager>.Instance.LoadAllMaps();
        CreateRows();
    }
    protected override void CreateNewItem()
    {
        // Clearing persistent data first is the only step that separates a new item from editing;
        // EditItem fades to the same scene index but runs base.EditItem instead.
        MySingletonPersistent<PersistentDataManager>.Instance.ClearAnyData();
        MySingleton<FadeCanvas>.Instance.FadeToScene(2);
    }
    protected override void EditItem()
    {
        base.EditItem();
        MySingleton<FadeCanvas>.Instance.FadeToScene(2);
    }
    protected override void DeleteItem()
    {
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("menu_ng_delete_map_h", "menu_ng_delete_map_d",
            () =>
            {
                // The file is looked up as MAP_PATH/<filename>.png. If it is missing, the list is
                // left unchanged and only an error is logged.
                string mapFilePath = Path.Combine(Constants.MAP_PATH, selectedRow.collection.filename + ".png");
                if (File.Exists(mapFilePath))
                {
                    File.Delete(mapFilePath);

                    // The GameObject is held in a local before the neighbour call, so the row
                    // destroyed is the one the player confirmed even if the selection moves.
                    GameObject rowToDelete = selectedRow.gameObject;
                    dataCollections.Remove(selectedRow.collection);

                    // childCount still includes the row being removed, because Destroy takes
                    // effect at the end of the frame. A count of 1 means this was the last row, so
                    // the showcase buttons are disabled.
                    if (listContent.childCount <= 1)
                    {
                        showcase.DisableButtons();
                    }
                    selectedRow.SelectNeighbour_And_UpdateTheirNeighbours();
                    Destroy(rowToDelete);
                    MySingleton<ModalAlertPanel>.Instance.ShowLoc("menu_ng_map_deleted_h", "menu_ng_map_deleted_d", false, 2);
                }
                else Debug.LogError("no such map found");
            });
    }

    protected override void PublishToWorkshop()
    {
        // Titles shorter than 3 characters after trimming are refused before any files are
        // touched; for example "  ab " trims to "ab" and is rejected.
        if (showcase.itemTitleInput.text.Trim().Length < 3)
        {
            MySingleton<ModalAlertPanel>.Instance.ShowLoc("menu_ws_item_title_short_h", "menu_ws_item_title_short_d", true, 2);
            return;
        }

        MySingleton<ModalWindowPanel>.Instance.ShowLoc("menu_ws_save_item_h", "menu_ws_save_item_d",
           () =>
            {
                // Both delivery folders are wiped and the current one is recreated, so the folder
                // holds only the map copied below.
                if(Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH))
                    Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH, true);
                if(Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH_OLD))
                    Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH_OLD, true);
                Directory.CreateDirectory(Constants.WORKSHOP_DELIVERY_PATH);
                string targetMapPath = Path.Combine(Constants.MAP_PATH, selectedRow.collection.filename + ".png");
                // The copy takes the typed title untrimmed as its file name. If the source PNG is
                // missing, File.Copy throws and nothing is submitted.
                File.Copy(targetMapPath, Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, showcase.itemTitleInput.text + ".png"), true);
                // A visible created-items dropdown marks the item as new; the dropdown's value is
                // passed to SubmitToWorkshop in both cases.
                bool newItem = showcase.createdItemsDropdown.gameObject.activeInHierarchy; 

                WorkshopItemContent itemContent = new WorkshopItemContent();
                itemContent.contentFolderPath = Constants.WORKSHOP_DELIVERY_PATH;
                itemContent.itemTitle = showcase.itemTitleInput.text;
                itemContent.itemDescription = showcase.itemDescriptionInput.text;

                // Size text is appended only when newItem is false. The third value is the pixel
                // count, so a 2000 by 1000 texture gives 2000000.
                if (!newItem)
                {
                    itemContent.itemDescription += string.Format(Constants.WORKSHOPITEM_SIZE_TEXT,
                        selectedRow.collection.mapTexture.width, selectedRow.collection.mapTexture.height,
                        selectedRow.collection.mapTexture.width * selectedRow.collection.mapTexture.height);
                }

                itemContent.dataType = DataType.Map;
                itemContent.itemTags = GetTags();
                SteamWorkshop.SubmitToWorkshop(itemContent, newItem, showcase.createdItemsDropdown.value);
                showcase.SetWorkshopPageOn(false);
            });
    }

    protected override void ApplyTags(string tagsList)
    {
        // The split does no trimming, so "Maps - Fantasy, Maps - Modern Day" turns on Fantasy but
        // not Modern Day, because the second piece keeps its leading space.
        var tags = tagsList.Split(",");
        showcase.historicalTag.isOn = tags.Contains("Maps - Historical");
        showcase.altHistoryTag.isOn = tags.Contains("Maps - Alternative History");
        showcase.fantasyTag.isOn = tags.Contains("Maps - Fantasy");
        showcase.modernDayTag.isOn = tags.Contains("Maps - Modern Day");
    }

    /// <summary>
    /// Builds tags in the order that ApplyTags reads them back, and these strings must match those
    /// in ApplyTags exactly.
    /// </summary>
    private List<string> GetTags()
    {
        var list = new List<string>();

        if (showcase.historicalTag.isOn) list.Add("Maps - Historical");
        if (showcase.altHistoryTag.isOn) list.Add("Maps - Alternative History");
        if (showcase.fantasyTag.isOn) list.Add("Maps - Fantasy");
        if (showcase.modernDayTag.isOn) list.Add("Maps - Modern Day");

        return list;
    }
}
