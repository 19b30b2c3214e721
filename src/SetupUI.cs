/*
 * Runs the map editor's setup screens: a random-simulation panel whose sliders feed Settings, and
 * a scenario panel whose toggles, sliders and buttons drive the AreaPainter singleton, the start
 * date on Events, and saving through PersistentDataManager. InitializeSetupUI attaches the
 * listeners and hides both views. BeginRandomSetup or BeginScenarioSetup then fills one view and
 * shows it. UpdateSetupUI refreshes labels, button states and stats, and advances the autosave
 * timer by Time.deltaTime, so it expects one call per frame. The Begin methods set control values,
 * which raises the listeners attached at init, so init must come first.
 */
using System.Collections.Generic;
using System.Linq;
using EditorAttributes;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.IO;

public class SetupUI : MySingleton<SetupUI>
{
    [Header("Random Simulation"), SerializeField]
    GameObject _randomSimulationView;
    [SerializeField] Slider _nationCountSlider;
    [SerializeField] Slider _cityCountSlider;
    [SerializeField] Button _playRandomButton;
    
    [Header("Scenario"), SerializeField]
    GameObject _scenarioView;
    [SerializeField] Toggle _spawnToggle;
    [SerializeField] Slider _spawnSize;
    
    [Header("Edit Territory"), SerializeField]
    Toggle _territoryToggle;
    [SerializeField] Slider _territoryBrushSize;
    [SerializeField] Image _territoryNationBackground;
    [SerializeField] TextMeshProUGUI _territoryNation;
    [SerializeField] Toggle ignoreOwnedTiles;
    [SerializeField] Toggle bucketTool;

    //both
    [SerializeField] private GameObject _targetMaskGroup_PC;
    [SerializeField] private TooltipTrigger maskTooltip;
    [SerializeField] private Image _maskNationBackground_PC;
    [SerializeField] private TextMeshProUGUI _maskNation_PC;

    //mobile
    [SerializeField] private GameObject _targetMaskGroup_Mobile;
    [SerializeField] private Image _maskNationBackground_Mobile;
    [SerializeField] private TextMeshProUGUI _maskNation_Mobile;
    [SerializeField] private Toggle _maskToggle_Mobile;
    [SerializeField] private Button _maskClearButton_Mobile;
    
    [Header("Spawn Cities"), SerializeField]
    Toggle _spawnCitiesToggle;
    [SerializeField] Toggle _coresByDefaultToggle;
    
    [Header("Edit Terrain"), SerializeField]
    Toggle _terrainToggle;
    [SerializeField] Slider _terrainBrushSize;
    [SerializeField] Image terrainMaskImage;
    [SerializeField] private TooltipTrigger terrainMaskTooltip;

    [SerializeField] TMP_Dropdown startMonthDropdown;
    [SerializeField] TMP_InputField _yearInput;

    [SerializeField] Button _saveScenarioButton;
    [SerializeField] Button _saveMapButton;

    [SerializeField] GameObject _requirementCheckmark;
    
    [SerializeField] Button autosaveButton;
    [SerializeField] Image autosaveBarFill;
    
    [SerializeField] Button _playScenarioButton;
    
    [SerializeField] Button homeButton;
    
    [Header("Stats"), SerializeField]
    TextMeshProUGUI _flagsPainted;
    [SerializeField] Button _fillEmptyFlags;
    [SerializeField] TextMeshProUGUI _nationsCount;
    [SerializeField] TextMeshProUGUI _revoltsCount;
    [SerializeField] TextMeshProUGUI _coresCount;
    [SerializeField] TextMeshProUGUI _citiesCount;
    [SerializeField] Button _coreAllButton;
    [SerializeField] Button _cityAllButton;
    [SerializeField] private Toggle _diploView;
    [SerializeField] private Toggle _puppetView;

