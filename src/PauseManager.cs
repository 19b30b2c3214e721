/*
 * Runs the pause icon and the in-game menu: pausing, resuming, saving under a chosen name,
 * restarting, quitting and the save-history preference. Pausing only sets
 * Session.Instance.gamePaused, while resuming also restores Time.timeScale from gameSpeed and
 * starts the music the first time an active simulation is resumed. The menu and the game pause are
 * separate states: ShowMenu pauses only when a simulation is active, and HideMenu does not resume.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Newtonsoft.Json;
using DG.Tweening;
using System;
using Steamworks;

public class PauseManager : MySingleton<PauseManager>
{
    [Header("Normal Pause")]
    public GameObject pauseIcon;
    [Header("Main Menu")]
    public GameObject menu;
    public Button resume;
    public Button save;
    public Button settings;
    public Button controls, restart, quit;

    [SerializeField] private Toggle saveHistoryToggle;
    [SerializeField] private Button saveHistoryHintMobile;
    [SerializeField] private GameObject settingsMenu;

    void Start()
    {
        resume.onClick.AddListener(HideMenu);
        restart.onClick.AddListener(OnRestart);
        settings.onClick.AddListener(OnSettings);
        controls.onClick.AddListener(OnControls);
        quit.onClick.AddListener(OnQuit);
        save.onClick.AddListener(SaveGame);

        // The preference is stored as an int that defaults to 0 (off) and is applied to Settings
        // and the toggle before the listener is added, so loading it does not write it back.
        saveHistoryToggle.isOn = Settings.saveHistory = Convert.ToBoolean(PlayerPrefs.GetInt("saveHistory",0));
        saveHistoryToggle.onValueChanged.AddListener(HistorySettingChanged);
    }

    void HistorySettingChanged(bool isOn)
    {
        Settings.saveHistory = isOn;
        PlayerPrefs.SetInt("saveHistory", Convert.ToInt32(isOn));
    }

    void OnControls()
    {
        // The empty callback means continuing only closes the window.
        MySingleton<ModalWindowPanel>.Instance.ShowContinue(LocalizationSystem.Localize("pm_controls"), GetControlsText(), () => { });
    }

    string GetControlsText()
    {
        // The sprite-tag strings are passed as format arguments into the localized controls text.
        return LocalizationSystem.Localize("pm_controls_explain",
            "<sprite name=w><sprite name=a><sprite name=s><sprite name=d> or <sprite name=ku><sprite name=kd><sprite name=kl><sprite name=kr>\n",
            "<sprite name=q><sprite name=e> or <sprite=98><sprite=91> or <sprite name=mm>\n",
            "<sprite name=f>\n",
            "<sprite name=f11>");
    }

    void OnSettings()
    {
        settingsMenu.SetActive(true);
    }

    void SaveGame()
    {
            // The name is checked with ExcludePath and stored as the filename before the existence
            // check. An existing file is only overwritten after confirmation, and each completed
            // save sets initState to PlaySave.
            MySingleton<ModalInputPanel>.Instance.ShowLoc(
        "pm_save", "pm_save_name", MySingletonPersistent<PersistentDataManager>.Instance.GetDataCollection().filename, 1, name =>
        {
            MySingletonPersistent<PersistentDataManager>.Instance.SetFilename(name);
            if (MySingletonPersistent<PersistentDataManager>.Instance.DoesCustomFileExist(name, false))
            {
                MySingleton<ModalWindowPanel>.Instance.Show(
                    LocalizationSystem.Localize("pm_save_replace_h"), LocalizationSystem.Localize("pm_save_replace_d", name),
                    () => { MySingletonPersistent<PersistentDataManager>.Instance.SaveGame(false); Settings.initState = SimStartState.PlaySave; });
            }
            else
            {
                MySingletonPersistent<PersistentDataManager>.Instance.SaveGame(false);
                Settings.initState = SimStartState.PlaySave;
            }
        },TextValidator.ValidationType.ExcludePath);
    }


    public void TogglePause()
    {
        // Ignored while any of these modals, the history log, the menu or the area painter is
        // open.
        if (MySingleton<ModalInputPanel>.Instance.isActive || 
            MySingleton<ModalFlagWindow>.Instance.isActive || 
            MySingleton<HistoryLogManager>.Instance.isActive ||
            Session.Instance.showMenu || MySingleton<AreaPainter>.Instance.IsActive())
            return;

        SetPause(!Session.Instance.gamePaused);
    }
    void SetPause(bool state)
    {
        if (state)
            PauseGame();
        else
            ResumeGame();
    }

    // Pausing and resuming the game
    public void PauseGame()
    {
        pauseIcon.SetActive(true);
        Session.Instance.gamePaused = true;
    }

    void ResumeGame()
    {
        pauseIcon.SetActive(false);
        Session.Instance.gamePaused = false;
        // Time.timeScale is set to gameSpeed on every resume.
        Time.timeScale = Session.Instance.gameSpeed;

        // Music fades in over 3 seconds on the first resume of an active simulation only.
        if (!Session.Instance.musicStarted && Session.Instance.activeStateOn)
        {
            MySingleton<MusicStarter>.Instance.FadeMusicIn(3f);
            Session.Instance.musicStarted = true;
        }
    }

    public void HandleShowMenu()
    {
        // With settings open, this input closes only the settings menu; otherwise it toggles the
        // main menu.
        if (!settingsMenu.activeSelf)
        {
            if (Session.Instance.showMenu)
                HideMenu();
            else
                ShowMenu();
        }
        else
            settingsMenu.SetActive(false);
    }

    public void ShowMenu()
    {
        Session.Instance.showMenu = true;
        // Registers this as a movement blocker until HideMenu removes it.
        MySingleton<Inputs>.Instance.movementBlockers.Add(this);
        menu.SetActive(true);
        // Disable saving when the game hasn't started yet
        save.interactable = Session.Instance.activeStateOn;
        if (Session.Instance.activeStateOn)
            PauseGame();
    }

    public void HideMenu()
    {
        Session.Instance.showMenu = false;
        MySingleton<Inputs>.Instance.movementBlockers.Remove(this);
        menu.SetActive(false);
    }

    public void OnRestart()
    {
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("pm_restart", "pm_restart_d", () =>
        {
            MySingleton<FadeCanvas>.Instance.FadeToScene(1);
        });
    }

    public void OnQuit()
    {
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("quit_to_menu", "pm_quit_d", () =>
        {
            // Stats are recorded before leaving. Play time is converted from seconds to hours
            // (7200 s gives 2), and the null checks skip all of this when no stats manager exists.
            MySingletonPersistent<SteamStatsManager>.Instance?.AddToAndApplyActionsTakenStat();
            MySingletonPersistent<SteamStatsManager>.Instance?.AddToAndApplyPlayTimeStat(Session.Instance.GetRealTimeSpentInSimulation() / 3600f);
            MySingletonPersistent<SteamStatsManager>.Instance?.StoreSteamStats();
            MySingleton<FadeCanvas>.Instance.FadeToScene(0);
        });
    }
}
