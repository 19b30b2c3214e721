/*
 * Charges each check for the nation's combat efficiency level from 1 to 6 and, depending on the
 * world AI setting, may change that level. The cost grows with land value, and the change lock
 * freezes the level for a number of checks.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Spendatures/Combat Efficiency")]
public class Spendature_CombatEfficiency : SpendatureBase
{
    public override int PointsSpent(Nation n, int monthlyBudget, out int level)
    {
        // The unit is the 3.3rd root of land value, rounded up and at least 6, and the cost is
        // unit/6 per level: a land value of 1000 gives a unit of 9, so level 4 costs 6.
        int baseCost = Mathf.Max(6, Mathf.CeilToInt(Mathf.Pow(n.LandValue(), 1f / 3.3f)));
        int newCE;
        // While the lock is set, each check counts it down and charges the current level without
        // rolling.
        if(n.combatEfficiencyChangeLock> 0){
            n.combatEfficiencyChangeLock--;
            newCE = n.GetDisplayCE();
            level = newCE;
            return -Mathf.RoundToInt(baseCost / 6f * newCE);
        }
        int storedBns = n.StoredBns;
        // r is uniform in [0,10), and no stored points force level 1. At war the roll gives 5%
        // level 1, 10% level 2, 15% level 3, 25% level 4, 25% level 5 and 20% level 6. In peace, r
        // under 4 gives 3, under 8.5 gives 2, and otherwise 1, except that above 300 stored points
        // an r under 1.5 gives 6, 5 or 4.
        float r = Random.Range(0f, 10f);
        if (n.StoredBns <= 0)
        {
            newCE = 1;
        }
        else if (n.IsAtWar())
        {
            if (r < 0.5f) newCE = 1;
            else if (r < 1.5f) newCE = 2;
            else if (r < 3f) newCE = 3;
            else if (r < 5.5f) newCE = 4;
            else if (r < 8f) newCE = 5;
            else newCE = 6;
        }
        else if (storedBns > 300 && r < 1.5f)
        {
            if (r < 0.25f) newCE = 6;
            else if (r < 0.7f) newCE = 5;
            else newCE = 4;
        }
        else if (r < 4) newCE = 3;
        else if (r < 8.5) newCE = 2;
        else newCE = 1;

        // A locked nation or Static mode keeps its level, and the cost below is for that level.
        if (n.ceLock || WorldAISettings.Instance.aiSettings.combatEfficiency == AISettings.CombatEfficiencyType.Static)
        {
            level = newCE = n.GetDisplayCE();
        }
        else if (WorldAISettings.Instance.aiSettings.combatEfficiency == AISettings.CombatEfficiencyType.Random)
        {
            n.combatEfficiency = Nation.DisplayCEtoInternal(newCE);
            level = newCE;
        }
        else if (WorldAISettings.Instance.aiSettings.combatEfficiency == AISettings.CombatEfficiencyType.Progressive)
        {
            // Progressive mode moves at most one step toward the roll: current level 2 with a roll
            // of 5 sets 3.
            int currentLevel = n.GetDisplayCE();
            if (newCE < currentLevel) newCE = Mathf.Max(currentLevel - 1, 1);
            else if (newCE > currentLevel) newCE = Mathf.Min(currentLevel + 1, 6);

            n.combatEfficiency = Nation.DisplayCEtoInternal(newCE);
            level = newCE;
        }
        else
        {
            // Any other mode rerolls uniformly from 1 to 6, because the int maximum is exclusive.
            newCE = n.StoredBns <= 0 ? 1 : Random.Range(1, 7);
            n.combatEfficiency = Nation.DisplayCEtoInternal(newCE);
            level = newCE;
        }
        return -Mathf.RoundToInt((baseCost / 6f) * newCE);
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }

    /// <summary>
    /// At war this spend runs first and so gets the fuller budget.
    /// </summary>
    public override bool ShouldPrioritize(Nation n)
    {
        return n.IsAtWar();
    }
}
