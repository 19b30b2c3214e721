/*
 * Puppet nations lose one point each check, and level 0 hides the level label.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/Puppet")]
public class Bonus_Puppet : StaticBonusBase
{
    public override int Points(Nation n, out int level)
    {
        level = 0;
        return -1;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.IsPuppet();
    }
}
