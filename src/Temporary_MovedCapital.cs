/*
 * A flat -7 for 21 seconds; the requirement always passes, so any nation qualifies whenever it is
 * offered.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Moved Capital")]
public class Temporary_MovedCapital : TempBonusBase
{

    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return -7;
    }
    public override float Duration(Nation n)
    {
        return 21f;
    }
    public override bool RequirementMent(Nation n)
    {
        return true;
    }
}
