/*
 * A flat +5 for sixty seconds with no requirement, so every nation qualifies whenever it is
 * offered.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/New Nation")]
public class Temporary_NewNation : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return 5;
    }

    public override float Duration(Nation n)
    {
        return 60f;
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }
}
