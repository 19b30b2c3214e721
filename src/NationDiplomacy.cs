using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Follows every diplomatic change of a nation. New alliances are registered with their name on
/// the map at once; the rest waits for LateUpdate, when the change has settled: the map and the
/// relations list of the selected nation are redrawn and the changed alliances are checked against
/// their unity thresholds.
/// </summary>
public class NationDiplomacy : MySingleton<NationDiplomacy>
{
    [SerializeField] private TextMeshProUGUI relationsText;

    private HashSet<Nation> changedNations = new HashSet<Nation>();

    public void CheckDiplomacyUpdate(Nation n)
    {
        if (n == null)
        {
            return;
        }

        RegisterAlliance(n.alliance);
        changedNations.Add(n);
    }

    /// <summary>
    /// Alliances made while a war is set up are not in Events.alliances, so they would be neither
    /// saved nor named.
    /// </summary>
    private void RegisterAlliance(Alliance alliance)
    {
        if (alliance == null || alliance.ids.Count < 2 || Events.alliances.Contains(alliance))
        {
            return;
        }

        // Such an alliance starts with the unity of any new alliance.
        if (alliance.Unity <= 0)
        {
            alliance.Unity = 15f;
        }
        Events.alliances.Add(alliance);
        Events.Instance.SpawnAllianceName(alliance);
    }

    private void LateUpdate()
    {
        if (changedNations.Count == 0)
        {
            return;
        }

        List<Nation> changed = changedNations.ToList();
        changedNations.Clear();

        Nation selected = Session.Instance.selectedNation;
        if (selected != null && changed.Any(n => IsRelated(selected, n)))
        {
            // The diplomatic view colours every nation by its relation to the selected one.
            Map.Instance.UpdateWholeMap();
            UpdateRelationsText(selected);
        }
        else
        {
            // War borders and union colours of the nations themselves.
            foreach (Nation n in changed)
            {
                Map.Instance.UpdateNationTilesOnMap(n);
            }
        }

        if (Session.Instance.activeStateOn && !Session.Instance.gamePaused)
        {
            foreach (Alliance alliance in changed.Where(n => !n.destroyed && n.alliance != null).Select(n => n.alliance).Distinct().ToList())
            {
                CheckUnity(alliance);
            }
        }
    }

    /// <summary>
    /// The same thresholds as a unity typed in the alliance view, under the world AI options.
    /// </summary>
    private void CheckUnity(Alliance alliance)
    {
        // An earlier alliance in this round may have broken up or been annexed already.
        if (alliance.ids.Count < 2 || !Events.alliances.Contains(alliance))
        {
            return;
        }

        AISettings ai = WorldAISettings.Instance.aiSettings;
        if (!alliance.unified)
        {
            if (ai.leaveAlliances && alliance.Unity < Constants.ALLIANCE_BREAK_POINT)
            {
                alliance.Disband();
            }
            else if (ai.unifications && alliance.CouldUnify())
            {
                alliance.FormUnion();
            }
        }
        else
        {
            if (ai.leaveAlliances && alliance.Unity < Constants.UNION_BREAK_POINT)
            {
                alliance.Disband();
            }
            else if (ai.unifications && alliance.CouldFullyUnify())
            {
                Events.Instance.AnnexUnion(Events.GetN(alliance.ids[0]));
            }
        }
    }

    private bool IsRelated(Nation selected, Nation n)
    {
        return selected == n
            || selected.neighbours.Contains(n)
            || n.neighbours.Contains(selected)
            || selected.IsAlliedTo(n)
            || selected.liegeId == n.id
            || n.liegeId == selected.id;
    }

    private void UpdateRelationsText(Nation n)
    {
        string enemies = string.Join(", ", n.GetWarEnemies().Select(id => Events.GetN(id).name));
        string allies = n.alliance != null ? string.Join(", ", n.alliance.ids.Where(id => id != n.id).Select(id => Events.GetN(id).name)) : "";
        string puppets = string.Join(", ", n.puppetIds.Select(id => Events.GetN(id).name));
        string truces = string.Join(", ", n.truces.Where(truce => truce.endDate > Events.Instance.inGameTime).Select(truce => Events.GetN(truce.nationId).name));

        relationsText.text = $"{LocalizationSystem.Localize("nv_enemies")}: {enemies}\n"
            + $"{LocalizationSystem.Localize("nv_allies")}: {allies}\n"
            + $"{LocalizationSystem.Localize("nv_puppets")}: {puppets}\n"
            + $"{LocalizationSystem.Localize("nv_truces")}: {truces}";
    }
}
