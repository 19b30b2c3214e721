/*
 * Shows and edits one nation's alliance in a UI panel. InitInfo must be called with the nation
 * first; Update then redraws the name, unity bar, markers, unity and loyalty text every frame from
 * the alliance's state. Start wires the rename button and, with full version, a unity editor whose
 * submitted number is applied to the alliance and may then disband it, form or revert a union, or
 * trigger an annexation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AllianceInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI allianceName;
    [SerializeField] private TooltipTrigger allianceTooltip;
    [SerializeField] private Button renameAllianceBtn;
    [SerializeField] private GameObject unityLock;
    [SerializeField] private TextMeshProUGUI unityText;
    [SerializeField] private Button unityEditButton;
    [SerializeField] private GameObject unityEditView;
    [SerializeField] private TMPro.TMP_InputField unityInput;
    [SerializeField] private Button unityEditAccept;

    [SerializeField] private TextMeshProUGUI loyaltyText;

    [SerializeField] private Image unityBar; //fill amount
    [SerializeField] private Image unityWarning1;
    [SerializeField] private Image unityWarning2;
    [SerializeField] private Image unityGoal1;
    [SerializeField] private Image unityGoal2;

    private Nation nation;
    private Alliance alliance => nation.alliance;

    private void Start()
    {
        // Full version is checked once here; this method does not update the lock or the edit
        // listeners if the setting changes later.
        unityLock.SetActive(!Settings.fullVersion);
        renameAllianceBtn.onClick.AddListener(RenameAlliance);

        if (Settings.fullVersion)
        {
            //Unity Edit
            unityEditButton.onClick.AddListener(() =>
            {
                unityEditView.SetActive(true);
                // Prefills the field with the current unity rounded to a whole number, since only
                // integers are accepted on submit.
                unityInput.SetTextWithoutNotify(Mathf.Round(alliance.Unity).ToString());
                unityInput.Select();
            });

            unityEditAccept.onClick.AddListener(() => SubmitUnityInput());
            unityInput.onSubmit.AddListener(SubmitUnityInput);
        }
    }

    public void InitInfo(Nation nation)
    {
        this.nation = nation;
        unityEditView.SetActive(false);
    }

    /// <summary>
    /// The string parameter is ignored; it lets the method fit onSubmit, and the input field's text
    /// is read instead. A non-integer entry closes the editor without changing anything.
    /// </summary>
    private void SubmitUnityInput(string a = "")
    {
        //editing alliance unity
        if (int.TryParse(unityInput.text, out int num))
        {
            print(num);
            alliance.ManuallyChangeUnity(num);
        }
        else
        {
            unityEditView.SetActive(false);
            return;
        }
        // The follow-up uses the typed value, not a re-read unity. For a unified alliance: below
        // UNION_BREAK_POINT it disbands; below UNION_THREASHOLD outside the active state the union
        // reverts; otherwise an annexation fires only when the active state is on and
        // CouldFullyUnify holds.
        if (alliance.unified)
        {
            if (num < Constants.UNION_BREAK_POINT)
            {
                alliance.Disband();
            } 
            else if (num < Constants.UNION_THREASHOLD && !Session.Instance.activeStateOn)
            {
                alliance.RevertUnion();
            }
            else if (alliance.CouldFullyUnify() && Session.Instance.activeStateOn)
            {
                Events.Instance.AnnexUnion(nation);
            }
        } 
        else
        {
            if (num < Constants.ALLIANCE_BREAK_POINT)
            {
                alliance.Disband();
            } 
            else if (alliance.CouldUnify())
            {
                alliance.FormUnion();
            }
        }
        unityEditView.SetActive(false);
    }

    private void Update()
    {
        if (alliance == null) return; //DONT CHANGE - dont show and render lagging objects

        allianceName.text = alliance.name;
        allianceTooltip.content = allianceName.isTextTruncated ? allianceName.text : "";

        // Unity is on a 0 to 100 scale here, so a unity of 75 gives a fill of 0.75.
        unityBar.fillAmount = alliance.Unity / 100f;
        unityWarning1.gameObject.SetActive(!alliance.unified);
        unityWarning2.gameObject.SetActive(alliance.unified);
        // Green once unified, yellow when unity has reached the union threshold without a union
        // yet, white otherwise.
        unityGoal1.color = alliance.unified ? Color.green : alliance.Unity >= Constants.UNION_THREASHOLD ? Color.yellow : Color.white;
        unityGoal2.color = alliance.Unity >= Constants.UNIFICATION_THREASHOLD ? Color.yellow : Color.white;
        unityText.text = LocalizationSystem.Localize("nv_unity") + ": <color=#5DD3E8>" + alliance.Unity.ToString("F1") + "</color>";

        loyaltyText.text = LocalizationSystem.Localize("nv_loyalty") + ": " + nation.GetLoyaltyText();
    }

    private void RenameAlliance()
    {
        // The callback rechecks the alliance because it may be gone by the time the player
        // confirms; it sets ne along with the new name.
        ModalInputPanel.Instance.ShowLoc("nv_rename_alliance_h", "nv_rename_alliance_d", alliance.name, 3, (name) =>
        {
            if (alliance != null)
            {
                alliance.name = name;
                alliance.ne = true;
            }
        }, TextValidator.ValidationType.None);
    }
}
