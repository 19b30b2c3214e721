/*
 * While at war, gains a third of the combat efficiency cost unit by integer division for 13
 * seconds: a land value of 1000 gives a unit of 9 and 3 points, and the minimum is 2.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/War Machine")]
public class Temporary_WarMachine : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return Mathf.Max(6, Mathf.CeilToInt(Mathf.Pow(n.LandValue(), 1f / 3.3f))) / 3;
    }

    public override float Duration(Nation n)
    {
        return 13f;
    }
    public override bool RequirementMent(Nation n)
    {
        return n.IsAtWar();
    }
}
