using System;
using UnityEngine;

/// <summary>
/// Spawns map effects and localized text popups for diplomatic and military events. Most text
/// methods record a history log entry before checking their popup setting, so turning a popup off
/// never removes the event from the log.
/// </summary>
public class PopupCommands : MonoBehaviour
{
    /// <summary>
    /// War popup prefab, shown between two capitals.
    /// </summary>
    [SerializeField] private GameObject popupWarPrefab;
    /// <summary>
    /// Peace popup prefab.
    /// </summary>
    [SerializeField] private GameObject popupPeacePrefab;
    /// <summary>
    /// Death popup prefab.
    /// </summary>
    [SerializeField] private GameObject popupDeathPrefab;
    /// <summary>
    /// Revolt popup prefab.
    /// </summary>
    [SerializeField] private GameObject popupRevoltPrefab;
    /// <summary>
    /// Alliance created/joined
    /// </summary>
    [SerializeField] private GameObject popupAllyPrefab;
    /// <summary>
    /// troops start marching popup
    /// </summary>
    [SerializeField] private GameObject popupTroopsPrefab;
    /// <summary>
    /// Coin sprite
    /// </summary>
    [SerializeField] private GameObject coinPrefab;
    /// <summary>
    /// Text Popup prefab
    /// </summary>
    [SerializeField] private GameObject textPopupPrefab;
    /// <summary>
    /// Container for text prefabs.
    /// </summary>
    [SerializeField] private RectTransform textPopupContainer;

    /// <summary>
    /// Fire prefab, for war targets.
    /// </summary>
    [SerializeField] private GameObject fire;

    /// <summary>
    /// Smoke prefab, for defeated war armies.
    /// </summary>
    [SerializeField] private GameObject smoke;

    public static PopupCommands Instance { get; private set; }

    private void Awake()
    {
        // Only the component is destroyed, not its GameObject, so other components on that object
        // keep running.
        if (PopupCommands.Instance != null && PopupCommands.Instance != this)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// Spawn a smoke prefab.
    /// </summary>
    /// <param name="tile">Tile to spawn on.</param>
    public void Smoke(LandTile tile)
    {
        UnityEngine.Object.Instantiate(smoke, Map.grid.GetWorldPosition(tile, true), Quaternion.identity);
    }

    /// <summary>
    /// Spawn a fire prefab.
    /// </summary>
    /// <param name="tile">Tile to spawn on.</param>
    public void Fire(LandTile tile)
    {
        UnityEngine.Object.Instantiate(fire, Map.grid.GetWorldPosition(tile, true), Quaternion.identity);
    }

    /// <summary>
    /// Show movement (marching) of military.
    /// </summary>
    public void TroopsSprite(Nation n)
    {
        // Every sprite method here checks this one flag, separate from the per-category flags used
        // by the text methods.
        if (!Settings.displaySpritePopups)
        {
            return;
        }
        UnityEngine.Object.Instantiate(popupTroopsPrefab).transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }

    /// <summary>
    /// Show war on map.
    /// </summary>
    public void WarSprite(Nation attacker, Nation target)
    {
        if (!Settings.displaySpritePopups)
        {
            return;
        }
        GameObject gameObject = UnityEngine.Object.Instantiate(popupWarPrefab);
        Vector3 worldPosition = Map.grid.GetWorldPosition(attacker.capital, false);
        Vector3 worldPosition2 = Map.grid.GetWorldPosition(target.capital, false);
        // MapSword is given both capital positions, so the popup ties attacker to target and is
        // not placed at a single point.
        gameObject.GetComponent<MapSword>().Init(worldPosition, worldPosition2);
    }

    /// <summary>
    /// Show peace popup
    /// </summary>
    public void PeaceSprite(Nation n)
    {
        if (!Settings.displaySpritePopups)
        {
            return;
        }
        UnityEngine.Object.Instantiate(popupPeacePrefab).transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }

    /// <summary>
    /// Show death popup
    /// </summary>
    public void DeathSprite(Nation n)
    {
        if (!Settings.displaySpritePopups)
        {
            return;
        }
        UnityEngine.Object.Instantiate(popupDeathPrefab).transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }

    /// <summary>
    /// Show revolt popup
    /// </summary>
    public void RevoltSprite(Nation n)
    {
        if (!Settings.displaySpritePopups)
        {
            return;
        }
        UnityEngine.Object.Instantiate(popupRevoltPrefab).transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }

    /// <summary>
    /// Show an allied popup
    /// </summary>
    public void AllySprite(Nation n)
    {
        if (!Settings.displaySpritePopups)
        {
            return;
        }
        UnityEngine.Object.Instantiate(popupAllyPrefab).transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }

    /// <summary>
    /// Show money movement
    /// </summary>
    public void MoneySprite(Nation a, Nation b)
    {
        if (!Settings.displaySpritePopups)
        {
            return;
        }
        GameObject gameObject = UnityEngine.Object.Instantiate(coinPrefab);
        Vector3 worldPosition = Map.grid.GetWorldPosition(a.capital, false);
        Vector3 worldPosition2 = Map.grid.GetWorldPosition(b.capital, false);
        // Same two-point setup as the war sprite, running from a's capital to b's.
        gameObject.GetComponent<MapCoin>().Init(worldPosition, worldPosition2);
    }

    /// <summary>
    /// Show war prompt
    /// </summary>
    public void WarText(Nation attacker, Nation target)
    {
        // Logged even when war popups are turned off.
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.DeclaredWar, attacker.id, target.id);
        if (!Settings.popupWars)
        {
            return;
        }
        CreateTextPopup(Color.grey, attacker.pos, "tpt_war", attacker, target);
    }

