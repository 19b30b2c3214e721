using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts wars and adds nations to running wars, keeping each war's attacker and defender lists in
/// step with every nation's own war list.
/// </summary>
public static class EventUtils
{
    /// <summary>
    /// The attacker's and defender's allies and puppets join only when they border the opposing
    /// side; setupWar skips that and builds a bare one-on-one war.
    /// </summary>
    public static void WarAttamept(Nation attacker, Nation defender, bool manualWar, bool setupWar = false)
    {
        // don't start war if nations are not neighbours or are puppets of eachother
        if (defender == null || attacker == defender)
        {
            return;
        }

        // This check runs before any war object exists, so a refused war leaves no trace in
        // activeWars or in any nation's wars.
        if (!NationsCanFight(attacker, defender, manualWar))
        {
            return;
        }

        CreateWarObject(attacker, defender, setupWar);
        MySingleton<GameSounds>.Instance.PlayWarSound();

        PopupCommands.Instance.WarSprite(attacker, defender);

        // A puppet attacking its own liege gets its own popup text; NationsCanFight lets that case
        // through only for manual wars.
        if (attacker.IsPuppetOf(defender))
        {
            PopupCommands.Instance.PuppetWarText(attacker, defender);
        }
        else
        {
            PopupCommands.Instance.WarText(attacker, defender);
        }
    }

    /// <summary>
    /// The popup and sound run only once the nation is really added; every early return leaves the
    /// war and all alliances untouched.
    /// </summary>
    public static void SetupNewWarParticipant(Nation newNation, War war, bool isAttacker)
    {
        var existingParticipants = isAttacker ? war.GetAttackers() : war.GetDefenders();
        var newEnemies = isAttacker ? war.GetDefenders() : war.GetAttackers();

        // check if nation is in other war participant fraction now
        if (newEnemies.Contains(newNation))
        {
            MySingleton<ModalAlertPanel>.Instance.ShowLoc("ac_ally_warning", "ac_ally_warning_info", true, 2);
            return;
        }

        // check if new nation shares an ally with the other war participants
        // if new nation is allied before war start, do not change alliances.
        bool becomesNewAllies = false;

        // Joining twice would add the id again to the war lists and count the war twice in the
        // nation's wars, so a nation already on this side returns here.
        if (existingParticipants.Contains(newNation)) { return; }

        foreach (var participant in existingParticipants)
        {
            // Any existing ally or liege on the joining side means the alliances are left as they
            // are.
            if (newNation.IsAlliedTo(participant) || newNation.IsPuppetOf(participant))
            {
                becomesNewAllies = true;
                break;
            }
        }

        if (!becomesNewAllies)
        {
            
            // Joining would overwrite the nation's current alliance or puppet bond, so the player
            // is warned and nothing changes.
            if (newNation.IsAllied() || newNation.IsPuppet()) // inform that nation's alliance will be overwritten
            {
                MySingleton<ModalAlertPanel>.Instance.ShowLoc("ac_ally_warning", "ac_ally_warning_info", true, 2);
                return;
            }

            // Only the first participant's alliance is reused or created; other nations on that
            // side keep their own alliances.
            var currentParticipant = existingParticipants.ElementAt(0);

            if (currentParticipant.IsAllied())
            {
                // The alliance object is shared by reference, so adding the id here updates every
                // member that holds it.
                currentParticipant.alliance.ids.Add(newNation.id);
                newNation.alliance = currentParticipant.alliance;
            }
            else
            {
                currentParticipant.alliance = new Alliance()
                {
                    name = MySingletonPersistent<RandomNamesV2>.Instance.GetAllianceName(currentParticipant),
                    ids = new List<int> { currentParticipant.id, newNation.id }
                };
                newNation.alliance = currentParticipant.alliance;
            }

            PopupCommands.Instance.AllySprite(currentParticipant);
            PopupCommands.Instance.AllySprite(newNation);
        }

        AddNationToWar(newNation, war, isAttacker);
        MySingleton<NationDiplomacy>.Instance.CheckDiplomacyUpdate(newNation);

        MySingleton<GameSounds>.Instance.PlayWarSound();
        // The sprite is drawn against the other side's first listed nation, which is always the
        // war's original attacker or defender.
        PopupCommands.Instance.WarSprite(newNation, Events.GetN(isAttacker ? war.defenders[0] : war.attackers[0]));
    }

