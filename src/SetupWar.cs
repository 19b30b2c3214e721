/*
 * Shows one war in setup as a row with the first attacker, the first defender and each side's
 * size. Two toggles, sharing the ToggleGroup passed to Initialize, arm the next left click on the
 * map to add the clicked tile's owner to that side. The delete button removes the opened nation
 * from the war, or the whole war with Shift held, then destroys the row. Initialize must run
 * before any click arrives, since the click handler uses war.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SetupWar : MonoBehaviour
{
    [SerializeField] private Image nation1background;
    [SerializeField] private TooltipTrigger nation1tooltip;
    [SerializeField] private TextMeshProUGUI nation1name;
    [SerializeField] private TextMeshProUGUI nation1allies;
    [SerializeField] private Toggle addAlly1;
    
    [SerializeField] private Image nation2background;
    [SerializeField] private TooltipTrigger nation2tooltip;
    [SerializeField] private TextMeshProUGUI nation2name;
    [SerializeField] private TextMeshProUGUI nation2allies;
    [SerializeField] private Toggle addAlly2;

    [SerializeField] private Button deleteButton;
    
    private Nation openedNation;
    private War war;
    
    /// <summary>
    /// The click event is static, so the row listens only while enabled, and a disabled or
    /// destroyed row gets no clicks.
    /// </summary>
    void OnEnable () => Inputs.leftClickWhileToggleOn += LeftClickOverrideCheck;
    void OnDisable () => Inputs.leftClickWhileToggleOn -= LeftClickOverrideCheck;

    /// <summary>
    /// A click on an unowned tile adds nobody, but the toggle still turns off and the labels
    /// refresh, so each arming handles exactly one click.
    /// </summary>
    void LeftClickOverrideCheck(LandTile tile)
    {
        if (addAlly1.isOn)
        {
            if (tile.owner != null)
            {
                EventUtils.SetupNewWarParticipant(tile.owner, war, true);
            }
            
            nation1allies.text = war.attackers.Count.ToString();
            nation1tooltip.content = string.Join("\n", war.GetAttackers());
            addAlly1.isOn = false;
        }

        if (addAlly2.isOn)
        {
            if (tile.owner != null)
            {
                EventUtils.SetupNewWarParticipant(tile.owner, war, false);
            }
                
            nation2allies.text = war.defenders.Count.ToString();
            nation2tooltip.content = string.Join("\n", war.GetDefenders());
            addAlly2.isOn = false;
        }
    }
    
    public void Initialize(Nation openedNation, War war, ToggleGroup toggleGroup)
    {
        // attackers[0] and defenders[0] are used as indices into allNations, so both lists must be
        // non-empty.
        Nation nation1 = Events.allNations[war.attackers[0]];
        this.nation1background.color = nation1.color;
        this.nation1name.color = nation1.GetTextColor();
        this.nation1name.text = nation1.name;
        this.nation1allies.text = war.attackers.Count.ToString();
        this.nation1tooltip.content = string.Join("\n", war.GetAttackers());
        addAlly1.group = toggleGroup;

        Nation nation2 = Events.allNations[war.defenders[0]];
        this.nation2background.color = nation2.color;
        this.nation2name.color = nation2.GetTextColor();
        this.nation2name.text = nation2.name;
        this.nation2allies.text = war.defenders.Count.ToString();
        this.nation2tooltip.content = string.Join("\n", war.GetDefenders());
        addAlly2.group = toggleGroup;

        deleteButton.onClick.AddListener(OnDeletePressed);

        this.war = war;
        this.openedNation = openedNation;
    }

    /// <summary>
    /// Without Shift, the opened nation's peace sprite and map tiles are refreshed before it leaves
    /// the war. In either case the sound plays and the row destroys itself.
    /// </summary>
    void OnDeletePressed()
    {
        if (Inputs.Instance.isPressingShift())
        {
            war.RemoveWholeWarInSetup();
        }
        else
        {
            PopupCommands.Instance.PeaceSprite(openedNation);
            Map.Instance.UpdateNationTilesOnMap(openedNation);
            war.RemoveParticipantInSetup(openedNation);
        }
        
        GameSounds.Instance.PlayPeaceSound();
        
        Destroy(gameObject);
    }
}
