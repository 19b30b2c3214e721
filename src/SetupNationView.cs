/*
 * Runs the setup-mode panel for whichever nation Session reports as selected, rebuilding it
 * through ActivateNationView each time the selection changes. Inputs write straight into the
 * nation (stored and custom bonus, CE, color, name, alliance, puppets), while six toggles arm a
 * one-shot diplomatic action that LeftClickOverrideCheck applies to the owner of the next clicked
 * land tile. The flag preview is drawn into two textures owned by this view and rewritten in
 * place. InitNationViewUI must run before any other method, because it creates those textures and
 * hooks the Session and Inputs events; DisableNationViewUI removes listeners and unhooks those
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EditorAttributes;
using System.IO;

public class SetupNationView : MySingleton<SetupNationView> {

    [SerializeField] GameObject nationViewGO;

    [Space]
    [Title("Top Row", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] Image nameBackground;
    [SerializeField] TextMeshProUGUI nameText;
    [SerializeField] Button renameButton;
    [SerializeField] Toggle recolorToggle;
    [SerializeField] Button deleteButton;


    Texture2D flag;
    Texture2D flagOverlay;
    [Space]
    [Title("Flag", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] Texture2D emptyFlagTexture;
    [SerializeField] Texture2D flagOverlayTexture;
    [SerializeField] Image flagImage;
    [SerializeField] Image flagOverlayImage;
    [SerializeField] Button flagButton;

    [Space]
    [Title("Color Picker", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] ColorPicker colorPicker;

    [Space]
    [Title("Economy", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] TMP_InputField goldInput;
    [SerializeField] TMP_InputField bonusInput;
    [SerializeField] TextMeshProUGUI ceText;
    [SerializeField] Button ceMinus, cePlus;
    [SerializeField] Toggle ceLock;


    [Space]
    [Title("Alliance", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] Toggle createJoinAllianceToggle;
    [SerializeField] GameObject allianceBox;
    [SerializeField] AllianceInfo allianceInfo;
    [SerializeField] TextMeshProUGUI allianceMemberCount;
    [SerializeField] Toggle addAllyToggle;
    [SerializeField] Button leaveAllianceButton;
    [SerializeField] Button disbandAllianceButton;

    [Space]
    [Title("Puppet", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] Toggle claimPuppetToggle;
    [SerializeField] GameObject puppetView;
    [SerializeField] NationLink2 puppetMaster;
    [SerializeField] Button removeLiegeButton;

    [Space]
    [Title("Puppet Master", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] GameObject puppetMasterView;
    [SerializeField] TextMeshProUGUI puppetCountText;
    [SerializeField] Toggle addPuppetToggle;
    [SerializeField] Button clearPuppetsButton;

    [Space]
    [Title("Wars", 15, 10f, true, 2f, TextAnchor.MiddleLeft)]
    [SerializeField] Toggle annexToggle;
    [SerializeField] Toggle createWarToggle;
    [SerializeField] RectTransform warsContainer;
    [SerializeField] GameObject warsPrefab;
    [SerializeField] GameObject warsPrefabMobile;

    /// <summary>
    /// True while either alliance-building toggle is armed; isAttacking is the same for the annex
    /// and war toggles.
    /// </summary>
    public bool isAllying => addAllyToggle.isOn || createJoinAllianceToggle.isOn;
    public bool isAttacking => annexToggle.isOn || createWarToggle.isOn;

    /// <summary>
    /// Read fresh from Session on every use, so each handler acts on the current selection rather
    /// than a cached nation.
    /// </summary>
    Nation selectedNation => Session.Instance.selectedNation;

    public void InitNationViewUI() {
        renameButton.onClick.AddListener(RenameNation);
        recolorToggle.onValueChanged.AddListener(ToggleColorPicker);
        deleteButton.onClick.AddListener(DeleteNation);

        goldInput.onValueChanged.AddListener(GoldInputSubmit);
        bonusInput.onValueChanged.AddListener(BonusInputSubmit);

        // Holding Shift is passed through so the nation can change CE in a larger step.
        ceMinus.onClick.AddListener(() => { selectedNation.DecreaseCE(MySingleton<Inputs>.Instance.isPressingShift()); });
        cePlus.onClick.AddListener(() => { selectedNation.IncreaseCE(MySingleton<Inputs>.Instance.isPressingShift()); });
        ceLock.onValueChanged.AddListener(delegate (bool isOn) {
            selectedNation.ceLock = isOn;
        });

        colorPicker.onColorChanged += delegate (Color color) {
            // The picker can fire while nothing is selected, so a null selection is skipped.
            if (selectedNation != null) {
                selectedNation.UpdateColor(color);
            }
        };

        leaveAllianceButton.onClick.AddListener(LeaveAlliance);
        disbandAllianceButton.onClick.AddListener(DisbandAlliance);

        removeLiegeButton.onClick.AddListener(RemoveLiege);

        clearPuppetsButton.onClick.AddListener(ClearPuppets);

        nationViewGO.SetActive(false);

        Session.Instance.selectedNationChanged += ActivateNationView;

        Inputs.leftClickWhileToggleOn += LeftClickOverrideCheck;

        // Both preview textures are sized to emptyFlagTexture, with point filtering and clamping
        // so the pixel flag is not blurred. Their sprites are created once and later refreshed by
        // rewriting pixels.
        flag = new Texture2D(emptyFlagTexture.width, emptyFlagTexture.height) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
        flagImage.sprite = Sprite.Create(flag, new Rect(0, 0, flag.width, flag.height), Vector2.zero);
        flagOverlay = new Texture2D(emptyFlagTexture.width, emptyFlagTexture.height) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
        flagOverlayImage.sprite = Sprite.Create(flagOverlay, new Rect(0, 0, flagOverlay.width, flagOverlay.height), Vector2.zero);
        // The flag window receives UpdateFlag as its callback, so the preview refreshes after
        // editing.
        flagButton.onClick.AddListener(delegate { MySingleton<ModalFlagWindow>.Instance.Show(selectedNation, UpdateFlag); });
    }

    public void UpdateNationViewUI() {
        Nation nation = selectedNation;

        if (nation != null) {
            nameBackground.color = nation.color;
            nameText.text = nation.name;
            nameText.color = nation.GetTextColor();

            ceText.text = string.Format("{0}", selectedNation.GetDisplayCE());
            ceText.color = selectedNation.GetCEColor();

            if (nation.IsAllied()) {
                // activeSelf checks avoid calling SetActive again when the state is already right.
                if (createJoinAllianceToggle.gameObject.activeSelf) {
                    createJoinAllianceToggle.gameObject.SetActive(false);
                }
                if (!allianceBox.activeSelf) {
                    allianceBox.SetActive(true);
                }

                allianceMemberCount.text = LocalizationSystem.Localize("nv_member count") + ": " + nation.alliance.ids.Count.ToString();
            } else {
                if (!createJoinAllianceToggle.gameObject.activeSelf) {
                    createJoinAllianceToggle.gameObject.SetActive(true);
                }
                if (allianceBox.activeSelf) {
                    allianceBox.SetActive(false);
                }
            }

            // Alliances can only be started in the full version, for a living nation that is not a
            // puppet.
            createJoinAllianceToggle.interactable = Settings.fullVersion && !nation.destroyed && !nation.IsPuppet();
            // A nation that is already a puppet or a liege cannot claim a new liege through this
            // toggle.
            claimPuppetToggle.gameObject.SetActive(!nation.IsPuppet() && !nation.IsLiege());
            puppetMasterView.SetActive(nation.IsLiege());
            puppetView.SetActive(nation.IsPuppet());
            puppetCountText.text = LocalizationSystem.Localize("nv_puppet_count", nation.puppetIds.Count);
        }
    }

    public void DisableNationViewUI() {
        // Armed actions are cleared before the input hook is removed, so nothing is left armed.
        CancelManualAction();

        renameButton.onClick.RemoveAllListeners();
        deleteButton.onClick.RemoveAllListeners();

        recolorToggle.onValueChanged.RemoveAllListeners();
        goldInput.onValueChanged.RemoveAllListeners();
        bonusInput.onValueChanged.RemoveAllListeners();
        ceMinus.onClick.RemoveAllListeners();
        cePlus.onClick.RemoveAllListeners();
        ceLock.onValueChanged.RemoveAllListeners();

        leaveAllianceButton.onClick.RemoveAllListeners();
        disbandAllianceButton.onClick.RemoveAllListeners();
        removeLiegeButton.onClick.RemoveAllListeners();
        clearPuppetsButton.onClick.RemoveAllListeners();

        Session.Instance.selectedNationChanged -= ActivateNationView;
        Inputs.leftClickWhileToggleOn -= LeftClickOverrideCheck;
    }

    public void ActivateNationView(Nation nation) {
        // Any armed action is cleared first so a click meant for the previous nation never applies
        // to the new one.
        CancelManualAction();

        if (nation == null) {
            nationViewGO.SetActive(false);
            return;
        }

        nationViewGO.SetActive(true);

        colorPicker.OverhaulColor(nation.color);

        deleteButton.interactable = !nation.destroyed;

        claimPuppetToggle.interactable = Settings.fullVersion && !nation.destroyed;
        annexToggle.interactable = Settings.fullVersion && !nation.destroyed;
        createWarToggle.interactable = Settings.fullVersion && !nation.destroyed;

        // A destroyed nation's stored bonus cannot be edited, but its custom bonus still can.
        goldInput.interactable = !nation.destroyed;
        goldInput.text = nation.storedBns.ToString();
        bonusInput.text = nation.customBns.ToString();
        ceLock.isOn = nation.ceLock;

        // The liege link is only filled for puppets, the only case in which puppetView is shown.
        if (nation.IsPuppet()) {
            puppetMaster.SetNation(nation.GetLiege());
        }
        allianceInfo.InitInfo(nation);

        UpdateWars();
        UpdateFlag();
    }

    internal void LeftClickOverrideCheck(LandTile clickedTile) {
        Nation clickedNation = clickedTile.owner;
        Nation nation = selectedNation;

        // A destroyed nation cannot act, so every armed toggle is disarmed and the click ignored.
        if (nation != null && nation.destroyed) {
            CancelManualAction();
            return;
        }

        // Clicking the selected nation's own tile does nothing. Only the first armed toggle in
        // this order is handled.
        if (nation != clickedNation) {
            if (createJoinAllianceToggle.isOn) {
                // The toggle turns off only when ManualAlly reports success; on failure it stays
                // armed so another tile can be tried. The puppet toggles below follow the same
                // rule.
                createJoinAllianceToggle.isOn = !MySingleton<Events>.Instance.ManualAlly(nation, clickedNation);
            } else if (addAllyToggle.isOn) {
                addAllyToggle.isOn = !MySingleton<Events>.Instance.ManualAlly(nation, clickedNation);
            } else if (claimPuppetToggle.isOn) {
                claimPuppetToggle.isOn = !MySingleton<Events>.Instance.ManualPuppet(nation, clickedNation);
            } else if (addPuppetToggle.isOn) {
                addPuppetToggle.isOn = !MySingleton<Events>.Instance.ManualPuppet(nation, clickedNation);
            } else if (annexToggle.isOn) {
                // Annex and war always disarm after one attempt, whatever the outcome.
                annexToggle.isOn = false;
                MySingleton<Events>.Instance.ManualAnnex(nation, clickedNation, true);
            } else if (createWarToggle.isOn) {
                createWarToggle.isOn = false;
                EventUtils.WarAttamept(nation, clickedNation, true, true);
                // Rebuilt so a war just declared appears in the list.
                UpdateWars();
            }
        }
    }

    void UpdateFlag() {
        // Texture2D.SetPixels without a size expects exactly width times height colors, so a
        // nation flag must match emptyFlagTexture's size.
        if (selectedNation.flag) {
            flag.SetPixels(selectedNation.flag.GetPixels());
            ApplyOverlay(selectedNation.flag);
        } else {
            flag.SetPixels(emptyFlagTexture.GetPixels());
            ApplyOverlay(emptyFlagTexture);
        }
        flag.Apply();
    }

    /// <summary>
    /// The parameter shadows the flag field: it is the source flag, while the result goes into
    /// flagOverlay.
    /// </summary>
    public void ApplyOverlay(Texture2D flag) {
        if (Settings.flagOverlay) {
            flagOverlayImage.gameObject.SetActive(true);
            Color[] pixels = flag.GetPixels();
            Color[] overlayPixels = flagOverlayTexture.GetPixels();

            for (int i = 0; i < pixels.Length; i++) {
                // Overlay pixels are matched to flag pixels by index and cleared wherever the flag
                // is nearly transparent; a flag pixel with alpha 0.05 hides the overlay there, one
                // with 0.5 keeps it.
                if (pixels[i].a < 0.1f) {
                    overlayPixels[i].a = 0;
                }
            }
            flagOverlay.SetPixels(overlayPixels);
            flagOverlay.Apply();
        } else {
            flagOverlayImage.gameObject.SetActive(false);
        }
    }

    void ToggleColorPicker(bool isOn) {
        colorPicker.gameObject.SetActive(isOn);
    }

    void CancelManualAction() {
        createJoinAllianceToggle.isOn = false;
        addAllyToggle.isOn = false;
        claimPuppetToggle.isOn = false;
        addPuppetToggle.isOn = false;
        annexToggle.isOn = false;
        createWarToggle.isOn = false;
    }

    void ClearPuppets() {
        // Counts down so that if a release removes the id from puppetIds, the indices not yet
        // visited stay valid. Nations are looked up in Events.allNations by id.
        for (int i = selectedNation.puppetIds.Count - 1; i >= 0; i--) {
            MySingleton<Events>.Instance.ManualRelease(selectedNation, Events.allNations[selectedNation.puppetIds[i]]);
        }
    }

    void RemoveLiege() {
        MySingleton<Events>.Instance.ManualRelease(Events.allNations[selectedNation.liegeId], selectedNation);
    }

    void DisbandAlliance() {
        selectedNation.alliance.Disband();
    }

    void LeaveAlliance() {
        MySingleton<Events>.Instance.ManualBreakAlly(selectedNation);
    }

    void GoldInputSubmit(string x = "") {
        // Runs on every keystroke; text that is not an integer, such as an empty field or a lone
        // "-", leaves storedBns unchanged.
        if (selectedNation != null && int.TryParse(goldInput.text, out int value)) {
            selectedNation.storedBns = value;
        }
    }

    void BonusInputSubmit(string x = "") {
        if (selectedNation != null && int.TryParse(bonusInput.text, out int value)) {
            // An out-of-range value is not stored by this call; the text is rewritten to the
            // nearest bound (150 becomes "100"), and customBns only takes values parsed within
            // -100..100.
            if (value < -100) {
                bonusInput.text = "-100";
            } else if (value > 100) {
                bonusInput.text = "100";
            } else {
                selectedNation.customBns = value;
            }
        }
    }

    void DeleteNation() {
        MySingleton<Events>.Instance.SimpleNationKill(selectedNation);
        // Clears the selection so the panel is no longer bound to the killed nation.
        Session.Instance.SetSelectedNation(null);
    }

    void RenameNation() {
        MySingleton<ModalInputPanel>.Instance.Show(
            LocalizationSystem.Localize("setup_s_rename_nation", nameText.text),
            LocalizationSystem.Localize("setup_s_new_nation_name"), nameText.text, 1,
            delegate (string name) {
                selectedNation.name = name;
            });
    }

    void UpdateWars() {
        // Old entries are destroyed before the list is rebuilt from the nation's wars.
        for (int i = warsContainer.childCount - 1; i >= 0; i--) {
            Destroy(warsContainer.GetChild(i).gameObject);
        }
        List<War> wars = selectedNation.wars;
        foreach (War w in wars) {
            GameObject go = Instantiate(warsPrefab, warsContainer);
            // Each entry joins createWarToggle's toggle group.
            go.GetComponent<SetupWar>().Initialize(selectedNation, w, createWarToggle.group);
        }
        // Height grows by 12 per war at a fixed width of 86; three wars give 36.
        warsContainer.sizeDelta = new Vector2(86, selectedNation.wars.Count * 12);
    }
}