    /// <summary>
    /// Show peace text.
    /// </summary>
    public void PeaceText(Nation attacker, Nation target)
    {
        // Unlike the other text methods, peace is never written to the history log.
        if (!Settings.popupPeaceDeals)
        {
            return;
        }
        CreateTextPopup(new Color(0.8f, 0.9f, 0.9f), attacker.pos, "tpt_peace", attacker, target);
    }

    /// <summary>
    /// Show revolts
    /// </summary>
    public void RevoltText(Nation target, Nation revolt)
    {
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.Revolted, target.id, revolt.id);
        if (!Settings.popupRevolts)
        {
            return;
        }
        CreateTextPopup(Color.red, target.pos, "tpt_revolt", target, revolt);
    }

    /// <summary>
    /// Show losses
    /// </summary>
    public void DeathText(Nation killer, Nation killed)
    {
        // The log puts the conquered nation first and the conqueror second, the opposite of this
        // method's parameter order.
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.ConqueredBy, killed.id, killer.id);
        if (!Settings.popupDefeats)
        {
            return;
        }
        CreateTextPopup(Color.black, killed.pos, "tpt_conquered", killed, killer);
    }

    /// <summary>
    /// Shows a fall with no conqueror and adds no history log entry.
    /// </summary>
    public void DeathTextManual(Nation a)
    {
        if (!Settings.popupDefeats)
        {
            return;
        }
        CreateTextPopup(Color.gray, a.pos, "tpt_fell", a);
    }

    /// <summary>
    /// New alliance creation
    /// </summary>
    public void AllyCreationText(Nation a, Nation b)
    {
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.FormedAlliance, a.id, b.id);
        if (!Settings.popupAlliances)
        {
            return;
        }
        CreateTextPopup(new Color(0.2f, 0.6f, 1f), a.pos, "tpt_alliance_form", a, b);
    }

    /// <summary>
    /// A nation joined an alliance
    /// </summary>
    public void AllyJoinText(Nation a)
    {
        // Reads a.alliance, so it has to be called while a is still a member of the alliance.
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.JoinedAlliance, a.id, a.alliance.name);
        if (!Settings.popupAlliances)
        {
            return;
        }
        CreateTextPopup(new Color(0.2f, 0.6f, 1f), a.pos, "tpt_alliance_join", a, a.alliance.name);
    }

    /// <summary>
    /// A country left an alliance
    /// </summary>
    public void AllyLeaveText(Nation a)
    {
        // Reads a.alliance.name as well, so this must run before the nation's alliance reference
        // is cleared.
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.LeftAlliance, a.id, a.alliance.name);
        if (!Settings.popupAlliances)
        {
            return;
        }
        CreateTextPopup(Color.gray, a.pos, "tpt_alliance_leave", a, a.alliance.name);
    }

    /// <summary>
    /// An alliance disappeared
    /// </summary>
    public void AllianceDisbandedText(Alliance a)
    {
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.AllianceDisband, a.name);
        if (!Settings.popupAlliances)
        {
            return;
        }
        // No nation position is available, so the popup is placed at default(Vector2Int), which is
        // (0, 0).
        CreateTextPopup(Color.gray, default(Vector2Int), "tpt_alliance_disbanded", a.name);
    }

    public void UnionFormed(string oldName, Alliance unifiedAlliance)
    {
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.UnionFormed, oldName, unifiedAlliance.name);
        if (!Settings.popupAlliances)
        {
            return;
        }
        // Positioned at the first member listed in ids, so unifiedAlliance must contain at least
        // one nation.
        CreateTextPopup(Color.green, Events.GetN(unifiedAlliance.ids[0]).pos, "tpt_union_formed", oldName, unifiedAlliance.name);
    }

    /// <summary>
    /// Show a splitting union.
    /// </summary>
    public void UnionSplit(Nation n, Alliance alliance, Alliance oldAlliance)
    {
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.UnionSplit, alliance.name, oldAlliance.name);
        if (!Settings.popupAlliances)
        {
            return;
        }
        CreateTextPopup(new Color(0.2f, 0.6f, 1f), n.pos, "tpt_union_split", alliance.name, oldAlliance.name);
    }

    /// <summary>
    /// Show a fully unified union.
    /// </summary>
    public void UnionUnified(Nation unified)
    {
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.UnionUnified, unified.id);
        if (!Settings.popupAlliances)
        {
            return;
        }
        CreateTextPopup(Color.green, unified.pos, "tpt_union_unified", unified);
    }

    /// <summary>
    /// A nation united a diplo nation into the state.
    /// </summary>
    public void UniteText(Nation nationToGain, Nation nationToGo)
    {
        // The log puts the absorbed nation first and the gaining nation second.
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.NationUnited, nationToGo.id, nationToGain.id);
        if (!Settings.popupAlliances)
        {
            return;
        }
        CreateTextPopup(Color.green, nationToGain.pos, "tpt_united", nationToGo, nationToGain);
    }

    /// <summary>
    /// Claim a core
    /// </summary>
    public void CorePurchaseText(int coreX, int coreY, Nation a, int value)
    {
        // Core purchases are controlled by the city popup setting and are not logged.
        if (!Settings.popupCities)
        {
            return;
        }
        CreateTextPopup(Color.yellow, new Vector2Int(coreX, coreY), "tpt_core", a, value);
    }

    /// <summary>
    /// Show money donated to support a war.
    /// </summary>
    public void WarSupportText(Nation a, Nation b, float value)
    {
        if (!Settings.popupDonations)
        {
            return;
        }
        // The amount is floored before it is formatted, so 12.9 is shown as 12.
        CreateTextPopup(Color.yellow, a.pos, "tpt_donate", a, b, Mathf.Floor(value));
    }

    /// <summary>
    /// Show when a nation becomes a new puppet.
    /// </summary>
    public void NewPuppetText(Nation master, Nation puppet)
    {
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.GainedPuppet, puppet.id, master.id);
        if (!Settings.popupPuppets)
        {
            return;
        }
        CreateTextPopup(Color.magenta, puppet.pos, "tpt_became_puppet", puppet, master);
    }

    /// <summary>
    /// Show as someone releases a puppet.
    /// </summary>
    public void ReleasePuppetText(Nation master, Nation puppet)
    {
        // Master first here, while NewPuppetText logs the puppet first.
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.ReleasedPuppet, master.id, puppet.id);
        if (!Settings.popupPuppets)
        {
            return;
        }
        CreateTextPopup(Color.magenta, puppet.pos, "tpt_released_puppet", master, puppet);
    }

    /// <summary>
    /// Show when a master seizes territory from its puppet.
    /// </summary>
    public void SeizeTerritoryText(Nation master, Nation puppet, City city)
    {
        if (!Settings.popupPuppets)
        {
            return;
        }
        // Unnamed cities fall back to a territory message that takes no city parameter.
        if (string.IsNullOrEmpty(city.name))
        {
            CreateTextPopup(Color.magenta, city.tile.position, "tpt_seized_puppet_territory", master, puppet);
            return;
        }
        CreateTextPopup(Color.magenta, city.tile.position, "tpt_seized_puppet_city", master, city, puppet);
    }

    /// <summary>
    /// Show when a puppet declares independence.
    /// </summary>
    public void PuppetWarText(Nation puppet, Nation master)
    {
        // Logged with the same DeclaredWar type as an ordinary war, but only the popup setting for
        // puppets controls whether it is shown.
        MySingleton<HistoryLogManager>.Instance.AddEvent(HistoryLogItem.HistoryLogType.DeclaredWar, puppet.id, master.id);
        if (!Settings.popupPuppets)
        {
            return;
        }
        CreateTextPopup(Color.magenta, puppet.pos, "tpt_independence_war", puppet, master);
    }

    /// <summary>
    /// Show popup text.
    /// </summary>
    /// <param name="color">Text color.</param>
    /// <param name="basePos">Map position of the popup.</param>
    /// <param name="text_key">Localization key of the text.</param>
    /// <param name="parameters">Values inserted into the text.</param>
    private void CreateTextPopup(Color color, Vector2Int basePos, string text_key, params object[] parameters)
    {
        // When the session state is inactive no popup is created, but history entries logged by
        // the callers have already been recorded.
        if (!Session.Instance.activeStateOn)
        {
            return;
        }
        string text = LocalizationSystem.Localize(text_key);
        // worldPositionStays false makes the popup use the container's layout space instead of
        // keeping its prefab world position.
        TextPopup component = UnityEngine.Object.Instantiate(textPopupPrefab, textPopupContainer, worldPositionStays: false).GetComponent<TextPopup>();
        component.Init(color, basePos, text, parameters);
    }
}
