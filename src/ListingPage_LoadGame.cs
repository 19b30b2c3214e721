/*
 * Lists save games on the load-game menu. At start it hides the create and workshop controls,
 * grows the list into their space and asks MenuDataManager to load all saves; the onSavesLoaded
 * callback stores the list, stops the loading indicator and builds the rows. Deleting a save
 * removes its row after a confirmation dialog and moves the main menu to new game when none
 * remain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListingPage_LoadGame : ListingPage {
    [Space]
    [SerializeField] private Toggle loadGameMainTgl;
    [SerializeField] private Toggle newGameMainTgl;

    protected override void SetupUIComponents() {
        headerText.SetKey("menu_lg_list_h");
        workshopNotification.gameObject.SetActive(false);
        createNewMapButton.gameObject.SetActive(false);
        // The list height grows by both hidden controls' heights plus 5, filling the space they
        // leave.
        listRect.sizeDelta = new Vector2(listRect.sizeDelta.x,
            listRect.sizeDelta.y
            + workshopNotification.GetComponent<RectTransform>().sizeDelta.y
            + createNewMapButton.GetComponent<RectTransform>().sizeDelta.y + 5);

        // Subscribed before LoadAllSaves so a result raised during that call is still received.
        MenuDataManager.onSavesLoaded   += OnSavesLoaded;
        MySingleton<MenuDataManager>.Instance.LoadAllSaves();
    }

    private void OnDisable() {
        MenuDataManager.onSavesLoaded   -= OnSavesLoaded;
    }

    private void OnSavesLoaded(List<DataCollection> list) {
        dataCollections = list;

        loadingBall.Kill();
        // The load-game toggle is only made interactable here; with zero saves it keeps its prior
        // state.
        if (dataCollections.Count > 0) {
            loadGameMainTgl.interactable = true;
        }
        CreateRows();
    }

    
    protected override void DeleteItem() {
        MySingleton<ModalWindowPanel>.Instance.Show(LocalizationSystem.Localize("menu_lg_delete_save_h"), LocalizationSystem.Localize("menu_lg_delete_save_d")
                                                                                                          + "\n'" + selectedRow.collection.filename + "'", () => {
            // Row and list are changed only when the delete call reports success.
            if (MySingleton<MenuDataManager>.Instance.DeleteSaveOrScenario(selectedRow.collection, false)) {
                GameObject rowToDelete = selectedRow.gameObject;
                dataCollections.Remove(selectedRow.collection);
                // A child count of one or less means this row is the last one, so the showcase
                // buttons are disabled.
                if (listContent.childCount <= 1) {
                    showcase.DisableButtons();
                }

                // The neighbour is selected while this row still exists to hand selection over,
                // and only then is the row destroyed.
                selectedRow.SelectNeighbour_And_UpdateTheirNeighbours();
                Destroy(rowToDelete);
                
                // With no saves left, loading cannot be chosen, so the menu switches to the
                // new-game toggle.
                if (dataCollections.Count < 1) {
                    loadGameMainTgl.interactable = false;
                    newGameMainTgl.isOn = true;
                }
            }
        });
    }

}
