/*
 * Drives the selected-nation info panel. It mirrors Session.Instance.selectedNation into labels,
 * sliders, flag images and section toggles, and turns button presses into edits of that nation's
 * bonus points, CE and CE lock, or into camera jumps to related nations. FollowNationChanges must
 * be called to hook OnSelectedNationChanged and UpdateIncomeValues to their events. The former
 * rebuilds the slow-changing parts (killer, origin, active years, alliance, flag, income) once per
 * selection, while Update refreshes fast-changing values each frame while the panel is visible.
 * Start creates the two flag textures at the size of unknownFlag and reuses them, copying pixels
 * in rather than replacing them.
 */
using System.Linq;
using EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NationView : MySingleton<NationView>
{
    /// <summary>
    /// Read on every access, so each handler acts on the nation selected when it runs, not when it
    /// was registered.
    /// </summary>
    private Nation selectedNation => Session.Instance.selectedNation;

    // References to basic parts of the UI
    [SerializeField] private GameObject panelObject;

    [Header("Nation Info")]
    [SerializeField] private TextMeshProUGUI nationName;
    [SerializeField] private Image color;

    // Texture to hold on to the flag while blinking
    [Header("Flag")]
    private Texture2D flag;

    /// <summary>
    /// Working texture drawn by flagOverlayImage; ApplyOverlay fills it from flagOverlayTexture,
    /// with alpha cut where the flag is transparent.
    /// </summary>
    private Texture2D flagOverlay;
    /// <summary>
    /// Fallback flag for nations without one; its width and height also set the size of both
    /// working textures.
    /// </summary>
    [SerializeField] private Texture2D unknownFlag;

    [SerializeField] private Texture2D flagOverlayTexture;
    [SerializeField] private Image flagImage;
    [SerializeField] private Image flagOverlayImage;
    [SerializeField] private Button flagButton;

    [Header("Basic info")]
    [SerializeField] private TextMeshProUGUI killerText;

    [SerializeField] private Button killerButton;
    [SerializeField] private TextMeshProUGUI originText;
    [SerializeField] private Button originButton;
    [SerializeField] private TextMeshProUGUI activeText;

    [Header("Alliances & Puppets")]
    [SerializeField] private GameObject noAllianceSection;
    [SerializeField] private TextMeshProUGUI notAlliedText;
    [SerializeField] private GameObject yesAllianceSection;
    [SerializeField] private AllianceInfo allianceInfo;

    [Header("Puppets")]
    [SerializeField] private GameObject puppetView;
    [SerializeField] private Button removeMasterBtn;
    [SerializeField] private NationLink2 puppetMaster;
    [SerializeField] private GameObject puppetMasterView;
    [SerializeField] private TextMeshProUGUI puppetCountText;
    [SerializeField] private Slider integrationSlider;
    [SerializeField] private Slider seizeSlider;

    [Header("Crown Icon")]
    [SerializeField] private Image skull;

    [SerializeField] private Image crown;
    [SerializeField] private Sprite[] crownList;

    [Header("Resources")]
    [SerializeField] private TextMeshProUGUI area;

    [SerializeField] private TextMeshProUGUI gold;
    [SerializeField] private Button goldPlus;
    [SerializeField] private Button goldMinus;
    [SerializeField] private Button goldEdit;

    [SerializeField] private GameObject goldEditView;
    [SerializeField] private TMP_InputField goldInput;
    [SerializeField] private Button goldEditAccept;

    [SerializeField] private TextMeshProUGUI luck;
    [SerializeField] private Button luckPlus;
    [SerializeField] private Button luckMinus;
    [SerializeField] private Toggle ceLock;

    [Header("Income")]
    [SerializeField] private TextMeshProUGUI bonusIncome;

    #region UI Functions

    private void Start()
    {
        SetupButtons();
        // Point filtering keeps flag pixels sharp when scaled. Because UpdateFlag copies pixels
        // with SetPixels, each nation flag needs the same pixel count as unknownFlag.
        flag = new Texture2D(unknownFlag.width, unknownFlag.height) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
        // The sprite wraps the texture once, so later SetPixels and Apply calls change what it
        // shows without building a new sprite.
        flagImage.sprite = Sprite.Create(flag, new Rect(0, 0, flag.width, flag.height), Vector2.zero);
        flagOverlay = new Texture2D(unknownFlag.width, unknownFlag.height) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
        flagOverlayImage.sprite = Sprite.Create(flagOverlay, new Rect(0, 0, flagOverlay.width, flagOverlay.height), Vector2.zero);
        // Hidden until a simulation state is active; OnSelectedNationChanged shows it again when a
        // nation is selected.
        if (!Session.Instance.activeStateOn)
            panelObject.SetActive(false);
    }

    private void SetupButtons()
    {
        // The Button sits on the name label's parent, so clicking the name focuses the camera.
        nationName.transform.parent.GetComponent<Button>().onClick.AddListener(ClickName);
        // Pauses before opening the flag editor and passes UpdateFlag as its callback.
        flagButton.onClick.AddListener(() => { MySingleton<PauseManager>.Instance.PauseGame(); MySingleton<ModalFlagWindow>.Instance.Show(selectedNation, UpdateFlag); });
        killerButton.onClick.AddListener(() =>
       {
           // Looks up the killer by id, makes it the selected nation and moves the camera to it.
           Nation killer = Events.GetN(selectedNation.killerId);
           Session.Instance.SetSelectedNation(killer);
           MySingleton<Inputs>.Instance.FocusNationCamera(killer);
       });
        originButton.onClick.AddListener(() =>
       {
           Nation origin = Events.GetN(selectedNation.originId);
           Session.Instance.SetSelectedNation(origin);
           MySingleton<Inputs>.Instance.FocusNationCamera(origin);
       });
        // Shift adds 300 instead of 100.
        goldPlus.onClick.AddListener(() => { selectedNation.storedBns += MySingleton<Inputs>.Instance.isPressingShift() ? 300 : 100; });
        goldMinus.onClick.AddListener(() =>
       {
           // Negative bonus removal/addition is a bit weird, but sure
           int amountToChange = MySingleton<Inputs>.Instance.isPressingShift() ? 300 : 100;
           // A positive balance is floored at zero, while one already at or below zero keeps
           // dropping. Example: 50 minus 100 gives 0, and the next click gives -100.
           if (selectedNation.storedBns > 0)
               selectedNation.storedBns = Mathf.Max(selectedNation.storedBns - amountToChange, 0);
           else
               selectedNation.storedBns -= amountToChange;
       });

        // Typing an exact value is only offered when Settings.fullVersion is set; the field is
        // seeded with the current balance and focused.
        if (Settings.fullVersion)
            goldEdit.onClick.AddListener(() => { goldEditView.SetActive(true); goldInput.SetTextWithoutNotify(selectedNation.storedBns.ToString()); goldInput.Select(); });
        else
            goldEdit.interactable = false;
        goldEditAccept.onClick.AddListener(() => { SubmitGoldInput(); });
        // Both the accept button and submitting the field commit the value.
        goldInput.onSubmit.AddListener(SubmitGoldInput);


        // The shift state is handed to IncreaseCE and DecreaseCE, which choose the step size.
        luckPlus.onClick.AddListener(() =>
        {
            selectedNation.IncreaseCE(MySingleton<Inputs>.Instance.isPressingShift());
        });
        luckMinus.onClick.AddListener(() =>
        {
            selectedNation.DecreaseCE(MySingleton<Inputs>.Instance.isPressingShift());
        });
        ceLock.interactable = Settings.fullVersion;
        // Writes straight to the selected nation; the toggle is locked outside the full version.
        ceLock.onValueChanged.AddListener(delegate { selectedNation.ceLock = ceLock.isOn; });

        removeMasterBtn.onClick.AddListener(RemoveLiege);
    }

    private void RemoveLiege()
    {
        // Passes the liege, found by the puppet's liegeId in Events.allNations, and the puppet
        // itself to ManualRelease.
        MySingleton<Events>.Instance.ManualRelease(Events.allNations[Session.Instance.selectedNation.liegeId], Session.Instance.selectedNation);
    }

    private void UpdateFlag()
    {
        // Logs and stops when nothing is selected, leaving the current flag pixels as they were.
        if (selectedNation == null)
        {
            Logger.Error("Updated flag but selected nation is null", Logger.Category.NationView, new System.Exception("Updated flag but selected nation is null"));
            return;
        }

        // Unity object truthiness: a missing texture falls back to unknownFlag.
        if (selectedNation.flag)
        {
            flag.SetPixels(selectedNation.flag.GetPixels());
            ApplyOverlay(selectedNation.flag);
        }
        else
        {
            flag.SetPixels(unknownFlag.GetPixels());
            ApplyOverlay(unknownFlag);
        }
        // Apply uploads the copied pixels so flagImage shows them.
        flag.Apply();
    }

    /// <summary>
    /// Shows flagOverlayTexture over the flag, hiding overlay pixels wherever the given flag is
    /// nearly transparent, so the overlay follows the flag's outline. Pixels are matched by index,
    /// so the flag, flagOverlayTexture and the working texture need the same dimensions. When
    /// Settings.flagOverlay is off, the overlay image is just hidden.
    /// </summary>
    public void ApplyOverlay(Texture2D flag)
    {
        if (Settings.flagOverlay)
        {
            flagOverlayImage.gameObject.SetActive(true);
            Color[] capitalTransparency = flag.GetPixels();
            Color[] overlayColors = flagOverlayTexture.GetPixels();

            // Alpha below 0.1 counts as transparent: a flag pixel with alpha 0.05 zeroes the
            // overlay pixel at the same index, while 0.5 leaves it.
            for (int i = 0; i < capitalTransparency.Length; i++)
                if (capitalTransparency[i].a < 0.1f)
                    overlayColors[i].a = 0;

            flagOverlay.SetPixels(overlayColors);
            flagOverlay.Apply();
        }
        else
            flagOverlayImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// The string argument lets this serve as an onSubmit listener but is ignored; the field text
    /// is parsed instead. Unparsable text leaves storedBns unchanged, yet the editor still closes.
    /// </summary>
    private void SubmitGoldInput(string a = "")
    {
        if (int.TryParse(goldInput.text, out int value))
            selectedNation.storedBns = value;
        goldEditView.SetActive(false);
    }

    /// <summary>
    /// Called through selectedNationChanged. A null nation hides the panel; otherwise the panel is
    /// rebuilt for the new nation and then shown.
    /// </summary>
    private void OnSelectedNationChanged(Nation nation)
    {
        if (nation == null)
            panelObject.SetActive(false);
        else
        {
            CombineInfo(nation);
            allianceInfo.InitInfo(nation);
            if (nation.IsPuppet())
            {
                // Only set for puppets here; Update also sets it when the puppet view is first
                // shown.
                puppetMaster.SetNation(Events.allNations[nation.liegeId], null);
            }
            // If this differs from the toggle's state, onValueChanged fires and writes the value
            // to the selected nation.
            ceLock.isOn = nation.ceLock;
            UpdateFlag();
            UpdateIncomeValues(nation);
            // Closes any gold editor left open from the previous selection.
            goldEditView.SetActive(false);
            MySingleton<NationDiplomacy>.Instance.CheckDiplomacyUpdate(nation);
            panelObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the killer, origin and active-period texts. Example: a living nation with one past
    /// life gets "Active: Y1-Y2,\nY3 -", where Y3 comes from startYear. A destroyed nation with no
    /// lives and neither killer nor origin gets the no-info text instead.
    /// </summary>
    private void CombineInfo(Nation nation)
    {
        bool showLifeDates = true;
        // A known killer or origin counts as information, so it suppresses the no-info fallback
        // below.
        if (nation.killerId > 0)
        {
            showLifeDates = false;
            killerText.text = "<color=red>" + LocalizationSystem.Localize("nv_killer") + ":</color> " + Events.GetN(nation.killerId).name;
            killerText.gameObject.SetActive(true);
        }
        else
            killerText.gameObject.SetActive(false);

        if (nation.originId > 0)
        {
            showLifeDates = false;
            originText.text = "<color=green>" + LocalizationSystem.Localize("nv_origin") + ":</color> " + Events.GetN(nation.originId).name;
            originText.gameObject.SetActive(true);
        }
        else
            originText.gameObject.SetActive(false);

        if (showLifeDates && nation.destroyed && nation.lives.Count == 0)
            activeText.text = LocalizationSystem.Localize("nv_no_info");
        else
        {
            activeText.text = "<color=#3BBCFF>" + LocalizationSystem.Localize("nv_active") + ":</color> ";
            // Each stored life becomes a start-end year range built from its s and e fields.
            activeText.text += string.Join(",\n", nation.lives.Select(life => $"{TimeFunctions.InGameSecondsToYear(life.s)}-{TimeFunctions.InGameSecondsToYear(life.e)}"));

            // A living nation ends with an open range from startYear; the separator is only needed
            // when past lives come before it.
            if (!nation.destroyed)
            {
                if (nation.lives.Count > 0)
                    activeText.text += ",\n";
                activeText.text += $"{TimeFunctions.InGameSecondsToYear(nation.startYear)} -";
            }
        }
    }

    // Changes and updates for all the UI based on the active nation (e.g. source of troop count, gold, CE, etc.)
    private void Update()
    {
        // Runs only while the panel is visible and a nation is selected.
        if (panelObject.activeInHierarchy && selectedNation != null)
        {
            nationName.text = selectedNation.name;
            nationName.color = selectedNation.GetTextColor();

            color.color = selectedNation.color;

            // Crown Icon
            if (selectedNation.maxArea >= Session.Instance.empireRank)
                crown.sprite = crownList[0];
            else if (selectedNation.maxArea >= Session.Instance.kingdomRank)
                crown.sprite = crownList[1];
            else
                crown.sprite = crownList[2];

            // Changed only when the destroyed state flips; a destroyed nation shows the skull at
            // zero offset, while a living one moves it down 9 units.
            if (skull.enabled != selectedNation.destroyed)
            {
                skull.enabled = selectedNation.destroyed;
                skull.GetComponent<RectTransform>().anchoredPosition = skull.enabled ? Vector2.zero : new Vector2(0, -9);
            }

            // Alliance section
            if (selectedNation.IsAllied())
            {
                // Each section is switched only when its state is wrong, which avoids a SetActive
                // call every frame.
                if (noAllianceSection.activeSelf)
                    noAllianceSection.SetActive(false);
                if (!yesAllianceSection.activeSelf)
                    yesAllianceSection.SetActive(true);
            }
            else
            {
                if (!noAllianceSection.activeSelf)
                    noAllianceSection.SetActive(true);
                if (yesAllianceSection.activeSelf)
                    yesAllianceSection.SetActive(false);

                // Chooses between two localized texts based on IsPuppetInAlliance.
                notAlliedText.text = selectedNation.IsPuppetInAlliance() ? LocalizationSystem.Localize("nv_not_allied_puppet") : LocalizationSystem.Localize("nv_not_allied") ;
            }

            // Puppeting        
            if (selectedNation.puppetIds.Count > 0 && !puppetMasterView.activeSelf)
                puppetMasterView.SetActive(true);
            else if (selectedNation.puppetIds.Count == 0 && puppetMasterView.activeSelf)
                puppetMasterView.SetActive(false);

            // The master link is set only when the puppet view turns on, not every frame.
            if (selectedNation.IsPuppet() && !puppetView.activeSelf)
            {
                puppetView.SetActive(true);
                puppetMaster.SetNation(Events.allNations[selectedNation.liegeId], null);
            }
            else if (!selectedNation.IsPuppet() && puppetView.activeSelf)
                puppetView.SetActive(false);

            integrationSlider.maxValue = selectedNation.integrationTimerMax;
            integrationSlider.value = selectedNation.integrationTimer;
            puppetCountText.text = LocalizationSystem.Localize("nv_puppet_count", selectedNation.puppetIds.Count);
            // Eases toward puppetIntegration instead of jumping: with deltaTime 0.02 the slider
            // covers 8% of the remaining gap per frame.
            seizeSlider.value = Mathf.Lerp(seizeSlider.value, selectedNation.puppetIntegration, 4 * Time.deltaTime);

            // Current area on top, maximum area below in blue.
            area.text = $"{selectedNation.area}\n<color=#52B5DB>{selectedNation.maxArea}</color>";
            // A null from GetStoredBonusesTextShort shows as empty text.
            gold.text = selectedNation.GetStoredBonusesTextShort() ?? "";
            luck.text = $"{selectedNation.GetDisplayCE()}";
            luck.color = selectedNation.GetCEColor();
        }
    }

    // Quickly jumps to the currently active nation
    public void ClickName()
    {
        MySingleton<UISounds>.Instance.PlaySmallButtonClick();
        MySingleton<Inputs>.Instance.FocusNationCamera(selectedNation);
    }

    private void RenameAlliance()
    {
        // Does nothing without an alliance. The rename callback checks the selection again,
        // because it can be cleared while the input panel is open.
        if (selectedNation.alliance != null)
            MySingleton<ModalInputPanel>.Instance.ShowLoc("nv_rename_alliance_h", "nv_rename_alliance_d", selectedNation.alliance.name, 3, name =>
            {
                if (selectedNation == null)
                {
                    Logger.Error("Tried renaming alliance but selected nation was cleared", Logger.Category.NationView, new MissingComponentException("Nation View closed during naming alliance"));
                    return;
                }

                selectedNation.alliance.name = name;
                selectedNation.alliance.ne = true;
            }, TextValidator.ValidationType.None);
    }

    #endregion

    #region Events

    /// <summary>
    /// Must be called once the Session and BonusManager instances exist; without it the panel never
    /// reacts to selection or bonus changes.
    /// </summary>
    internal void FollowNationChanges()
    {
        Session.Instance.selectedNationChanged += OnSelectedNationChanged;
        MySingleton<BonusManager>.Instance.nationBonusesUpdated += UpdateIncomeValues;
    }

    #endregion

    #region Bonus Income

    /// <summary>
    /// Splits the selected nation's bonus points into a positive and a negative total and shows
    /// both plus the net. Events for other nations are ignored. Example: customBns 5 and bonuses +3
    /// and -2 give "+8", "-2" and "6".
    /// </summary>
    private void UpdateIncomeValues(Nation nation)
    {
        if (nation == selectedNation)
        {
            int positiveSum = 0, negativeSum = 0;

            #region Calculate sum of points
            // A customBns of zero lands in the negative total, where it adds nothing.
            if (selectedNation.customBns > 0)
                positiveSum += selectedNation.customBns;
            else
                negativeSum += selectedNation.customBns;

            foreach (var bonus in selectedNation.staticBonuses.Concat(selectedNation.temporaryBonuses))
            {
                int points = bonus.points;

                if (points > 0)
                    positiveSum += points;
                else
                    negativeSum += points;
            }
            #endregion

            // Negative totals carry their own minus sign, so only the positive line gets a "+".
            bonusIncome.text = $"<color=green>+{positiveSum}</color>\n<color=red>{negativeSum}</color>\n<b>{positiveSum + negativeSum}</b>";
        }
    }

    #endregion
}
