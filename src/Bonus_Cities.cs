/*
 * Upkeep of one point per city, capped at -10: 14 cities cost 10, while the level still shows 14.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Bonuses/CityMaintenance")]
public class Bonus_Cities : StaticBonusBase
{
    public override int Points(Nation n, out int level)
    {
        int cityCount = n.GetCityCount();
        level = cityCount;
        return -Mathf.Min(10, cityCount);
    }

    public override bool RequirementMent(Nation n)
    {
        return n.GetCityCount() > 0;
    }

}
