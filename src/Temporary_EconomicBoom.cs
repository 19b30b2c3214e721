/*
 * A forty-second gain of 0.7 times the fourth root of land value, rounded up (a land value of 1000
 * gives 4), offered only while the nation has no economic slump.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Economic Boom")]
public class Temporary_EconomicBoom : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return Mathf.CeilToInt(0.7f * Mathf.Pow(n.LandValue(), 0.25f));
    }

    public override float Duration(Nation n)
    {
        return 40f;
    }

    public override bool RequirementMent(Nation n)
    {
        return !n.HasTempBonus(typeof(Temporary_EconomicSlump));
    }
}
