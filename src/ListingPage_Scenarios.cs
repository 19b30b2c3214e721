/*
 * Lists saved scenarios and lets the player edit, delete or publish one to the Steam Workshop,
 * again through overrides of the base listing page. Unlike maps, scenarios arrive through an
 * event: SetupUIComponents subscribes to MenuDataManager.onScenariosLoaded and then requests the
 * load. The handler fills dataCollections, enables the scenarios toggle, removes the loading ball
 * and builds the rows, and OnDisable drops the subscription. Publishing copies the .aoc file and
 * an optional flags image into the delivery folder and checks that the copy exists. It then
 * renders a JPG preview from the scenario data and submits the item with tags from the four
 * showcase toggles.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ListingPage_Scenarios : ListingPage
{
    [Space(10)]

    [SerializeField] Toggle newGameMainTgl;
    /// <summary>
    /// Made interactable only when OnScenariosLoaded runs.
    /// </summary>
    [SerializeField] Toggle scenariosMainTgl;

    #region UnityCallbacks
    void OnDisable()
    {
        MenuDataManager.onScenariosLoaded -= OnScenariosLoaded;
    }
    #endregion

    protected override void SetupUIComponents()
    {
        headerText.SetKey("menu_sc_list_h");
        createNewMapButton.GetComponentInChildren<TextLocalizer>().SetKey("menu_sc_create_new");

        // The handler is subscribed before LoadAllScenarios is called, so the event is caught even
        // if it fires during that call.
        MenuDataManager.onScenariosLoaded += OnScenariosLoaded;

        MySingleton<MenuDataManager>.Instance.LoadAllScenarios();
    }

    /// <summary>
    /// Takes the loaded list as dataCollections directly. The loading ball then rotates and scales
    /// out over 0.25s and destroys itself, while the rows are created straight away.
    /// </summary>
    private void OnScenariosLoaded(List<DataCollection> list)
    {
        dataCollections = list;
        scenariosMainTgl.interactable = true;
        loadingBall.Kill();
        CreateRows();
    }
 
    protected override void CreateNewItem()
    {
        // Switches to the new-game page rather than opening an editor for a new scenario.
        newGameMainTgl.isOn = true;
    }

    protected override void EditItem()
    {
        base.EditItem();
        // Unlike the map page, editing records SimStartState.EditScenario in Settings before
        // fading, and it fades to scene index 1 instead of 2.
        Settings.initState = SimStartState.EditScenario;
        MySingleton<FadeCanvas>.Instance.FadeToScene(1);
    }

    protected override void DeleteItem()
    {
      // The description is the localized text, then a new line, then the file name in single
      // quotes, e.g. "...\n'MyScenario'".
      MySingleton<ModalWindowPanel>.Instance.Show(LocalizationSystem.Localize("menu_sc_delete_scenario_h"),
                LocalizationSystem.Localize("menu_sc_delete_scenario_d") + "\n'" + selectedRow.collection.filename + "'",
                () =>
                {
                    // The row is removed only when DeleteSaveOrScenario returns true. On false,
                    // the list stays as it is and no alert is shown here.
                    if(MySingleton<MenuDataManager>.Instance.DeleteSaveOrScenario(selectedRow.collection, true))
                    {    
                        GameObject rowToDelete = selectedRow.gameObject;
                        dataCollections.Remove(selectedRow.collection);

                        // As on the map page, the count still includes this row because Destroy is
                        // deferred, so 1 means the list is about to become empty.
                        if (listContent.childCount <= 1)
                        {
                            showcase.DisableButtons();
                        }
                        selectedRow.SelectNeighbour_And_UpdateTheirNeighbours();       
                        Destroy(rowToDelete);
                    }
                });
    }

    protected override void PublishToWorkshop()
    {
        if (showcase.itemTitleInput.text.Trim().Length < 3)
        {
            MySingleton<ModalAlertPanel>.Instance.ShowLoc("menu_ws_item_title_short_h",
                "menu_ws_item_title_short_d", true, 2);
            return;
        }

        //ModalWindow with confirmation to save
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("menu_ws_save_item_h", "menu_ws_save_item_d",
           () =>
           {
               if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH))
                   Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH, true);
               if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH_OLD))
                   Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH_OLD, true);
               Directory.CreateDirectory(Constants.WORKSHOP_DELIVERY_PATH);

               // Each scenario lives in a folder named after its file, as
               // SCENARIO_PATH/<name>/<name>.aoc, with an optional flags.png beside it.
               string targetMapPath = Path.Combine(Constants.SCENARIO_PATH, selectedRow.collection.filename, selectedRow.collection.filename + ".aoc");
               string targetFlagsPath = Path.Combine(Constants.SCENARIO_PATH, selectedRow.collection.filename, "flags.png");

               // Copy scenario file to delivery directory
               File.Copy(targetMapPath, Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, showcase.itemTitleInput.text + ".aoc"), true);

               // Copy flags file to delivery directory
               if (File.Exists(targetFlagsPath))
                   File.Copy(targetFlagsPath, Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, "flags.png"), true);

               // check that we actually have a file in the delivery dir
               if (!File.Exists(Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, showcase.itemTitleInput.text + ".aoc")))
               {
                   // A failed copy is logged and alerted, and the method returns before anything
                   // is submitted; whatever is already in the delivery folder stays there.
                   Logger.Error("Scenario file copy to workshop delivery folder failed", Logger.Category.SteamWorkshop);
                   MySingleton<ModalAlertPanel>.Instance.ShowLoc("ws_submission_fail_h", "", true, 2);
                   return;
               }

               // As on the map page, a visible created-items dropdown marks the item as new.
               bool newItem = showcase.createdItemsDropdown.gameObject.activeInHierarchy;

               WorkshopItemContent itemContent = new WorkshopItemContent();
               itemContent.contentFolderPath = Constants.WORKSHOP_DELIVERY_PATH;
               itemContent.itemTitle = showcase.itemTitleInput.text;
               itemContent.itemDescription = showcase.itemDescriptionInput.text;

               // For items that are not new, the description gains the size text (width, height
               // and their product; 300 by 200 gives 60000), followed by the nation count from
               // gameData.nations.
               if(!newItem)
               {
                   itemContent.itemDescription += string.Format(Constants.WORKSHOPITEM_SIZE_TEXT, 
                        selectedRow.collection.gameData.width, selectedRow.collection.gameData.height, 
                        selectedRow.collection.gameData.width * selectedRow.collection.gameData.height) +
                        string.Format(Constants.WORKSHOPITEM_SCENARIO_TEXT, selectedRow.collection.gameData.nations.Count);
               }

                itemContent.dataType = DataType.Scenario;
                itemContent.itemTags = GetTags();
   
           // Copy preview to delivery dir
           var texture = MapUtils.MapImageFromData(selectedRow.collection.gameData, out int scale);
           byte[] bytes = texture.EncodeToJPG();
           File.WriteAllBytes(Path.Combine(itemContent.contentFolderPath, "Preview.jpg"), bytes);

           SteamWorkshop.SubmitToWorkshop(itemContent, newItem, showcase.createdItemsDropdown.value);
               showcase.SetWorkshopPageOn(false);
           });
    }

    /// <summary>
    /// Uses a "Scenarios - " prefix where the map page uses "Maps - ", so the same four toggles
    /// produce tags specific to each page.
    /// </summary>
    private List<string> GetTags()
    {
        var list = new List<string>();

        if (showcase.historicalTag.isOn) list.Add("Scenarios - Historical");
        if (showcase.altHistoryTag.isOn) list.Add("Scenarios - Alternative History");
        if (showcase.fantasyTag.isOn) list.Add("Scenarios - Fantasy");
        if (showcase.modernDayTag.isOn) list.Add("Scenarios - Modern Day");

        return list;
    }

    protected override void ApplyTags(string tagsList)
    {
        // Splits without trimming, as the map page does, so only tags with no surrounding spaces
        // are matched.
        var tags = tagsList.Split(",");
        showcase.historicalTag.isOn = tags.Contains("Scenarios - Historical");
        showcase.altHistoryTag.isOn = tags.Contains("Scenarios - Alternative History");
        showcase.fantasyTag.isOn = tags.Contains("Scenarios - Fantasy");
        showcase.modernDayTag.isOn = tags.Contains("Scenarios - Modern Day");
    }
}
