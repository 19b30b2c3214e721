/*
 * Always applies: the core count is clamped to 1..10, multiplied by 1.5 and rounded, so 10 or more
 * cores give 15 and none gives 2.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/Cores Bonus")]
public class Bonus_Cores : StaticBonusBase
{
    public override int Points(Nation n, out int level)
    {
        int cores = n.GetCoreCount();
        level = cores;
        return Mathf.RoundToInt(Mathf.Clamp(cores, 1, 10) * 1.5f);
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }
}
