/*
 * Static bonus for allied nations: +4 points when in a union, otherwise +2.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/Alliance")]
public class Bonus_Alliance : StaticBonusBase
{
    public override int Points(Nation n, out int level)
    {
        level = 0;
        return n.IsInUnion() ? 4 : 2;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.IsAllied();
    }
}
