/*
 * Lieges get a flat +2 however many puppets they hold; the puppet count only sets the displayed
 * level.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/Puppet Master")]
public class Bonus_PuppetMaster : StaticBonusBase
{
    public override int Points(Nation n, out int level)
    {
        level = n.puppetIds.Count;
        return 2;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.IsLiege();
    }
}
