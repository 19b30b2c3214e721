/*
 * Binds the god-mode panel's controls to two shared singletons: the World AI toggles, dropdowns
 * and slider to WorldAISettings.Instance.aiSettings, and the tool controls to
 * AreaPainter.Instance. Start seeds every control from the current values before attaching
 * listeners, so the seeding writes nothing back; after that each listener copies its control's new
 * value straight into the shared object. Each of the four tool toggles routes through ToolSwitch,
 * which pauses the game and picks a single paint type by a fixed priority. Every frame, Update
 * repaints the selected-nation, mask and terrain-mask indicators from Session and AreaPainter.
 * Start ends by hiding the panel, which also switches every tool off.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GodModePanel : MySingleton<GodModePanel>
{
    [Header("View")]
    [SerializeField] private GameObject _viewObject;

    [Header("World AI Settings")]
    [SerializeField] private Toggle _wai_loopingMap;
    [SerializeField] private Toggle _wai_startWars;
    [SerializeField] private Toggle _wai_alwaysAnnex;
    [SerializeField] private TMP_Dropdown _wai_combatEfficiency;
    [SerializeField] private Toggle _wai_majorBattles;
    [SerializeField] private Toggle _wai_joinAlliances;
    [SerializeField] private Toggle _wai_createAlliances;
    [SerializeField] private Toggle _wai_leaveAlliances;
    [SerializeField] private Slider _wai_allianceSize;
    [SerializeField] private Toggle _wai_revolts;
    [SerializeField] private Toggle _wai_revoltNewNations;
    [SerializeField] private Toggle _wai_coresFromRevolts;
    [SerializeField] private TMP_Dropdown _wai_revoltGeneration;
    [SerializeField] private Toggle _wai_createPuppets;
    [SerializeField] private Toggle _wai_puppetIntegration;
    [SerializeField] private Toggle _wai_puppetRevolts;
    [SerializeField] private Toggle _wai_corePurchases;
    [SerializeField] private Toggle _wai_donations;
    [SerializeField] private Toggle _wai_unions;
    [SerializeField] private Toggle _wai_allowRazing;

    [Header("Tools")]
    [SerializeField] private Toggle _t_spawnNations;
    [SerializeField] private Toggle _t_editTerritory;
    [SerializeField] private Toggle _t_spawnCities;
    [SerializeField] private Toggle _t_editTerrain;

    /// <summary>
    /// Written to AreaPainter.spawnSize with an (int) cast, which truncates: 2.7 becomes 2. The
    /// alliance slider rounds instead.
    /// </summary>
    [SerializeField] private Slider _spawnSize;
    [SerializeField] private Slider _t_territorySlider;
    [SerializeField] private TextMeshProUGUI _t_territorySelectedNation;

    /// <summary>
    /// PC and mobile mask widgets. SetupTools hides the mobile object, and UpdateTools repaints
    /// only the PC labels.
    /// </summary>
    [SerializeField] private GameObject _maskObject_PC;
    [SerializeField] private TooltipTrigger maskTooltip;
    [SerializeField] private Image _maskNationBackground_PC;
    [SerializeField] private TextMeshProUGUI _maskNation_PC;

    [SerializeField] private GameObject _maskObject_Mobile;
    /// <summary>
    /// Drives AreaPainter.usingBucket through BucketToolSwitched.
    /// </summary>
    [SerializeField] private Toggle bucketTool;
    [SerializeField] private Image _maskNationBackground_Mobile;
    [SerializeField] private TextMeshProUGUI _maskNation_Mobile;
    [SerializeField] private Toggle _maskToggle_Mobile;
    [SerializeField] private Button _maskClearButton_Mobile;

    [SerializeField] private Toggle ignoreOwnedTiles;
    [SerializeField] private Toggle _t_coreToggle;
    [SerializeField] private Slider _t_terrainSlider;
    /// <summary>
    /// Its parent object is shown or hidden each frame by UpdateTools, following
    /// AreaPainter.terrainMaskActive.
    /// </summary>
    [SerializeField] private Image terrainMaskImage;
    [SerializeField] private TooltipTrigger terrainMaskTooltip;

    #region Initializing 
    private void Start()
    {
        // Both setup methods run before SetActive(false), so the tool listeners already exist when
        // TurnOffAllTools runs.
        SetupTools();
        SetupWorldAISettings();
        // Switching off a tool that is already off does not raise onValueChanged, so ToolSwitch
        // and its pause fire here only if a toggle started on.
        SetActive(false);
    }

    private void Update()
    {
        // Repaints the indicators every frame, including while the view is hidden.
        UpdateTools();
    }

    /// <summary>
    /// Opening re-reads two toggles from AreaPainter. If a value differs, its listener fires; for
    /// ignoreOwnedTiles that also clears the mask nation.
    /// </summary>
    public void SetActive(bool state)
    {
        //Configure values on open
        if (state)
        {
            _t_coreToggle.isOn = AreaPainter.Instance.spawnCitiesAsCores;
            ignoreOwnedTiles.isOn = AreaPainter.Instance.ignoreOwnedTiles;
        }

        // Each tool that was on fires ToolSwitch as it goes off, so the painter ends on
        // PaintType.None and the game is paused.
        if (!state)
            TurnOffAllTools();

        _viewObject.SetActive(state);
    }

    private void SetupWorldAISettings()
    {
        //Sets startup instructions
        _wai_loopingMap.isOn = WorldAISettings.Instance.aiSettings.loopingMap;
        _wai_startWars.isOn = WorldAISettings.Instance.aiSettings.startWars;
        _wai_alwaysAnnex.isOn = WorldAISettings.Instance.aiSettings.alwaysAnnex;
        _wai_majorBattles.isOn = WorldAISettings.Instance.aiSettings.majorBattles;
        _wai_joinAlliances.isOn = WorldAISettings.Instance.aiSettings.joinAlliances;
        _wai_createAlliances.isOn = WorldAISettings.Instance.aiSettings.createAlliances;
        _wai_leaveAlliances.isOn = WorldAISettings.Instance.aiSettings.leaveAlliances;
        _wai_allianceSize.value = WorldAISettings.Instance.aiSettings.allianceSize;
        _wai_corePurchases.isOn = WorldAISettings.Instance.aiSettings.corePurchases;
        _wai_donations.isOn = WorldAISettings.Instance.aiSettings.donations;
        _wai_unions.isOn = WorldAISettings.Instance.aiSettings.unifications;
        _wai_revolts.isOn = WorldAISettings.Instance.aiSettings.revolts;
        _wai_revoltNewNations.isOn = WorldAISettings.Instance.aiSettings.revoltNewNations;
        _wai_coresFromRevolts.isOn = WorldAISettings.Instance.aiSettings.coresFromRevolts;
        // Each list position is cast to and from AISettings.RevoltGenerationType, so these four
        // labels must stay in the enum's declared order.
        _wai_revoltGeneration.ClearOptions();
        _wai_revoltGeneration.AddOptions(new List<string>() { LocalizationSystem.Localize("was_rg_manhattan"), LocalizationSystem.Localize("was_rg_euclidean"), LocalizationSystem.Localize("was_rg_random"), LocalizationSystem.Localize("was_rg_classic") });
        // Set before the listener below is attached, so this does not write back into the
        // settings.
        _wai_revoltGeneration.value = (int)WorldAISettings.Instance.aiSettings.revoltGeneration;
        _wai_createPuppets.isOn = WorldAISettings.Instance.aiSettings.createPuppets;
        _wai_puppetIntegration.isOn = WorldAISettings.Instance.aiSettings.puppetIntegration;
        _wai_puppetRevolts.isOn = WorldAISettings.Instance.aiSettings.puppetRevolts;
        _wai_allowRazing.isOn = WorldAISettings.Instance.aiSettings.allowRazing;
        _wai_combatEfficiency.ClearOptions();
        // Same index-to-enum rule as revolt generation, here with AISettings.CombatEfficiencyType.
        _wai_combatEfficiency.AddOptions(new List<string>() { LocalizationSystem.Localize("was_ce_dynamic"), LocalizationSystem.Localize("was_ce_random"), LocalizationSystem.Localize("was_ce_progressive"), LocalizationSystem.Localize("was_ce_static") });
        _wai_combatEfficiency.value = (int)WorldAISettings.Instance.aiSettings.combatEfficiency;

        // Every listener writes into the shared aiSettings object at once, with no validation or
        // batching.
        _wai_loopingMap.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.loopingMap = isOn;
        });
        _wai_startWars.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.startWars = isOn;
        });
        _wai_alwaysAnnex.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.alwaysAnnex = isOn;
        });
        _wai_majorBattles.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.majorBattles = isOn;
        });
        _wai_joinAlliances.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.joinAlliances = isOn;
        });
        _wai_createAlliances.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.createAlliances = isOn;
        });
        _wai_leaveAlliances.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.leaveAlliances = isOn;
        });
        _wai_allianceSize.onValueChanged.AddListener((value) =>
        {
            // Mathf.RoundToInt rounds halves to the even integer: 2.5 gives 2 and 3.5 gives 4.
            WorldAISettings.Instance.aiSettings.allianceSize = Mathf.RoundToInt(value);
        });
        _wai_corePurchases.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.corePurchases = isOn;
        });
        _wai_donations.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.donations = isOn;
        });
        _wai_unions.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.unifications = isOn;
        });
        _wai_revolts.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.revolts = isOn;
        });
        _wai_revoltNewNations.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.revoltNewNations = isOn;
        });
        _wai_coresFromRevolts.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.coresFromRevolts = isOn;
        });
        _wai_revoltGeneration.onValueChanged.AddListener((valueIndex) =>
        {
            WorldAISettings.Instance.aiSettings.revoltGeneration = (AISettings.RevoltGenerationType)valueIndex;
        });
        _wai_allowRazing.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.allowRazing = isOn;
        });
        _wai_createPuppets.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.createPuppets = isOn;
        });
        _wai_puppetIntegration.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.puppetIntegration = isOn;
        });
        _wai_puppetRevolts.onValueChanged.AddListener((isOn) =>
        {
            WorldAISettings.Instance.aiSettings.puppetRevolts = isOn;
        });
        _wai_combatEfficiency.onValueChanged.AddListener((valueIndex) =>
        {
            WorldAISettings.Instance.aiSettings.combatEfficiency = (AISettings.CombatEfficiencyType)valueIndex;
        });
    }

    private void SetupTools()
    {
        _maskObject_Mobile.SetActive(false);
        // Both tooltips take the same two sprite tags after their own localization key.
        maskTooltip.SetLocParameters("", "gm_mask_tooltip", "<sprite name=alt>", "<sprite name=ml>");
        terrainMaskTooltip.SetLocParameters("", "gm_terrain_mask_tooltip", "<sprite name=alt>", "<sprite name=ml>");
        // Seeded before the listeners are attached, so AreaPainter is not written back or cleared
        // during setup.
        _t_coreToggle.isOn = AreaPainter.Instance.spawnCitiesAsCores;
        ignoreOwnedTiles.isOn = AreaPainter.Instance.ignoreOwnedTiles;

        // All four tool toggles share ToolSwitch. A change to any one of them re-evaluates all
        // four.
        _t_spawnNations.onValueChanged.AddListener(ToolSwitch);
        _t_editTerrain.onValueChanged.AddListener(ToolSwitch);
        _t_terrainSlider.onValueChanged.AddListener(TerrainSizeChanged);
        _t_editTerritory.onValueChanged.AddListener(ToolSwitch);
        _t_territorySlider.onValueChanged.AddListener(TerritorySizeChanged);
        bucketTool.onValueChanged.AddListener(BucketToolSwitched);
        // Changing this flag also clears AreaPainter's mask nation.
        ignoreOwnedTiles.onValueChanged.AddListener((isOn) =>
        {
            AreaPainter.Instance.ignoreOwnedTiles = isOn;
            AreaPainter.Instance.ClearMaskNation();
        });
        _t_spawnCities.onValueChanged.AddListener(ToolSwitch);
        _t_coreToggle.onValueChanged.AddListener((isOn) =>
        {
            AreaPainter.Instance.spawnCitiesAsCores = isOn;
        });
        _spawnSize.onValueChanged.AddListener((value) =>
        {
            AreaPainter.Instance.spawnSize = (int)value;
        });
    }

    /// <summary>
    /// Rebuilds the brush only while the Territory tool is active. It uses AreaPainter.brushSize,
    /// not the territory slider.
    /// </summary>
    private void BucketToolSwitched(bool isOn)
    {
        //Update territory change
        AreaPainter.Instance.usingBucket = isOn;
        if (AreaPainter.Instance.paintType == AreaPainter.PaintType.Territory)
            AreaPainter.Instance.UpdateBrushMesh(AreaPainter.Instance.brushSize);
    }

    /// <summary>
    /// Ignores isOn and reads all four toggles in priority order: nations, terrain, territory,
    /// cities, then None. If two are on, the earlier one wins. For example, turning territory off
    /// while terrain stays on selects Terrain with the terrain slider's value.
    /// </summary>
    private void ToolSwitch(bool isOn)
    {
        // Pauses on every tool change, including switching a tool off.
        PauseManager.Instance.PauseGame();

        //Update Area Painter if state changed
        if (_t_spawnNations.isOn)
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.Nation);
        else if (_t_editTerrain.isOn)
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.Terrain, _t_terrainSlider.value);
        else if (_t_editTerritory.isOn)
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.Territory, _t_territorySlider.value);
        else if (_t_spawnCities.isOn)
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.City);
        else
            AreaPainter.Instance.SelectPaintTool(AreaPainter.PaintType.None);
    }

    /// <summary>
    /// Each assignment that changes a toggle fires ToolSwitch, so in-between states may briefly
    /// select another on tool before the last change leaves None.
    /// </summary>
    public void TurnOffAllTools()
    {
        _t_spawnNations.isOn = false;
        _t_spawnCities.isOn = false;
        _t_editTerritory.isOn = false;
        _t_editTerrain.isOn = false;
    }

    /// <summary>
    /// Reports whether any tool toggle is on, whether or not the view is shown.
    /// </summary>
    public bool IsActive()
    {
        return _t_spawnNations.isOn || _t_spawnCities.isOn || _t_editTerritory.isOn || _t_editTerrain.isOn;
    }

    /// <summary>
    /// The (int) cast truncates, so 4.9 gives a size of 4. When the Terrain tool is not active, the
    /// slider value is picked up later by ToolSwitch.
    /// </summary>
    private void TerrainSizeChanged(float size)
    {
        //Update brush if current with brush 
        if (AreaPainter.Instance.paintType == AreaPainter.PaintType.Terrain)
            AreaPainter.Instance.UpdateBrushMesh((int)size);
    }

    private void TerritorySizeChanged(float size)
    {
        //Update brush if current with brush 
        if (AreaPainter.Instance.paintType == AreaPainter.PaintType.Territory)
            AreaPainter.Instance.UpdateBrushMesh((int)size);
    }
    #endregion

    #region UI
    /// <summary>
    /// When no nation is selected, or the selected one is destroyed, the label shows a localized
    /// placeholder on a grey background.
    /// </summary>
    private void UpdateTools()
    {
        //Update UI with new info
        if (Session.Instance.selectedNation != null && !Session.Instance.selectedNation.destroyed)
        {
            _t_territorySelectedNation.text = Session.Instance.selectedNation.name;
            _t_territorySelectedNation.color = Session.Instance.selectedNation.GetTextColor();
            // The nation's colour goes on the Image of the label's parent, looked up with
            // GetComponent every frame.
            _t_territorySelectedNation.transform.parent.GetComponent<Image>().color = Session.Instance.selectedNation.color;
        }
        else
        {
            _t_territorySelectedNation.text = LocalizationSystem.Localize("gm_no_nation_selected");
            _t_territorySelectedNation.color = Color.black;
            _t_territorySelectedNation.transform.parent.GetComponent<Image>().color = new Color32(185, 185, 185, 255);
        }

        // A null mask means masking is off, which shows the localized disabled text on grey.
        if (AreaPainter.Instance.mask != null)
        {
            _maskNation_PC.text = AreaPainter.Instance.mask.name;
            _maskNation_PC.color = AreaPainter.Instance.mask.GetTextColor();
            _maskNationBackground_PC.color = AreaPainter.Instance.mask.color;
        }
        else
        {
            _maskNation_PC.text = LocalizationSystem.Localize("gm_mask_disabled");
            _maskNation_PC.color = Color.black;
            _maskNationBackground_PC.color = new Color32(185, 185, 185, 255);
        }

        // Shows or hides the terrain-mask swatch to follow AreaPainter.terrainMaskActive. Each
        // branch sets the colour before the swatch can be seen.
        if (terrainMaskImage.transform.parent.gameObject.activeSelf)
        {
            // Hides the swatch on the frame the mask turns off; the colour below is still assigned
            // on that frame.
            if (!AreaPainter.Instance.terrainMaskActive)
                terrainMaskImage.transform.parent.gameObject.SetActive(false);

            terrainMaskImage.color = MapUtils.GetBeautifulTerrainColor(AreaPainter.Instance.terrainMask);
        }
        else
        {
            if (AreaPainter.Instance.terrainMaskActive)
            {
                terrainMaskImage.color = MapUtils.GetBeautifulTerrainColor(AreaPainter.Instance.terrainMask);
                terrainMaskImage.transform.parent.gameObject.SetActive(true);
            }
        }
    }
    #endregion
}
