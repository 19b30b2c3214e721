/*
 * Always applies, using the fourth root of land value rounded up: a land value of 1000 gives 6.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/Land")]
public class Bonus_Land : StaticBonusBase
{
    public override int Points(Nation n, out int level)
    {
        level = 0;
        return Mathf.CeilToInt(Mathf.Pow(n.LandValue(), 0.25f));
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }
}