    /// <summary>
    /// File name that manual saves and autosaves write to. BeginScenarioSetup takes it from loaded
    /// data, and a successful manual save replaces it.
    /// </summary>
    private string _scenarioName;
    /// <summary>
    /// Set by the first successful manual save. Until then autosave can't be switched on, and Play
    /// asks for confirmation first.
    /// </summary>
    private bool scenarioSavedOnce = false;
    private bool autoSaveOn = false;
    /// <summary>
    /// Seconds counted toward the next autosave while autoSaveOn is set. It returns to 0 only after
    /// an autosave runs.
    /// </summary>
    private float autoSaveTimer = 0;

    public void InitializeSetupUI()
    {
        InitRandomSimulationUI();
        InitScenarioToolsUI();
    }

    public void UpdateSetupUI()
    {
        UpdateScenarioViewUI();
    }

    public void DisableSetupViews()
    {
        DisableRandomSimulationUI();
        DisableScenarioToolsUI();
    }

    /// <summary>
    /// Hides both views and drops the active paint tool, bucket mode included. Unlike
    /// DisableSetupViews, it leaves every listener attached.
    /// </summary>
    public void CloseAnySetupUI()
    {
        MySingleton<AreaPainter>.Instance.usingBucket = false;
        MySingleton<AreaPainter>.Instance.SelectPaintTool(AreaPainter.PaintType.None);
        _randomSimulationView.SetActive(false);
        _scenarioView.SetActive(false);
    }

    void InitRandomSimulationUI()
    {
        // Slider values arrive as floats and are truncated to int, so 12.9 would become 12.
        _nationCountSlider.onValueChanged.AddListener(delegate(float value)
        {
            Settings.randomNationsToSpawn = (int)value;
        });
        
        _cityCountSlider.onValueChanged.AddListener(delegate(float value)
        {
            Settings.randomCitiesToSpawn = (int)value;
        });
        
        _playRandomButton.onClick.AddListener(ActionService.RandomSetupPlay);

        _randomSimulationView.SetActive(false);
    }

    void DisableRandomSimulationUI()
    {
        // Removes every listener on these three controls, so a later InitRandomSimulationUI starts
        // again from none.
        _nationCountSlider.onValueChanged.RemoveAllListeners();
        _cityCountSlider.onValueChanged.RemoveAllListeners();
        _playRandomButton.onClick.RemoveAllListeners();
    }

    public void BeginRandomSetup()
    {
        // Brackets are tested from the largest down with strict comparisons, so a landArea of
        // exactly 80000 falls into the 50000 bracket (max 200, default 50).
        if (Map.Instance.landArea > 80000)
        {
            _nationCountSlider.maxValue = 200;
            _nationCountSlider.value = 75;
        }
        else if (Map.Instance.landArea > 50000)
        {
            _nationCountSlider.maxValue = 200;
            _nationCountSlider.value = 50;
        }
        else if (Map.Instance.landArea > 10000)
        {
            _nationCountSlider.maxValue = 100;
            _nationCountSlider.value = 50;
        }
        else
        {
            _nationCountSlider.maxValue = 50;
            _nationCountSlider.value = 20;
        }

        // The city slider gets half the nation maximum and a fifth of the nation default. For
        // example, landArea 60000 gives a nation max of 200 and a value of 50, so the city max is
        // 100 and the value 10. Setting a slider's value raises onValueChanged when the value
        // changes, and that is how Settings receives these defaults.
        _cityCountSlider.maxValue = Mathf.RoundToInt(_nationCountSlider.maxValue/2);
        _cityCountSlider.value = Mathf.RoundToInt(_nationCountSlider.value/5);
        
        _randomSimulationView.SetActive(true);
    }
    
