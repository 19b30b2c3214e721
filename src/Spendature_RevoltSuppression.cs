/*
 * Spends on revolt suppression when any city's revolt progress passes 70 and at least 100 points
 * are stored, costing 3 per city for up to 12 cities.
 */
using UnityEngine;
using System.Linq;

[CreateAssetMenu(menuName = "Spendatures/Revolt Suppression")]
public class Spendature_RevoltSuppression : SpendatureBase
{
    public override int PointsSpent(Nation n, int monthlyBudget, out int level)
    {
        level = 0;
        // Proceeds with a positive budget, or otherwise on a one-in-three roll: 5 cities cost 15,
        // and the cap is 36.
        if (monthlyBudget > 0 || Random.Range(0, 3) == 0)
        {
            n.isSuppressingRevolts = true;
            return -Mathf.Min(n.GetCityCount(), 12) * 3;
        }
        else
        {
            n.isSuppressingRevolts = false;
            return 0;
        }
    }

    public override bool RequirementMent(Nation n)
    {
        if (!n.cities.Any(city => city.isCity() && city.revoltProgress > 70f) || n.storedBns < 100)
        {
            n.isSuppressingRevolts = false;
            return false;
        }
        return true;
    }

    public override bool ShouldPrioritize(Nation n)
    {
        return !n.IsAtWar();
    }
}