    /// <summary>
    /// Adds the nation to the full list and the still-fighting list on one side, so later checks on
    /// either list find it.
    /// </summary>
    private static void AddNationToWar(Nation nation, War war, bool isAttacker)
    {
        if (isAttacker)
        {
            war.attackers.Add(nation.id);
            war.attackersLeft.Add(nation.id);
        }
        else
        {
            war.defenders.Add(nation.id);
            war.defendersLeft.Add(nation.id);
        }

        nation.wars.Add(war);
        nation.totalWars++;

        MySingleton<Map>.Instance.UpdateNationTilesOnMap(nation);
    }

    /// <summary>
    /// The first id in each list is always the nation that started or was attacked; later code
    /// reads attackers[0] and defenders[0] as the war leaders.
    /// </summary>
    private static War CreateWarObject(Nation attacker, Nation defender, bool setupWar = false)
    {
        // create and support actual war from any nation to another
        var war = new War
        {
            attackers = new List<int> { attacker.id },
            defenders = new List<int> { defender.id }
        };

        // already selected nation start war
        if (!setupWar)
        {
            if (attacker.IsAllied())
            {
                foreach (var participant in attacker.alliance.ids)
                {
                    // Allies must border the enemy leader itself; bordering only one of its allies
                    // is not enough.
                    if (participant != attacker.id && NationsAreNeighbours(defender, Events.GetN(participant)))
                    {
                        war.attackers.Add(participant);
                    }
                }
            }

            if (defender.IsAllied())
            {
                foreach (var participant in defender.alliance.ids)
                {
                    if (participant != defender.id && NationsAreNeighbours(attacker, Events.GetN(participant)))
                    {
                        war.defenders.Add(participant);
                    }
                }
            }

            foreach (int puppet in attacker.puppetIds)
            {
                if (NationsAreNeighbours(defender, Events.GetN(puppet)))
                {
                    war.attackers.Add(puppet);
                }
            }

            foreach (int puppet in defender.puppetIds)
            {
                if (NationsAreNeighbours(attacker, Events.GetN(puppet)))
                {
                    war.defenders.Add(puppet);
                }
            }

            // if attacker is a puppet add its nation as well
            if (attacker.IsPuppet() && !attacker.IsPuppetOf(defender))
            {
                // The liege is added even if it does not border the defender, so a puppet war
                // pulls in its liege unless it is the one attacked.
                war.attackers.Add(attacker.liegeId);
            }

            // if defender is a puppet add its nation as well
            if (defender.IsPuppet())
            {
                war.defenders.Add(defender.liegeId);
            }
        }

        // The Left lists start as copies so nations can drop out of the war later without changing
        // who took part.
        war.attackersLeft = new List<int>(war.attackers);
        war.defendersLeft = new List<int>(war.defenders);

        war.aInitArea = attacker.area;
        war.dIntiArea = defender.area;
        war.startTime = MySingleton<Events>.Instance.inGameTime;

        // random targetLength for countries
        war.targetLength = Mathf.Pow(Random.Range(setupWar ? 4f : 2f, 8f), 2);

        Events.activeWars.Add(war);

        // The war must already be in activeWars before nations are given it, so diplomacy updates
        // see it as active.
        AssignWar(war);

        return war;
    }

