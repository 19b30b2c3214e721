/*
 * Runs the setup-mode panel for a single city: ActivateCityView binds it to a city, fills the
 * name, capital and rightful-owner widgets, and subscribes to the city's destruction so the panel
 * closes itself. Button handlers edit the followed city (rename, make capital, delete, change or
 * clear the rightful owner, revive that owner) and refresh only the widgets they affect.
 * InitCityViewUI must run first to wire the buttons and start hidden; DisableCityViewUI removes
 * those button listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SetupCityView : MySingleton<SetupCityView> {

    [Header("City View")]
    [SerializeField] private GameObject cityView;
    [SerializeField] private Button closeButton;
    [SerializeField] private Image citySprite;
    [SerializeField] private TextMeshProUGUI cityName;
    [SerializeField] private Button renameCity;
    [SerializeField] private Button turnIntoCapital;
    [SerializeField] private Button deleteCity;

    [SerializeField] private NationLink rightfulOwnerLink;
    [SerializeField] private Button uncoreButton;
    [SerializeField] private GameObject noOneLabel;
    [SerializeField] private Button selectRightfulOwnerButton;

    [SerializeField] private Button reviveButton;

    City cityToFollow;

    public void InitCityViewUI() {
        closeButton.onClick.AddListener(CloseCityView);
        renameCity.onClick.AddListener(RenameCity);
        turnIntoCapital.onClick.AddListener(TurnIntoCapital);
        deleteCity.onClick.AddListener(DeleteCity);
        uncoreButton.onClick.AddListener(UncoreCity);
        selectRightfulOwnerButton.onClick.AddListener(SelectRightfulOwner);
        reviveButton.onClick.AddListener(ReviveNation);
        // The panel starts hidden; with no followed city yet, CloseCityView has nothing to
        // unsubscribe.
        CloseCityView();
    }
    /// <summary>
    /// Only retargets while the panel is open, jumping to the tile the nation's capital points at.
    /// </summary>
    public void TargetNationCapital(Nation nation) {
        if (cityToFollow != null && nation != null) {
            ActivateCityView(nation.capital.city);
        }
    }
    public void DisableCityViewUI() {
        closeButton.onClick.RemoveAllListeners();
        renameCity.onClick.RemoveAllListeners();
        turnIntoCapital.onClick.RemoveAllListeners();
        deleteCity.onClick.RemoveAllListeners();
        uncoreButton.onClick.RemoveAllListeners();
        selectRightfulOwnerButton.onClick.RemoveAllListeners();
        reviveButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Refreshes state that can change while the panel stays open. Sprite tint: red for the
    /// capital, green for a core city, white otherwise.
    /// </summary>
    public void UpdateCityViewUI() {
        if (cityToFollow != null) {
            citySprite.color = cityToFollow.tile.isTheCapital() ? Color.red : (cityToFollow.isCore() ? Color.green : Color.white);
            turnIntoCapital.interactable = cityToFollow.owner != null && !cityToFollow.tile.isTheCapital();
            deleteCity.interactable = !cityToFollow.tile.isTheCapital();
        }
    }

    internal void ActivateCityView(City city) {
        // Unsubscribe from the previous city first so its later destruction cannot close the view
        // now showing another city, and so switching cities never stacks handlers.
        if (cityToFollow != null) {
            cityToFollow.onCityDestroyed -= CloseCityView;
        }

        cityToFollow = city;

        cityToFollow.onCityDestroyed += CloseCityView;

        cityView.SetActive(true);

        // An empty name falls back to a localized placeholder; RenameCity uses the same rule.
        cityName.text = cityToFollow.name.Length > 0 ? cityToFollow.name : LocalizationSystem.Localize("nv_no_name");

        turnIntoCapital.interactable = cityToFollow.owner != null && !cityToFollow.tile.isTheCapital();

        CheckRightfulOwnerUI();
    }

    void CheckRightfulOwnerUI() {
        bool hasRightfulOwner = cityToFollow.rightfulOwner != null;
        noOneLabel.SetActive(!hasRightfulOwner);
        rightfulOwnerLink.gameObject.SetActive(hasRightfulOwner);
        uncoreButton.gameObject.SetActive(hasRightfulOwner);

        if (hasRightfulOwner) {
            rightfulOwnerLink.SetNation(cityToFollow.rightfulOwner);
        }

        // The && short-circuits, so rightfulOwner is read only when it exists; revive shows only
        // for a destroyed owner.
        reviveButton.gameObject.SetActive(hasRightfulOwner && cityToFollow.rightfulOwner.destroyed);
        reviveButton.interactable = !cityToFollow.tile.isTheCapital();
    }

    void CloseCityView() {
        // Detach from the city's destroyed event before dropping the reference, so a closed panel
        // does not react to it.
        if (cityToFollow != null) {
            cityToFollow.onCityDestroyed -= CloseCityView;
        }
        cityToFollow = null;

        cityView.SetActive(false);
    }

    void SelectRightfulOwner() {
        MySingleton<ModalNationSelect>.Instance.Show(
        LocalizationSystem.Localize("nv_select_rightful_owner"), cityToFollow.owner,
        delegate (Nation nation) {
            // A chosen nation without a capital gets this city's tile as capital and as its
            // current and original position, so it has a place on the map.
            if (nation != null && nation.capital == null) {
                nation.capital = cityToFollow.tile;
                nation.pos = cityToFollow.tile.position;
                nation.SetOriginalPos(cityToFollow.tile.position);
            }

            cityToFollow.SetRightfulOwner(nation);

            CheckRightfulOwnerUI();

            // A destroyed owner becomes the selected nation, so the nation panel shows it for
            // further editing.
            if (nation != null && nation.destroyed) {
                Session.Instance.SetSelectedNation(nation);
            }
        });
    }

    void ReviveNation() {
        // CheckRightfulOwnerUI then re-reads the owner's destroyed flag to decide whether the
        // revive button stays visible.
        MySingleton<Events>.Instance.ReviveNationInSetup(cityToFollow);
        MySingleton<GameSounds>.Instance.PlaySpawnSound();
        CheckRightfulOwnerUI();
    }

    /// <summary>
    /// Mirrors CheckRightfulOwnerUI for the no-owner case, which has no one to revive.
    /// </summary>
    void UncoreCity() {
        cityToFollow.SetRightfulOwner(null);
        rightfulOwnerLink.gameObject.SetActive(false);
        uncoreButton.gameObject.SetActive(false);
        reviveButton.gameObject.SetActive(false);
        noOneLabel.SetActive(true);
    }

    void DeleteCity() {
        cityToFollow.DestroyCity();
        // Clears the followed city and hides the panel, since it no longer has a city to show.
        CloseCityView();
    }

    void RenameCity() {
        MySingleton<ModalInputPanel>.Instance.ShowLoc("ac_rename_city", "", cityToFollow.name, 0, delegate (string value) {
            cityToFollow.name = value;
            cityName.text = cityToFollow.name.Length > 0 ? cityToFollow.name : LocalizationSystem.Localize("nv_no_name");
        });
    }

    void TurnIntoCapital() {
        // The button is only interactable when an owner exists, so owner is non-null here.
        // Capital, position and original position all move to this tile.
        cityToFollow.owner.capital = cityToFollow.tile;
        cityToFollow.owner.pos = cityToFollow.tile.position;
        cityToFollow.owner.originalPos = cityToFollow.tile.position;
        // The city is now the capital, so the button stays disabled until UpdateCityViewUI runs.
        turnIntoCapital.interactable = false;
    }
}