    void InitScenarioToolsUI()
    {
        _targetMaskGroup_Mobile.SetActive(false);
        
        maskTooltip.SetLocParameters("", "gm_mask_tooltip", new [] {"<sprite name=alt>", "<sprite name=ml>"});
        terrainMaskTooltip.SetLocParameters("", "gm_terrain_mask_tooltip", new [] { "<sprite name=alt>", "<sprite name=ml>" });
        
        // All four tool toggles share ToolSwitched, which ignores the value passed and re-reads
        // every toggle. The bucket toggle has its own handler and only changes bucket mode.
        _spawnToggle.onValueChanged.AddListener(ToolSwitched);
        _spawnCitiesToggle.onValueChanged.AddListener(ToolSwitched);
        _territoryToggle.onValueChanged.AddListener(ToolSwitched);
        bucketTool.onValueChanged.AddListener(BucketToolSwitched);
        _terrainToggle.onValueChanged.AddListener(ToolSwitched);
        
        _spawnSize.onValueChanged.AddListener(delegate(float value)
        {
            MySingleton<AreaPainter>.Instance.spawnSize = (int)value;
        });

        _coresByDefaultToggle.onValueChanged.AddListener(delegate (bool isOn)
        {
            MySingleton<AreaPainter>.Instance.spawnCitiesAsCores = isOn;
        });

        // Changing ignoreOwnedTiles also clears the painter's mask nation.
        ignoreOwnedTiles.onValueChanged.AddListener(delegate (bool isOn)
        {
            MySingleton<AreaPainter>.Instance.ignoreOwnedTiles = isOn;
            MySingleton<AreaPainter>.Instance.ClearMaskNation();
        });
        
        _territoryBrushSize.onValueChanged.AddListener(TerritorySizeChanged);
        _terrainBrushSize.onValueChanged.AddListener(TerrainSizeChanged);
        
        // Options are rebuilt from localized month names, so the dropdown index (0 to 11) is
        // stored directly as Events.startMonth.
        startMonthDropdown.ClearOptions();
        startMonthDropdown.AddOptions(GetMonths());
        // The month and year handlers both recompute monthScaleStartTime from the current
        // startYear and startMonth, so it follows whichever of the two changed.
        startMonthDropdown.onValueChanged.AddListener(delegate (int month)
        {
            Events.Instance.startMonth = month;
            Events.Instance.monthScaleStartTime = TimeFunctions.GetMonthScaleStartTime(Events.Instance.startYear, Events.Instance.startMonth);
        });

        // Empty text counts as year 1, and a typed 0 is rewritten to "1", so the start year is
        // never 0. Text that is not a number, such as a lone minus sign, counts as year 1 too.
        _yearInput.onValueChanged.AddListener(delegate (string year)
        {
            int yearValue = int.TryParse(year, out int typedYear) ? typedYear : 1;
            if(yearValue == 0)
            {
                _yearInput.text = "1";
                yearValue = 1;
            }
            Events.Instance.startYear = yearValue;
            Events.Instance.monthScaleStartTime = TimeFunctions.GetMonthScaleStartTime(Events.Instance.startYear, Events.Instance.startMonth);
        });

        _saveScenarioButton.onClick.AddListener(TrySaveScenario);
        _saveMapButton.onClick.AddListener(TrySaveMap);
        autosaveButton.onClick.AddListener(ToggleAutoSave);
        _playScenarioButton.onClick.AddListener(PlayScenario);

        _fillEmptyFlags.onClick.AddListener(FillEmptyFlags);
        
        _coreAllButton.onClick.AddListener(CoreAllCities);
        _cityAllButton.onClick.AddListener(UncoreAllCities);
        
        // The home button only opens the pause menu and leaves the setup state as it is.
        homeButton.onClick.AddListener(() => { MySingleton<PauseManager>.Instance.ShowMenu(); });
        _scenarioView.SetActive(false);
    }

    /// <summary>
    /// Keys run from month_0 to month_11, in the same order as the dropdown indices.
    /// </summary>
    List<string> GetMonths()
    {
        List<string> result = new List<string>();
        for (int i = 0; i < 12; i++)
        {
            result.Add(LocalizationSystem.Localize(string.Format("month_{0}", i)));
        }

        return result;
    }

