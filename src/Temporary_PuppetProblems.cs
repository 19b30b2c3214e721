/*
 * Lieges lose 5 per puppet for sixty seconds, counted when the bonus is granted: 3 puppets give
 * -15.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Puppet Problems")]
public class Temporary_PuppetProblems : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return -5 * n.puppetIds.Count;
    }

    public override float Duration(Nation n)
    {
        return 60f;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.IsLiege();
    }
}
