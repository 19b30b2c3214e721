/*
 * A stackable 20-second loss of a fifth of the fourth root of land value, rounded: a land value of
 * 1000 gives -1.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/War Reparations Loser")]
public class Temporary_WarReparationsLoser : TempBonusBase
{
    public override bool CanBeStacked => true;
    public override float Duration(Nation n)
    {
        return 20f;
    }

    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return -Mathf.RoundToInt(Mathf.Pow(n.LandValue(), 0.25f) * 0.2f);
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }
}
