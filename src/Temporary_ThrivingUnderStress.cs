/*
 * A nation at war with more than five enemies gains 10 for 18 seconds; from six enemies on, panic
 * qualifies as well.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Thriving Under Stress")]
public class Temporary_ThrivingUnderStress : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return 10;
    }

    public override float Duration(Nation n)
    {
        return 18;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.IsAtWar() && n.GetWarEnemies().Count > 5;
    }
}
