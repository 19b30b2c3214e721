/*
 * Holds a nation's serializable record, its life spans and the copies used to duplicate it.
 * DeepCopy builds new lists, so a copy's list membership can change without touching the source.
 * Life ages are measured against the floored in-game time from Events. area and StoredBns apply
 * their rules on assignment, but DeepCopy writes the backing fields directly and so skips those
 * setters.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Linq;

[System.Serializable]
public class Life
{
    public int s, e, o, k;
    /// <summary>
    /// With s 10 and e 25, the length is 15.
    /// </summary>
    public int GetLength() { return e - s; }
    public int GetAge() { return Mathf.FloorToInt(Events.Instance.inGameTime) - s; }

    internal Life DeepCopy()
    {
        return new Life { s = s, e = e, o = o, k = k };
    }
}

[Serializable]
public class NationBase
{
    public int id;
    public string name;
    public bool destroyed = false;

    public Vector2Int pos, originalPos;
    public int gold;

    public int flagId;
    public Color color;

    public float startYear, endYear;

    public int killerId, originId;

    public List<int> revoltIds;
    public List<int> killedIds;

    public bool ceLock;

    private int _area;
    public int area
    {
        get => _area;
        // Raising area lifts maxArea along with it. Lowering area leaves maxArea as it was.
        set
        {
            _area = value;
            maxArea = Mathf.Max(maxArea, _area);
        }
    }
    public int maxArea;
    public bool aiDisabled = false;
    public int combatEfficiency = 5;
    public int stress;
    
    public int totalWars;
    public List<Life> lives;

    public int liegeId;
    public List<int> puppetIds;
    public int puppetIntegration;
    public bool isUnion;

    public int storedBns;
    public int customBns;

    public List<TempBonusSave> tempBns;

    /// <summary>
    /// Values are capped at 1,000,000 with no lower bound, so the subtraction in
    /// MoveCapitalToNewCore can push the value below zero.
    /// </summary>
    public int StoredBns
    {
        get => storedBns;
        set => storedBns = Mathf.Min(value, 1_000_000);
    }

    internal NationBase DeepCopy()
    {
        return new NationBase
        {
            id = id,
            name = name,
            destroyed = destroyed,
            pos = pos,
            originalPos = originalPos,
            gold = gold,
            flagId = flagId,
            color = color,
            startYear = startYear,
            endYear = endYear,
            killerId = killerId,
            originId = originId,
            revoltIds = revoltIds?.ToList(),
            killedIds = killedIds?.ToList(),
            puppetIds = puppetIds?.ToList(),
            combatEfficiency = combatEfficiency,
            ceLock = ceLock,
            _area = _area,
            maxArea = maxArea,
            aiDisabled = aiDisabled,
            stress = stress,
            isUnion = isUnion,
            totalWars = totalWars,
            lives = lives?.Select(life => life.DeepCopy()).ToList(),
            liegeId = liegeId,
            puppetIntegration = puppetIntegration,
            customBns = customBns,
            storedBns = storedBns,
            tempBns = tempBns?.ToList()
        };
    }
}
