/*
 * Runs the main menu scene: it plays the logo and button-row intro on the first visit of a
 * session, wires the section toggles and buttons, and slides section pages in and out.
 * Settings.gameOpened chooses between the animated intro and a one-frame-delayed snap to the final
 * row position. Each toggle listener goes through ShowSceen. On the first click, ShowSceen cancels
 * the intro, lifts the logo and row and fades out the winter background, then picks a slide
 * direction from the current and new page. Language buttons pass a name that is parsed into
 * LocalizationSystem.Language, applied and shown as a flag icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AssetKits.ParticleImage;
using TMPro;
using UnityEngine.SceneManagement;
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Used here only to fade out the winter effect on the first page change.
    /// </summary>
    [SerializeField] private BackgroundManager backgroundManager;
    [SerializeField] private RectTransform logo;
    [SerializeField] private ParticleImage particleImage;
    [SerializeField] private TextMeshProUGUI versionNumber;
    /// <summary>
    /// TransitionButtonRowAnchors anchors this row to the top edge, after which its
    /// anchoredPosition is measured from that edge.
    /// </summary>
    [SerializeField] private RectTransform mainButtonRow;
    [SerializeField] private Sprite startsSprite;
    [Space(10)]
    [SerializeField] private Toggle newGameTgl;
    [SerializeField] private Toggle loadGameTgl;
    [SerializeField] private Toggle scenariosTgl;
    [SerializeField] private Toggle settingsTgl;
    [SerializeField] private Toggle creditsTgl;
    [SerializeField] private Button quitBtn;
    [SerializeField] private Button languageButton;
    [SerializeField] private Image currentLanguageIcon;
    [SerializeField] private Button englishButton;
    [Space(10)]
    [SerializeField] private RectTransform languageView;
    [SerializeField] private RectTransform newGameView;
    [SerializeField] private RectTransform loadGameView;
    [SerializeField] private RectTransform scenariosView;
    [SerializeField] private RectTransform settingsView;
    [SerializeField] private RectTransform creditsView;
    [Space(10)]
    [SerializeField] private Sprite english;
    [SerializeField] private Sprite chinese;
    [SerializeField] private Sprite german;
    [SerializeField] private Sprite polish;
    [SerializeField] private Sprite russian;
    [SerializeField] private Sprite ukrainian;
    [SerializeField] private Sprite italian;
    [SerializeField] private Sprite french;
    [SerializeField] private Sprite spanish;
    [SerializeField] private Sprite spanish_latam;
    [SerializeField] private Sprite portuguese;
    [SerializeField] private Sprite finnish;
    [SerializeField] private Sprite turkish;
    [SerializeField] private Sprite japanese;

    /// <summary>
    /// Duration in seconds of every page slide and of the one-time shift of the logo and row.
    /// </summary>
    const float TRANSITION_TIME = 0.25f;

    /// <summary>
    /// Assigned only when the intro plays; ShowSceen kills it if the player clicks before it
    /// finishes.
    /// </summary>
    Sequence introSequence;
    /// <summary>
    /// Page currently in view. It is null until the first toggle click, which makes ShowSceen raise
    /// the first page from below.
    /// </summary>
    RectTransform currentScreen;

    /// <summary>
    /// False until the first page is shown; ShowSceen uses it to run the logo and row shift once.
    /// </summary>
    bool firstClick;

    #region UnityCallbacks
    void Start()
    {
        Cursor.visible = true;
        // timeScale is reset to 1 in case it was left at another value, since the DOTween tweens
        // and the loading ball's rotation use scaled time.
        Time.timeScale = 1f;

        // gameOpened is a static setting set to true here, so the intro plays once and later
        // returns to the menu jump straight to the end layout.
        if (!Settings.gameOpened)
        {
            introSequence = DOTween.Sequence();

            // The logo starts at zero scale and the row at y=-10. The sequence waits 0.5s, scales
            // the logo up over 1s, moves the row to y=100 over 1s, and then swaps the row's
            // anchors.
            logo.localScale = Vector3.zero;
            mainButtonRow.anchoredPosition = new Vector2(0, -10);

            introSequence.SetDelay(0.5f)
                .Append(logo.DOScale(Vector3.one, 1))
                .Append(mainButtonRow.DOAnchorPos(new Vector2(0, 100), 1))
                .OnComplete(TransitionButtonRowAnchors);

            Settings.gameOpened = true;
        }
        else
        {
            StartCoroutine(UpdatePosition());
        }

        // get us the fade to black effect
        MySingleton<FadeCanvas>.Instance.FadeIn();

        // The stored int becomes a bool, so 0 (also the default when the key is absent) means not
        // accepted and any other value means accepted.
        Settings.workshopRulesAccepted = Convert.ToBoolean(PlayerPrefs.GetInt("workshopRulesAccepted"));
        SetLanguageBoxPosition();
        SetVersionNumber();
        UpdateCurrentLanguageIcon(LocalizationSystem.GetCurrentLanguage());
        SteamWorkshop.LoadCreatedItems();

        // On Steam Deck the screen is set to 1280 by 800 fullscreen; SteamManager.Initialized is
        // checked first so SteamUtils is queried only when Steam is initialized.
        if (SteamManager.Initialized && Steamworks.SteamUtils.IsSteamRunningOnSteamDeck())
        {
            Screen.SetResolution(1280, 800, true);
        }
        ActionService.SteamRichPresence("#Status_AtMainMenu");
        ActionService.DiscordRichPresence("At the Main Menu", "");
    }

    /// <summary>
    /// Listeners are added here and removed in OnDisable, so re-enabling the menu does not stack
    /// duplicate handlers.
    /// </summary>
    private void OnEnable()
    {
        //buttons listeners
        newGameTgl.onValueChanged.AddListener(NewGame);
        loadGameTgl.onValueChanged.AddListener(LoadGame);
        scenariosTgl.onValueChanged.AddListener(Scenarios);
        settingsTgl.onValueChanged.AddListener(Options);
        creditsTgl.onValueChanged.AddListener(Credits);
        quitBtn.onClick.AddListener(QuitGame);
        languageButton.onClick.AddListener(LanguageButtonPressed);
    }

    private void OnDisable()
    {
        // The diplomacy preset flag is written to PlayerPrefs as 0 or 1 every time the menu is
        // disabled.
        PlayerPrefs.SetInt("presetDiplomacy", Convert.ToInt32(Settings.presetDiplomacyAlliances));

        //remove listeners
        newGameTgl.onValueChanged.RemoveListener(NewGame);
        loadGameTgl.onValueChanged.RemoveListener(LoadGame);
        scenariosTgl.onValueChanged.RemoveListener(Scenarios);
        settingsTgl.onValueChanged.RemoveListener(Options);
        creditsTgl.onValueChanged.RemoveListener(Credits);
        quitBtn.onClick.RemoveListener(QuitGame);
        // The language button drops all its listeners, while every other control removes only the
        // handler added in OnEnable.
        languageButton.onClick.RemoveAllListeners();
    }
    #endregion

    // Column Layouts update their positioning of their children
    //   on start so force a coroutine to do this correctly 
    IEnumerator UpdatePosition() 
    {
        yield return null; // wait a frame to let the layout update first

        // The row is placed where the intro would have left it, y=100, so the anchor swap below
        // gives the same layout as the animated path.
        mainButtonRow.anchoredPosition = new Vector2(0, 100);
        TransitionButtonRowAnchors();
    }

    private void TransitionButtonRowAnchors()
    {// we're trying here to align the two without the row moving
     //   but anchors define the point for the object to detect the anchoredPosition off of
     //   xMin is where x=0, while xMax is x = 1.
     // This thus requires changing the anchor point first....
        Vector3 pos = mainButtonRow.position;
        // After this, anchoredPosition is measured from the top edge, which is why ShowSceen can
        // later move the row to y=-30, that is 30 units below the top.
        mainButtonRow.anchorMin = new Vector2(0, 1);
        mainButtonRow.anchorMax = new Vector2(1, 1);
        mainButtonRow.position = pos;
    }

    #region TogglerListeners
    private void NewGame(bool wasClicked)
    {
        // A toggle fires on both on and off changes. Only the on change for a page that is not
        // already shown does anything, so the off event from the previously active toggle is
        // ignored.
        if (!wasClicked || newGameView == currentScreen) return;
        ShowSceen(newGameView);
        newGameView.GetComponent<ListingPage_NewGame>().SelectFirst();
    }

    private void LoadGame(bool wasClicked)
    {
        if (!wasClicked || loadGameView == currentScreen) return;
        ShowSceen(loadGameView);
        loadGameView.GetComponent<ListingPage_LoadGame>().SelectFirst();
    }

    private void Scenarios(bool wasClicked)
    {
        if (!wasClicked || scenariosView == currentScreen) return;
        ShowSceen(scenariosView);
        scenariosView.GetComponent<ListingPage_Scenarios>().SelectFirst();
    }

    private void Options(bool wasClicked)
    {
        if (!wasClicked || settingsView == currentScreen) return;
        ShowSceen(settingsView);
    }

    private void Credits(bool wasClicked)
    {
        if (!wasClicked || creditsView == currentScreen) return;
        ShowSceen(creditsView);
    }

    private void QuitGame()
    {
        // Quitting happens only from the confirmation callback: PlayerPrefsManager.OnQuit runs
        // first, then the fade goes to scene index -1.
        MySingleton<ModalWindowPanel>.Instance.ShowLoc("quit_game", "are_you_sure", delegate
        {
            MySingletonPersistent<PlayerPrefsManager>.Instance.OnQuit();
            MySingleton<FadeCanvas>.Instance.FadeToScene(-1);
        });
    }
    #endregion


    private void ShowSceen(RectTransform newScreen)
    {// also shifts the buttonrow and logo when going from START to any other page

        // The first page change kills the intro sequence and any tween on the row, so a click in
        // the middle of the intro does not conflict with the shift below.
        if (firstClick == false)
        {
            firstClick = true;
            introSequence.Kill();
            mainButtonRow.DOKill();

            // shift logo/button row up
            logo.DOAnchorPos(new Vector2(0, logo.sizeDelta.y * 0.5f), TRANSITION_TIME);
            TransitionButtonRowAnchors();
            mainButtonRow.DOAnchorPos(new Vector2(0, -30), TRANSITION_TIME);
            // Disable raining snow on winter map
            backgroundManager.FadeOutWinter();
        }

        // With no page shown yet, there is nothing to push, so the new page starts one height
        // below and rises to zero. Otherwise the direction follows the fixed order newGame,
        // scenarios, loadGame, settings, credits: a page earlier in the order than the current one
        // slides in from the left, and a later one from the right. For example, scenarios from
        // loadGame slides right, and loadGame from newGame slides left.
        if (currentScreen == null)
        {// pushes screen upwards from beyond the bottom edge
            newScreen.anchoredPosition = new Vector2(0, -(newScreen).rect.height);
            newScreen.DOAnchorPos(Vector2.zero, TRANSITION_TIME);
        }
        else if (newScreen == newGameView 
                || (newScreen == scenariosView && currentScreen != newGameView)
                || (newScreen == loadGameView && (currentScreen == settingsView || currentScreen == creditsView))
                || (newScreen == settingsView && currentScreen == creditsView))
        {// pushes the current screen away right while pulling the left into viewport
            PushScreensToRight(newScreen);
        }
        else if ((newScreen == scenariosView && currentScreen == newGameView)
                || (newScreen == loadGameView && (currentScreen == scenariosView || currentScreen == newGameView))
                || (newScreen == settingsView && currentScreen != creditsView)
                || (newScreen == creditsView))
        {// pushes the current screen away left while pulling the right into viewport
            // Credits is last in the order, so it always arrives from the right, while newGame,
            // being first, always arrives from the left.
            PushScreensToLeft(newScreen);
        }

        // currentScreen is updated only after the slide starts, so the push methods can still move
        // the outgoing page.
        currentScreen = newScreen;
    }

    // Pushes the current screen away right while pulling the left into viewport
    private void PushScreensToRight(RectTransform newScreen)
    {
        // The new page starts one width to the left and slides to zero while the old one moves one
        // width right; on a 1920-wide page, the new one goes from -1920 to 0 and the old one ends
        // at 1920.
        newScreen.anchoredPosition = new Vector2(-newScreen.rect.width, 0);
        newScreen.DOAnchorPos(Vector2.zero, TRANSITION_TIME);
        currentScreen.DOAnchorPos(new Vector2(currentScreen.rect.width, 0), TRANSITION_TIME);
    }

    // Pushes the current screen away left while pulling the right into viewport
    private void PushScreensToLeft(RectTransform newScreen)
    {
        // Mirror of PushScreensToRight: the new page enters from +width and the old one leaves
        // towards -width.
        newScreen.anchoredPosition = new Vector2(newScreen.rect.width, 0);
        newScreen.DOAnchorPos(Vector2.zero, TRANSITION_TIME);
        currentScreen.DOAnchorPos(new Vector2(-currentScreen.rect.width, 0), TRANSITION_TIME);
    }

    #region LanguageButton
    void SetLanguageBoxPosition()
    {
        // The language box always starts hidden, and LanguageButtonPressed toggles it from there.
        languageView.gameObject.SetActive(false);
    }

    // Used by UI event of Language Button
    void LanguageButtonPressed()
    {
        // visually toggle the language box
        languageView.gameObject.SetActive(!languageView.gameObject.activeSelf);

        // Set nav for languageButton DOWN direction for when the box is active
        var nav = languageButton.navigation;
        // Pressing down from the language button reaches the English entry only while the box is
        // open; when the box is closed, the down link is cleared.
        nav.selectOnDown = languageView.gameObject.activeSelf ? englishButton : null;
        languageButton.navigation = nav;
    }

    // called by onClick events of the language buttons
    public void ChangeLanguage(string lang)
    {
        // parse the language to the enum
        LocalizationSystem.Language language = (LocalizationSystem.Language)Enum.Parse(typeof(LocalizationSystem.Language), lang);

        // change the language via the localization system
        LocalizationSystem.ChangeLanguage(language);

        // change the icon for the current language
        UpdateCurrentLanguageIcon(language);
    }

    // Update the icon of the current language button
    private void UpdateCurrentLanguageIcon(LocalizationSystem.Language lang)
    {
        switch (lang)
        {
            case LocalizationSystem.Language.English:
                currentLanguageIcon.sprite = english;
                break;

            case LocalizationSystem.Language.Finnish:
                currentLanguageIcon.sprite = finnish;
                break;

            case LocalizationSystem.Language.French:
                currentLanguageIcon.sprite = french;
                break;

            case LocalizationSystem.Language.German:
                currentLanguageIcon.sprite = german;
                break;

            case LocalizationSystem.Language.Italian:
                currentLanguageIcon.sprite = italian;
                break;

            case LocalizationSystem.Language.LatinSpanish:
                currentLanguageIcon.sprite = spanish_latam;
                break;

            case LocalizationSystem.Language.Polish:
                currentLanguageIcon.sprite = polish;
                break;

            case LocalizationSystem.Language.Russian:
                currentLanguageIcon.sprite = russian;
                break;

            case LocalizationSystem.Language.Ukrainian:
                currentLanguageIcon.sprite = ukrainian;
                break;

            case LocalizationSystem.Language.SimplifiedChinese:
                currentLanguageIcon.sprite = chinese;
                break;

            case LocalizationSystem.Language.Spanish:
                currentLanguageIcon.sprite = spanish;
                break;

            case LocalizationSystem.Language.Turkish:
                currentLanguageIcon.sprite = turkish;
                break;

            case LocalizationSystem.Language.BrazilianPortuguese:
                currentLanguageIcon.sprite = portuguese;
                break;

            case LocalizationSystem.Language.Japanese:
                currentLanguageIcon.sprite = japanese;
                break;
        }
    }
    #endregion


    void SetVersionNumber()
    {
        // The label is the application version prefixed with "v", so 1.2 is shown as v1.2.
        versionNumber.text = "v" + Application.version;
    }
}
