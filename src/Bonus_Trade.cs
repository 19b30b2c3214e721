/*
 * Every nation gets half a point per neighbour, rounded up: 5 neighbours give 3, and none gives 0.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/Trade")]
public class Bonus_Trade : StaticBonusBase
{

    public override int Points(Nation n, out int level)
    {
        level = n.neighbours.Count;
        return Mathf.CeilToInt(0.5f * n.neighbours.Count);
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }
}