    /// <summary>
    /// Autosave writes under _scenarioName, so it is refused with a warning until a manual save has
    /// set that name. After that, each press flips it on or off. Turning it off keeps
    /// autoSaveTimer, so the count resumes where it stopped.
    /// </summary>
    void ToggleAutoSave()
    {
        if (!scenarioSavedOnce)
        {
            MySingleton<ModalAlertPanel>.Instance.ShowLoc("autosave_warning", "autosave_warning_d", true, 4);
            return;
        }

        autoSaveOn = !autoSaveOn;
    }
    
    /// <summary>
    /// After confirmation, each nation whose id is not 0 and that has no flag gets a new FLAG_WIDTH
    /// by FLAG_HEIGHT texture, filled with one random opaque colour.
    /// </summary>
    void FillEmptyFlags()
    {
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("setup_fill_all_flags", "setup_fill_all_flags_d", confirmAction: delegate
        {
            foreach (Nation nation in Events.allNations)
            {
                if (nation.id != 0 && nation.flag == null)
                {
                    nation.flag = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT) {filterMode = FilterMode.Point};
                    // Random.Range with int bounds excludes the upper bound, so each channel falls
                    // between 0 and 255.
                    Color32 colorToFill = new Color32((byte)UnityEngine.Random.Range(0,256), (byte)UnityEngine.Random.Range(0,256), (byte)UnityEngine.Random.Range(0,256), 255);
                    // GetPixels only supplies the pixel count here; every entry is replaced by the
                    // same colour.
                    Color[] fillPixels = nation.flag.GetPixels().Select(x => (Color)colorToFill).ToArray();
                    nation.flag.SetPixels(fillPixels);
                    nation.flag.Apply();
                }
            }
        });
    }

    /// <summary>
    /// Tools are switched off while ToolSwitched is still attached, so any toggle that was on
    /// triggers it and the paint tool ends at None. The listeners are removed only after that.
    /// </summary>
    void DisableScenarioToolsUI()
    {
        TurnOffAllScenarioTools();
        
        _spawnToggle.onValueChanged.RemoveAllListeners();
        _spawnCitiesToggle.onValueChanged.RemoveAllListeners();
        _territoryToggle.onValueChanged.RemoveAllListeners();
        _terrainToggle.onValueChanged.RemoveAllListeners();
        _coresByDefaultToggle.onValueChanged.RemoveAllListeners();
        ignoreOwnedTiles.onValueChanged.RemoveAllListeners();
        _territoryBrushSize.onValueChanged.RemoveAllListeners();
        _terrainBrushSize.onValueChanged.RemoveAllListeners();
        _yearInput.onValueChanged.RemoveAllListeners();
        _saveScenarioButton.onClick.RemoveAllListeners();
        _saveMapButton.onClick.RemoveAllListeners();
        _playScenarioButton.onClick.RemoveAllListeners();
        autosaveButton.onClick.RemoveAllListeners();
        _fillEmptyFlags.onClick.RemoveAllListeners();
        _coreAllButton.onClick.RemoveAllListeners();
        _cityAllButton.onClick.RemoveAllListeners();
    }

    void UpdateScenarioViewUI()
    {
        // Shows the selected nation in its own colours. With no selection it shows a localized
        // placeholder on grey (185, 185, 185). The PC mask label below follows the same pattern
        // for the painter's mask nation.
        if (Session.Instance.selectedNation != null)
        {
            _territoryNation.text = Session.Instance.selectedNation.name;
            _territoryNation.color = Session.Instance.selectedNation.GetTextColor();
            _territoryNationBackground.color = Session.Instance.selectedNation.color;
        }
        else
        {
            _territoryNation.text = LocalizationSystem.Localize("gm_no_nation_selected");
            _territoryNation.color = Color.black;
            _territoryNationBackground.color = new Color32(185, 185, 185, 255);
        }

        if (MySingleton<AreaPainter>.Instance.mask != null)
        {
            _maskNation_PC.text = MySingleton<AreaPainter>.Instance.mask.name;
            _maskNation_PC.color = MySingleton<AreaPainter>.Instance.mask.GetTextColor();
            _maskNationBackground_PC.color = MySingleton<AreaPainter>.Instance.mask.color;
        }
        else
        {
            _maskNation_PC.text = LocalizationSystem.Localize("gm_mask_disabled");
            _maskNation_PC.color = Color.black;
            _maskNationBackground_PC.color = new Color32(185, 185, 185, 255);
        }
        
        // Keeps the terrain-mask panel (the image's parent) matched to terrainMaskActive: it hides
        // when the flag turns off and shows when it turns on. While visible, or when just shown,
        // the swatch takes the colour of the current terrainMask.
        if (terrainMaskImage.transform.parent.gameObject.activeSelf) {
            if (!AreaPainter.Instance.terrainMaskActive)
            {
                terrainMaskImage.transform.parent.gameObject.SetActive(false);
            }

            terrainMaskImage.color = MapUtils.GetBeautifulTerrainColor(AreaPainter.Instance.terrainMask);
        } 
        else if (AreaPainter.Instance.terrainMaskActive) 
        {
            terrainMaskImage.color = MapUtils.GetBeautifulTerrainColor(AreaPainter.Instance.terrainMask);
            terrainMaskImage.transform.parent.gameObject.SetActive(true);
        }
        
        // Territory painting needs at least one active nation. Saving or playing a scenario needs
        // two, and the checkmark shows when that is met. Saving the map needs a landArea of at
        // least MIN_LAND_COUNT_IN_MAP.
        _territoryToggle.interactable = Events.activeNations.Count > 0;
        _saveMapButton.interactable = Map.Instance.landArea >= Constants.MIN_LAND_COUNT_IN_MAP;
        _saveScenarioButton.interactable = Events.activeNations.Count >= 2;
        _requirementCheckmark.SetActive(Events.activeNations.Count >= 2);
        _playScenarioButton.interactable = Events.activeNations.Count >= 2;

        // Counts nations that have a flag against allNations.Count minus one. For example, 10
        // entries with 4 flags reads "4 / 9".
        _flagsPainted.text = $"{Events.allNations.FindAll(delegate(Nation nation) { return nation.flag != null; }).Count} / {Events.allNations.Count - 1}";
        
        _nationsCount.text = Events.activeNations.Count.ToString();
        // The revolts figure counts destroyed nations. The city and core figures leave out
        // capitals and split the remaining cities by isCore.
        _revoltsCount.text = Events.allNations.FindAll(delegate(Nation nation) { return nation.destroyed; }).Count.ToString();
        _citiesCount.text = Events.allCities.FindAll(delegate(City city) { return !city.tile.isTheCapital() && !city.isCore(); }).Count.ToString();
        _coresCount.text = Events.allCities.FindAll(delegate(City city) { return !city.tile.isTheCapital() && city.isCore(); }).Count.ToString();

        // The bar fills as autoSaveTimer / 120, so it shows 0.5 after 60 seconds. At 120 seconds
        // the scenario is saved under _scenarioName and the count restarts from 0, dropping any
        // time past 120.
        if (autoSaveOn)
        {
            autoSaveTimer += Time.deltaTime;
            autosaveBarFill.fillAmount = autoSaveTimer / 120;
            if(autoSaveTimer >= 120)
            {
                Events.Instance.ClearUnneededSetupData();
                PersistentDataManager.Instance.SetFilename(_scenarioName);
                PersistentDataManager.Instance.SaveGame(true);
                autoSaveTimer = 0;
            }
        }
    }

    /// <summary>
    /// Wired to _cityAllButton. After confirmation, every core city except capitals gets
    /// SetRightfulOwner with no argument.
    /// </summary>
    void UncoreAllCities()
    {
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("", "setup_remove_all_cores", delegate
        {
            foreach (City city in Events.allCities)
            {
                if (city.isCore() && !city.tile.isTheCapital())
                {
                    city.SetRightfulOwner();
                }
            }
        });
    }

    /// <summary>
    /// Wired to _coreAllButton. After confirmation, every owned city that isn't yet a core has its
    /// current owner passed to SetRightfulOwner. Unowned cities are skipped, and capitals are not
    /// excluded here.
    /// </summary>
    void CoreAllCities()
    {
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("", "setup_turn_all_to_cores", delegate
        {
            foreach (City city in Events.allCities)
            {
                if (!city.isCore() && city.owner != null)
                {
                    city.SetRightfulOwner(city.owner);
                }
            }
        });
    }

    /// <summary>
    /// Copies the cores-by-default state from the painter to the toggle. When the current data
    /// collection has game data, it also loads the file name, start month and start year. Setting
    /// the dropdown and year field raises their listeners whenever the value changes, and those
    /// listeners write the date to Events. With no game data, _scenarioName and the date controls
    /// keep their earlier values.
    /// </summary>
    public void BeginScenarioSetup()
    {
        _coresByDefaultToggle.isOn = AreaPainter.Instance.spawnCitiesAsCores;

        DataCollection collection = MySingletonPersistent<PersistentDataManager>.Instance.GetDataCollection();
        GameData data = collection.gameData;
        if (data != null)
        {
            _scenarioName = collection.filename;
            startMonthDropdown.value = data.startingMonth;
            startMonthDropdown.RefreshShownValue();

            _yearInput.text = data.startingYear.ToString();
        }
        
        _scenarioView.SetActive(true);
        Inputs.Instance.EnableInputs();
    }

    /// <summary>
    /// The first toggle that is on, checked in the order spawn, territory, city, terrain, picks the
    /// tool, and None is chosen when all are off. The territory and terrain tools also receive
    /// their brush slider's value.
    /// </summary>
    void ToolSwitched(bool _ = true)
    {
        if (_spawnToggle.isOn)
        {
            // When allNations has at most one entry, picking the spawn tool also sets the zoom to
            // 8.
            if (Events.allNations.Count <= 1)
            {
                Inputs.Instance.SetZoom(8);
            }
            
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.Nation);
        }
        else if (_territoryToggle.isOn)
        {
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.Territory, _territoryBrushSize.value);
        }
        else if (_spawnCitiesToggle.isOn)
        {
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.City);
        }
        else if (_terrainToggle.isOn)
        {
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.Terrain, _terrainBrushSize.value);
        }
        else
        {
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.None);
        }
    }

    /// <summary>
    /// Each assignment that changes a toggle raises its onValueChanged, so ToolSwitched runs while
    /// the listeners are attached.
    /// </summary>
    public void TurnOffAllScenarioTools()
    {
        _spawnToggle.isOn = false;
        _spawnCitiesToggle.isOn = false;
        _terrainToggle.isOn = false;
        _territoryToggle.isOn = false;
    }

    /// <summary>
    /// The bucket toggle is not counted; only the four tool toggles are.
    /// </summary>
    public bool ScenarioToolsActive()
    {
        return _spawnToggle.isOn || _spawnCitiesToggle.isOn || _terrainToggle.isOn || _territoryToggle.isOn;
    }

    /// <summary>
    /// A brush slider resizes the brush only while its own tool is active. Otherwise ToolSwitched
    /// passes the new value the next time that tool is picked.
    /// </summary>
    void TerrainSizeChanged(float size)
    {
        if(AreaPainter.Instance.paintType == AreaPainter.PaintType.Terrain)
            AreaPainter.Instance.UpdateBrushMesh((int)size);
    }
    void TerritorySizeChanged(float size)
    {
        if(AreaPainter.Instance.paintType == AreaPainter.PaintType.Territory)
            AreaPainter.Instance.UpdateBrushMesh((int)size);
    }
    
    /// <summary>
    /// Bucket mode is stored whatever the tool. The brush mesh is rebuilt at the painter's current
    /// brushSize only under the territory tool.
    /// </summary>
    void BucketToolSwitched(bool isOn)
    {
        AreaPainter.Instance.usingBucket = isOn;
        if(AreaPainter.Instance.paintType == AreaPainter.PaintType.Territory)
            AreaPainter.Instance.UpdateBrushMesh(AreaPainter.Instance.brushSize);
    }
    
    /// <summary>
    /// Before any manual save, Play asks for confirmation, and confirming calls ScenarioSetupPlay
    /// directly. After a save, setup data is cleared first and play starts at once.
    /// </summary>
    void PlayScenario()
    {
        if (!scenarioSavedOnce)
        {
            MySingleton<ModalWindowPanel>.Instance.ShowLoc("setup_s_no_save_h", "setup_s_no_save_d", ActionService.ScenarioSetupPlay);
            return;
        }

        Events.Instance.ClearUnneededSetupData();
        ActionService.ScenarioSetupPlay();
    }

    void TrySaveScenario()
    {
        // The entered name replaces _scenarioName only once the scenario is saved under it, so a
        // declined overwrite prompt leaves autosave on the old name.
        MySingleton<ModalInputPanel>.Instance.ShowLoc("setup_s_give_name", "", _scenarioName, 1, conficmAction: delegate(string name)
        {
            // An existing file name needs a second confirmation. Both paths run the same steps:
            // clear setup data, set the file name, save, and mark the scenario as saved.
            if (PersistentDataManager.Instance.DoesCustomFileExist(name, true))
            {
                MySingleton<ModalWindowPanel>.Instance.ShowLoc("setup_s_replace_scenario_h", "setup_s_replace_scenario_d", delegate
                {
                    _scenarioName = name;
                    Events.Instance.ClearUnneededSetupData();
                    PersistentDataManager.Instance.SetFilename(_scenarioName);
                    PersistentDataManager.Instance.SaveGame(true);
                    scenarioSavedOnce = true;
                });
            }
            else
            {
                _scenarioName = name;
                Events.Instance.ClearUnneededSetupData();
                PersistentDataManager.Instance.SetFilename(_scenarioName);
                PersistentDataManager.Instance.SaveGame(true);
                scenarioSavedOnce = true;
            }
        }, TextValidator.ValidationType.ExcludePath);
    }
    
    /// <summary>
    /// The map-name prompt is prefilled with the scenario name. An existing map name needs
    /// confirmation before SaveMap writes over it.
    /// </summary>
    void TrySaveMap()
    {
        MySingleton<ModalInputPanel>.Instance.ShowLoc("setup_s_give_map_name", "", _scenarioName, 1, conficmAction: delegate(string name)
        {
            if (PersistentDataManager.Instance.DoesCustomMapExist(name))
            {
                MySingleton<ModalWindowPanel>.Instance.ShowLoc("editor_replace_map_h", "editor_replace_map_d", delegate
                {
                    SaveMap(name);
                });
            }
            else
            {
                SaveMap(name);
            }
        }, TextValidator.ValidationType.ExcludePath);
    }

    /// <summary>
    /// Writes the terrain texture as a PNG named name.png under MAP_PATH. File.WriteAllBytes
    /// replaces any file already there, and if it throws, the success alert is never shown.
    /// </summary>
    void SaveMap(string name)
    {
        byte[] bytes = Map.GetMapTerrainTexture().EncodeToPNG();
        File.WriteAllBytes(Path.Combine(Constants.MAP_PATH, name + ".png"), bytes);
        
        MySingleton<ModalAlertPanel>.Instance.ShowLoc("save_successful", "setup_s_edited_map_saved", false);
    }
}
