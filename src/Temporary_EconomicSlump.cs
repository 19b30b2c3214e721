/*
 * Mirror of the boom: a sixty-second loss of 0.7 times the fourth root of land value, rounded up,
 * offered only while the nation has no economic boom.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Economic Slump")]
public class Temporary_EconomicSlump : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return -Mathf.CeilToInt(0.7f * Mathf.Pow(n.LandValue(), 0.25f));
    }

    public override float Duration(Nation n)
    {
        return 60f;
    }

    public override bool RequirementMent(Nation n)
    {
        return !n.HasTempBonus(typeof(Temporary_EconomicBoom));
    }
}
