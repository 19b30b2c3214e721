/*
 * Runs the map editor scene. On start it shows either the size-setup canvas or the editor,
 * depending on whether persistent data holds a map to edit. Each frame it enables saving only once
 * the terrain's land count reaches the required minimum. Saving asks for a name and confirms
 * before replacing an existing PNG in the map folder. It then writes the terrain image and fades
 * to scene 0. MapEditorSetup calls TurnOnEditor to swap canvases once a new empty map exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class MapEditorHandler : MySingleton<MapEditorHandler>
{
    [SerializeField] private Canvas setupCanvas;
    [SerializeField] private Canvas editorCanvas;
    [SerializeField] private Image requirementCheckmark;
    [SerializeField] private TMPro.TextMeshProUGUI requirementText;
    [SerializeField] private TMPro.TextMeshProUGUI landCountText;

    [SerializeField] private Button saveBtn;
    [SerializeField] private Button quitBtn;

    void Start()
    {
        requirementText.text = LocalizationSystem.Localize("editor_min_land_tiles", Constants.MIN_LAND_COUNT_IN_MAP);

        saveBtn.onClick.AddListener(SaveMap);
        quitBtn.onClick.AddListener(QuitToMenu);

        // A non-null data collection means an existing map was passed in, so setup is skipped;
        // otherwise the editor canvas and brush are hidden while the size is chosen.
        var data = MySingletonPersistent<PersistentDataManager>.Instance.GetDataCollection();
        if (data != null)
        {
            setupCanvas.enabled = false;
            TerrainEditor.Instance.EditExistingMap();
        }
        else
        {
            editorCanvas.enabled = false;
            TerrainEditor.Instance.brush.gameObject.SetActive(false);
        }

        FadeCanvas.Instance.FadeIn();
    }

    private void QuitToMenu()
    {
        ModalWindowPanel.Instance.ShowLoc("quit_to_menu", "editor_quit_description", () =>
        {
            FadeCanvas.Instance.FadeToScene(0);
        });
    }

    public void Quit()
    {
        FadeCanvas.Instance.FadeToScene(0);
    }


    public void SaveMap()
    {
        // Existing data keeps its filename as the default name; otherwise the default is the
        // localized prefix plus a month-day_hour-minute-second timestamp.
        var filename = MySingletonPersistent<PersistentDataManager>.Instance.IsThereAnyData() ? MySingletonPersistent<PersistentDataManager>.Instance.GetDataCollection().filename : LocalizationSystem.Localize("editor_my_map") + " " + System.DateTime.Now.ToString("MM-dd_HH-mm-ss");

        ModalInputPanel.Instance.ShowLoc("editor_map_name_h", "editor_map_name_d", filename, 1, (newName) =>
        {
            // This existence check uses the same path DoSaving writes to, so a matching name
            // always goes through the replace confirmation first.
            if(File.Exists(Path.Combine(Constants.MAP_PATH, newName + ".png")))
            {
                ModalWindowPanel.Instance.ShowLoc("editor_replace_map_h", "editor_replace_map_d", () =>
                {
                    DoSaving(newName);
                });
            }
            else
            {
                DoSaving(newName);
            }
        }, TextValidator.ValidationType.ExcludePath);

    }

    private void DoSaving(string name)
    {
        // The file is written with no further checks, replacing any file of that name, and the
        // scene is left straight afterwards.
        byte[] bytes = TerrainEditor.Instance.GetFinalImage().EncodeToPNG();
        File.WriteAllBytes(Path.Combine(Constants.MAP_PATH, name + ".png"), bytes);

        FadeCanvas.Instance.FadeToScene(0);
    }

    public void TurnOnEditor()
    {
        setupCanvas.enabled = false;
        editorCanvas.enabled = true;
    }

    void Update()
    {
        // The button and the checkmark use the same threshold, so saving is clickable exactly when
        // the checkmark shows.
        saveBtn.interactable = TerrainEditor.Instance.LandCount >= Constants.MIN_LAND_COUNT_IN_MAP;
        landCountText.text = LocalizationSystem.Localize("editor_current_land_tiles", TerrainEditor.Instance.LandCount);
        requirementCheckmark.enabled = TerrainEditor.Instance.LandCount >= Constants.MIN_LAND_COUNT_IN_MAP;
    }
}
