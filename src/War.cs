/*
 * Records one war as nation ids on each side: full rosters, plus Left lists of the nations still
 * fighting. UpdateLoop counts down on Time.deltaTime and, every 4 to 10 seconds, flags one
 * remaining participant with battleAwaiting. WarEnded detaches the remaining sides and gives them
 * truces. The InSetup removals also lower totalWars and clear the full rosters, and they dissolve
 * the war once a side is empty. RemoveParticipant only drops a nation from the Left lists and from
 * its own wars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class War
{
    public List<int> attackers;
    public List<int> attackersLeft;
    public List<int> defenders;

    public List<int> defendersLeft;
    public float targetLength;
    public float startTime;
    public int aInitArea;
    public int dIntiArea;

    /// <summary>
    /// Seconds until the next battle flag.
    /// </summary>
    float battleTimer;

    public War()
    {
        System.Random rand = new System.Random();
        battleTimer = 4 + 6 * (float)rand.NextDouble();
    }

    public void UpdateLoop()
    {
        battleTimer -= Time.deltaTime;
        if (battleTimer <= 0)
        {
            // Draws one id from the remaining attackers and defenders together.
            int responsible = Utils.GetRandom(attackersLeft.Concat(defendersLeft).ToArray());
            Events.GetN(responsible).battleAwaiting = true;
            battleTimer = UnityEngine.Random.Range(4f, 10f);
        }
    }

    public void WarEnded()
    {
        foreach (int attackerId in attackersLeft)
        {
            Nation attacker = Events.GetN(attackerId);
            attacker.wars.Remove(this);
            foreach (int defenderId in defendersLeft)
            {
                // Each remaining attacker gets a truce per remaining defender, and the second loop
                // mirrors this; e.g. 2 attackers and 3 defenders create 12 truces.
                attacker.truces.Add(new Truce(defenderId));
            }
        }
        foreach (int defenderId in defendersLeft)
        {
            Nation defender = Events.GetN(defenderId);
            defender.wars.Remove(this);
            foreach (int attackerId in attackersLeft)
            {
                defender.truces.Add(new Truce(attackerId));
            }
        }
    }

    public void RemoveParticipantInSetup(Nation nation)
    {
        int id = nation.id;
        attackers.Remove(id);
        defenders.Remove(id);
        attackersLeft.Remove(id);
        defendersLeft.Remove(id);
        nation.wars.Remove(this);
        // Unlike RemoveParticipant, this lowers totalWars and also removes the id from the full
        // rosters.
        nation.totalWars--;

        // Occupied tiles are cleared only once the nation has no wars left.
        if (nation.wars.Count < 1)
            nation.ClearTilesHeldAtWar();

        if (NotEnoughParticipant())
        {
            RemoveWholeWarInSetup();
        }
    }

    public void RemoveWholeWarInSetup()
    {
        // The removed nation is already gone from the rosters, so its totalWars is not lowered
        // twice.
        foreach (Nation nat in GetInvolvedNations())
        {
            nat.totalWars--;
            nat.wars.Remove(this);
            if (nat.wars.Count < 1)
                nat.ClearTilesHeldAtWar();

            PopupCommands.Instance.PeaceSprite(nat);
            MySingleton<Map>.Instance.UpdateNationTilesOnMap(nat);

            Events.activeWars.Remove(this);
        }
    }

    public void RemoveParticipant(Nation nation)
    {
        int id = nation.id;
        attackersLeft.Remove(id);
        defendersLeft.Remove(id);
        nation.wars.Remove(this);
    }

    public bool NotEnoughParticipant()
    {
        return attackersLeft.Count < 1 || defendersLeft.Count < 1;
    }

    public IEnumerable<Nation> GetInvolvedNations()
    {
        // Uses the full rosters, so nations that left are included; the LINQ query is deferred and
        // resolves ids each time it is enumerated.
        return attackers.Concat(defenders).Select(id => Events.GetN(id));
    }
    public IEnumerable<Nation> GetAttackers()
    {
        return attackers.Select(id => Events.GetN(id));
    }
    public IEnumerable<Nation> GetDefenders()
    {
        return defenders.Select(id => Events.GetN(id));
    }

    internal War DeepCopy()
    {
        War copy = new War();
        // Copies each list so the copy's rosters change independently; null lists stay null.
        copy.attackers = this.attackers?.ToList();
        copy.attackersLeft = this.attackersLeft?.ToList();
        copy.defenders = this.defenders?.ToList();
        copy.defendersLeft = this.defendersLeft?.ToList();
        copy.targetLength = this.targetLength;
        copy.startTime = this.startTime;
        copy.aInitArea = this.aInitArea;
        copy.dIntiArea = this.dIntiArea;
        // The battle timer is rerolled rather than copied.
        copy.battleTimer = UnityEngine.Random.Range(4f, 10f);
        return copy;
    }
}
