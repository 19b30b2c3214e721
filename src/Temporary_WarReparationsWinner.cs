/*
 * A stackable 20-second gain of a fifth of another nation's fourth-root land value, rounded: a
 * land value of 1000 gives +1.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/War Reparations Winner")]
public class Temporary_WarReparationsWinner : TempBonusBase
{
    public override bool CanBeStacked => true;
    public override float Duration(Nation n)
    {
        return 20f;
    }

    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        // The first parameter must be a Nation, and the receiving nation's own land value plays no
        // part.
        return Mathf.RoundToInt(Mathf.Pow((parameters[0] as Nation).LandValue(), 0.25f) * 0.2f);
    }

    public override bool RequirementMent(Nation n)
    {
        return true;
    }

}
