/*
 * Keeps two parallel sets of map view toggles, one for the setup screen and one for the in-game
 * screen, in step with Settings and the Map's target mode. Start hooks Session's setup and active
 * state events. The setup handler wires the setup toggles. Entering the active state strips those
 * listeners, then seeds and wires the in-game set. Keys F1 to F6 flip whichever set matches the
 * current state, and this fires the same listeners as a click. DetermineMapMode reduces the
 * toggles to a single map mode by a fixed priority and redraws the whole map.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class DoubleToggleManager : MySingleton<DoubleToggleManager>
{
    [SerializeField] public Toggle maskToggleMobileSetup;
    [SerializeField] public Toggle maskToggleMobileInGame;
    [SerializeField] public Toggle diplomaticViewSetup;
    [SerializeField] Toggle diplomaticViewInGame;
    [SerializeField] Toggle diplomaticViewInGame_Mobile;
    [SerializeField] Toggle allianceViewSetup;
    [SerializeField] Toggle allianceViewInGame;
    [SerializeField] Toggle allianceViewInGame_Mobile;
    [SerializeField] Toggle warsViewInSetup;
    [SerializeField] Toggle warsViewInGame;
    [SerializeField] Toggle warsViewInGame_Mobile;
    [SerializeField] Toggle puppetViewSetup;
    [SerializeField] Toggle puppetViewInGame;
    [SerializeField] Toggle puppetViewInGame_Mobile;
    [SerializeField] Toggle terrainViewSetup;
    [SerializeField] Toggle terrainViewInGame;
    [SerializeField] Toggle terrainViewInGame_Mobile;
    [SerializeField] Toggle incomeViewInGame;
    [SerializeField] Toggle incomeViewInGame_Mobile;
    [SerializeField] Toggle nationNamesSetup;
    [SerializeField] Toggle nationNamesInGame;
    [SerializeField] Toggle cityNamesSetup;
    [SerializeField] Toggle cityNamesInGame;
    [SerializeField] TMP_Dropdown nameDropdownSetup;
    [SerializeField] TMP_Dropdown nameDropdownInGame;

    private void Start()
    {
        Session.Instance.setupStateStarted += InitializeSetupToggles;
        Session.Instance.activeStateStarted += InitializeInGameToggles;
    }

    private void InitializeSetupToggles()
    {
        // Values are assigned before any listener is attached, so seeding the toggles writes
        // nothing back to Settings.
        nationNamesSetup.isOn = Settings.displayNationNames;
        cityNamesSetup.isOn = Settings.displayCityNames;
        InitializeNameDropdown(nameDropdownSetup);
        diplomaticViewSetup.onValueChanged.AddListener(DiplomaticViewSetupChanged);
        allianceViewSetup.onValueChanged.AddListener(DetermineMapMode);
        puppetViewSetup.onValueChanged.AddListener(DetermineMapMode);
        terrainViewSetup.onValueChanged.AddListener(DetermineMapMode);
        warsViewInSetup.onValueChanged.AddListener(DetermineMapMode);
        maskToggleMobileSetup.onValueChanged.AddListener(MaskToggleChanged);
        // The name toggles write straight into Settings and trigger no map redraw here.
        nationNamesSetup.onValueChanged.AddListener((isOn) => Settings.displayNationNames = isOn);
        cityNamesSetup.onValueChanged.AddListener((isOn) => Settings.displayCityNames = isOn);
    }

    private void InitializeInGameToggles()
    {
        //InGame toggles switch off and on when clicking on them. So we need to remove previous listeners first
        diplomaticViewSetup.onValueChanged.RemoveAllListeners();
        // Only the listeners are removed; the setup toggles keep their isOn values.
        allianceViewSetup.onValueChanged.RemoveAllListeners();
        puppetViewSetup.onValueChanged.RemoveAllListeners();
        warsViewInSetup.onValueChanged.RemoveAllListeners();
        terrainViewSetup.onValueChanged.RemoveAllListeners();
        nameDropdownSetup.onValueChanged.RemoveAllListeners();
        nationNamesSetup.onValueChanged.RemoveAllListeners();
        cityNamesSetup.onValueChanged.RemoveAllListeners();
        maskToggleMobileSetup.onValueChanged.RemoveAllListeners();


        // The mobile in-game toggles are hidden and get no listeners here.
        diplomaticViewInGame_Mobile.gameObject.SetActive(false);
        allianceViewInGame_Mobile.gameObject.SetActive(false);
        puppetViewInGame_Mobile.gameObject.SetActive(false);
        warsViewInGame_Mobile.gameObject.SetActive(false);
        incomeViewInGame_Mobile.gameObject.SetActive(false);
        terrainViewInGame_Mobile.gameObject.SetActive(false);

        // The in-game toggles are seeded from Settings.diploView and from the Map's current mode,
        // so views chosen during setup carry into the game. This happens before the listeners
        // below are attached, so seeding does not call DetermineMapMode. The income toggle is not
        // seeded and keeps whatever value it has.
        diplomaticViewInGame.isOn = Settings.diploView;
        allianceViewInGame.isOn = MySingleton<Map>.Instance.isAllianceView();
        puppetViewInGame.isOn = MySingleton<Map>.Instance.isPuppetView();
        warsViewInGame.isOn = MySingleton<Map>.Instance.isWarsView();
        terrainViewInGame.isOn = MySingleton<Map>.Instance.isTerrainView();

        diplomaticViewInGame.onValueChanged.AddListener(DiplomaticViewInGameChanged);
        allianceViewInGame.onValueChanged.AddListener(DetermineMapMode);
        puppetViewInGame.onValueChanged.AddListener(DetermineMapMode);
        warsViewInGame.onValueChanged.AddListener(DetermineMapMode);
        terrainViewInGame.onValueChanged.AddListener(DetermineMapMode);
        incomeViewInGame.onValueChanged.AddListener(DetermineMapMode);

        // Seeding comes before listening here too, for the same reason.
        nationNamesInGame.isOn = Settings.displayNationNames;
        cityNamesInGame.isOn = Settings.displayCityNames;
        nationNamesInGame.onValueChanged.AddListener((isOn) => Settings.displayNationNames = isOn);
        cityNamesInGame.onValueChanged.AddListener((isOn) => Settings.displayCityNames = isOn);

        InitializeNameDropdown(nameDropdownInGame);
        maskToggleMobileInGame.onValueChanged.AddListener(MaskToggleChanged);



    }

    private void Update()
    {
        // Keyboard.current is null when no keyboard is present, and then every hotkey is skipped.
        if (Keyboard.current == null) return;
        if (Keyboard.current.f1Key.wasPressedThisFrame)
        {
            if (Session.Instance.activeStateOn)
            {
                // Assigning isOn raises onValueChanged, so a key press runs the same handler as
                // clicking the toggle.
                diplomaticViewInGame.isOn = !diplomaticViewInGame.isOn;
            }
            else
            {
                diplomaticViewSetup.isOn = !diplomaticViewSetup.isOn;
            }
        }

        if (Keyboard.current.f2Key.wasPressedThisFrame)
        {
            if (Session.Instance.activeStateOn)
            {
                allianceViewInGame.isOn = !allianceViewInGame.isOn;
            }
            else
            {
                allianceViewSetup.isOn = !allianceViewSetup.isOn;
            }
        }

        if (Keyboard.current.f3Key.wasPressedThisFrame)
        {
            if (Session.Instance.activeStateOn)
            {
                puppetViewInGame.isOn = !puppetViewInGame.isOn;
            }
            else
            {
                puppetViewSetup.isOn = !puppetViewSetup.isOn;
            }
        }

        if (Keyboard.current.f4Key.wasPressedThisFrame)
        {
            if (Session.Instance.activeStateOn)
            {
                warsViewInGame.isOn = !warsViewInGame.isOn;
            }
            else
            {
                warsViewInSetup.isOn = !warsViewInSetup.isOn;
            }
        }
        // F5 acts only in game, because the setup screen has no income toggle.
        if (Keyboard.current.f5Key.wasPressedThisFrame && Session.Instance.activeStateOn)
        {
            incomeViewInGame.isOn = !incomeViewInGame.isOn;
        }

        if (Keyboard.current.f6Key.wasPressedThisFrame)
        {
            if (Session.Instance.activeStateOn)
            {
                terrainViewInGame.isOn = !terrainViewInGame.isOn;
            }
            else
            {
                terrainViewSetup.isOn = !terrainViewSetup.isOn;
            }
        }
    }

    private void InitializeNameDropdown(TMP_Dropdown nameDropdown)
    {
        // The dropdown is cleared first so options are not appended twice. Option index i is cast
        // to Settings.NationDisplay value i, so the order of the three entries must follow that
        // enum's numbering.
        nameDropdown.ClearOptions();
        nameDropdown.AddOptions(new System.Collections.Generic.List<string>()
        {
            LocalizationSystem.Localize("do_names_mixed"),
            LocalizationSystem.Localize("do_names_large"),
            LocalizationSystem.Localize("do_names_small"),
        });
        // The value is set before the listener is added, so seeding does not write back to
        // Settings.
        nameDropdown.value = (int)Settings.displayNameLook;
        nameDropdown.onValueChanged.AddListener(NameDropdownChanged);
    }
    public bool NameDropdownOpen()
    {
        // Only the in-game dropdown is checked.
        return nameDropdownInGame.IsExpanded;
    }
    private void NameDropdownChanged(int index)
    {
        Settings.displayNameLook = (Settings.NationDisplay)index;
    }
    private void MaskToggleChanged(bool isOn)
    {
        // Both mask toggles drive the same AreaPainter switch.
        AreaPainter.Instance.SetAlt(isOn);
    }
    public bool MaskToggleIsActive()
    {
        return maskToggleMobileSetup.isOn || maskToggleMobileInGame.isOn;
    }
    public void TurnOffMaskToggle()
    {
        maskToggleMobileSetup.isOn = false;
        maskToggleMobileInGame.isOn = false;
        // This explicit call covers a toggle that is already off or has no listener attached, such
        // as the setup one after the game has started; in those cases setting isOn did not reach
        // MaskToggleChanged.
        AreaPainter.Instance.SetAlt(false);
    }

    /// <summary>
    /// The defaulted bool lets the method serve as a Toggle listener and also be called without
    /// arguments. When several toggles are on, the first match wins in the order Terrain, Puppet,
    /// Alliance, Income, Wars. For example, Alliance and Wars both on gives MapMode.Alliance.
    /// </summary>
    private void DetermineMapMode(bool _ = true)
    {
        if (Session.Instance.activeStateOn)
        {
            MySingleton<Map>.Instance.setTargetMapMode(
                terrainViewInGame.isOn ? MapMode.Terrain :
                puppetViewInGame.isOn ? MapMode.Puppet :
                allianceViewInGame.isOn ? MapMode.Alliance :
                incomeViewInGame.isOn ? MapMode.Income :
                warsViewInGame.isOn ? MapMode.Wars :
                MapMode.Normal);
        }
        else
        {
            // The setup branch has no Income mode.
            MySingleton<Map>.Instance.setTargetMapMode(
                terrainViewSetup.isOn ? MapMode.Terrain :
                puppetViewSetup.isOn ? MapMode.Puppet :
                allianceViewSetup.isOn ? MapMode.Alliance :
                warsViewInSetup.isOn ? MapMode.Wars :
                MapMode.Normal);
        }
        // The whole map is redrawn on every call, even when the mode is unchanged.
        MySingleton<Map>.Instance.UpdateWholeMap();
    }

    private void DiplomaticViewInGameChanged(bool isOn)
    {
        // Only the in-game toggle stores the choice in Settings.diploView; the map is redrawn only
        // when a nation is selected.
        Settings.diploView = isOn;
        if (Session.Instance.selectedNation != null)
        {
            MySingleton<Map>.Instance.UpdateWholeMap();
        }
    }

    private void DiplomaticViewSetupChanged(bool isOn)
    {
        // The setup toggle does not write Settings.diploView; it only redraws, and only when a
        // nation is selected.
        if (Session.Instance.selectedNation != null)
        {
            MySingleton<Map>.Instance.UpdateWholeMap();
        }
    }


}
