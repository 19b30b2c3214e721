/*
 * A flat -10 for thirty seconds, with a requirement that always passes.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/RevoltSpawned")]
public class Temporary_RevoltSpawned : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return -10;
    }

    public override float Duration(Nation n)
    {
        return 30f;
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }
}
