/*
 * Nations with tundra lose a flat 8 points for twenty seconds, and the level stays 0.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/Harsh Winters")]
public class Temporary_HarshWinters : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return -8;
    }

    public override float Duration(Nation n)
    {
        return 20f;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.HasTundra();
    }
}
