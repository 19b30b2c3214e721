/*
 * A sixty-second gain equal to the fourth root of land value, rounded up, for nations with no
 * cities, no cores and a LandValuePercent under 0.01.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Temporaries/City State Tourism")]
public class Temporary_CityStateTourism : TempBonusBase
{
    public override int Points(Nation n, out int level, params object[] parameters)
    {
        level = 0;
        return Mathf.CeilToInt(Mathf.Pow(n.LandValue(), 0.25f));
    }

    public override float Duration(Nation n)
    {
        return 60f;
    }

    public override bool RequirementMent(Nation n)
    {
        return n.GetCityCount() == 0 && n.GetCoreCount() == 0 && n.LandValuePercent() < 0.01f;
    }
}
