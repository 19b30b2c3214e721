/*
 * A flat -3 each check for nations on harsh terrain; the level stays 0, so no number shows.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/Mostly Desert")]
public class Bonus_MostlyDesert : StaticBonusBase
{
    public override int Points(Nation n, out int level)
    {
        level = 0;
        return -3;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.IsHarshTerrain();
    }
}
