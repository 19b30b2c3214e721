/*
 * Nations that are neither allied nor a puppet gain a flat 6 points for sixty seconds.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Lone Wolf")]
public class Temporary_LoneWolf : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return 6;
    }

    public override float Duration(Nation n)
    {
        return 60f;
    }

    public override bool RequirementMent(Nation n)
    {
        return !n.IsAllied() && !n.IsPuppet();
    }
}