    private static void AssignWar(War war)
    {
        // Map tiles are recoloured right away only when the diplomacy view is open and the
        // selected nation fights in this war.
        var diplomacyModeOpen = Settings.diploView && Session.Instance.selectedNation != null && (war.attackersLeft.Contains(Session.Instance.selectedNation.id) || war.defendersLeft.Contains(Session.Instance.selectedNation.id));

        foreach (var attacker in war.attackers)
        {
            var attackerNation = Events.GetN(attacker);

            // For nations taking part in war, add the wars to their data, increment war count, and then update their color
            attackerNation.wars.Add(war);
            // totalWars counts every war a nation has entered, so it is raised here but never
            // lowered.
            attackerNation.totalWars++;

            MySingleton<NationDiplomacy>.Instance.CheckDiplomacyUpdate(attackerNation);

            if (diplomacyModeOpen)
            {
                MySingleton<Map>.Instance.UpdateNationTilesOnMap(attackerNation);
            }
        }
        foreach (var defender in war.defenders)
        {
            var defenderNation = Events.GetN(defender);

            // For nations taking part in war, add the wars to their data, increment war count, and then update their color
            defenderNation.wars.Add(war);
            defenderNation.totalWars++;

            MySingleton<NationDiplomacy>.Instance.CheckDiplomacyUpdate(defenderNation);

            if (diplomacyModeOpen)
            {
                MySingleton<Map>.Instance.UpdateNationTilesOnMap(defenderNation);
            }
        }
    }

    // nations can fight in case of a war setup war, otherwise nations cannot fight if: player/ai settings do no allow wars, they are not neighbours or one is the puppet of the other
    public static bool NationsCanFight(Nation attacker, Nation defender, bool manualAttack)
    {
        // do not fight if the settings do not allow wars automatically
        if (!manualAttack && !MySingletonPersistent<WorldAISettings>.Instance.aiSettings.startWars)
        {
            return false;
        }

        // if not neighbours and one is not the puppet of the other
        // if not manual war and attacker is puppet of defender
        if (!NationsAreNeighbours(attacker, defender) && !attacker.IsPuppetOf(defender))
        {
            // Nations that are not neighbours can still fight only when the attacker is the
            // defender's puppet, which is the puppet uprising case.
            return false;
        }
        else if (!manualAttack && attacker.IsPuppetOf(defender))
        {
            // A puppet may rise against its liege only through a manual war, never automatically.
            return false;
        }

        if (defender.IsPuppetOf(attacker))
        {
            return false;
        }

        if (attacker.IsPuppet() && attacker.liegeId == defender.liegeId) // if both puppets have the same liege dont fight
        {
            return false;
        }
        if (defender.IsPuppet() && attacker.IsAllied() && attacker.alliance.ids.Contains(defender.liegeId)) // if atteacker is allied with defenders liege dont fight
        {
            return false;
        }
        if (attacker.IsPuppet() && defender.IsAllied() && defender.alliance.ids.Contains(attacker.liegeId)) // if defender is allied with attackers liege dont fight
        {
            return false;
        }
        // The lieges are looked up by id, so both ids must point to living nations when both sides
        // are puppets.
        if (attacker.IsPuppet() && defender.IsPuppet() && Events.GetN(attacker.liegeId).IsAlliedTo(Events.GetN(defender.liegeId))) // if both are puppets but their lieges are allied dont fight
        {
            return false;
        }

        if (attacker.IsWarEnemyOf(defender)) // if both are already at war dont fight
        {
            return false;
        }

        // Truces block automatic wars only; a manual war may break one.
        if (!manualAttack && attacker.HasTruceWith(defender, out _)) // dont continue war if there are truce data left
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only leader alliance counts: a nation may join a side only if it is allied to that side's
    /// first listed nation.
    /// </summary>
    private static bool NationCanJoinWar(Nation nation, War war, bool isAttacker)
    {
        var attacker = Events.GetN(war.attackers[0]);
        var defender = Events.GetN(war.defenders[0]);

        if (isAttacker)
        {
            // if joining attackers allied
            if (!nation.IsAlliedTo(attacker))
            {
                return false;
            }
        }
        else
        {
            if (!nation.IsAlliedTo(defender))
            {
                return false;
            }
        }

        return true;
    }

    public static bool NationsAreNeighbours(Nation a, Nation b)
    {
        // The check runs both ways, so it still works if only one side lists the other as a
        // neighbour.
        return a.neighbours.Contains(b) || b.neighbours.Contains(a);
    }

    public static bool NationsAreAllied(Nation a, Nation b) => a.alliance != null && a.alliance.ids.Contains(b.id);
}
