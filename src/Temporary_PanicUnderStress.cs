/*
 * Nations at war with at least five enemies lose 10 for 18 seconds; at exactly five enemies only
 * this bonus, not the thriving one, qualifies.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Panic Under Stress")]
public class Temporary_PanicUnderStress : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return -10;
    }

    public override float Duration(Nation n)
    {
        return 18;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.IsAtWar() && n.GetWarEnemies().Count >= 5;
    }
}
