/*
 * Holds the runtime state of one nation and answers the simulation's questions about it. A nation
 * is built fresh or from a saved NationBase, and then gains tiles, cities, neighbours, wars,
 * truces and bonuses. Per-terrain tile counters, kept by AddToTileCount and RemoveFromTileCount,
 * feed the land value, gold income and terrain-mix queries. Combat efficiency is an internal 0 to
 * 11 number that is stored inverted: IncreaseCE lowers it, and GetDisplayCE maps 0 to 6 and 11 to
 * 1. Alliance, puppet and war checks look other nations up by id through Events. The listener list
 * lets ILandTileListener objects react to an attack broadcast and still register or unregister
 * while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class Nation : NationBase
{
    // Nation state
    public LandTile capital;
    public Alliance alliance;
    /// <summary>
    /// Wars this nation is in. War removes itself from this list when the nation leaves or the war
    /// ends, and an empty list means peace for IsAtWar and the income methods.
    /// </summary>
    public List<War> wars;
    /// <summary>
    /// A set, so adding the same tile twice keeps one entry.
    /// </summary>
    public HashSet<LandTile> tiles;
    public List<City> cities;
    public List<Nation> neighbours;
    public List<Truce> truces;
    /// <summary>
    /// Tiles of won battles; HasAdvantage checks other tiles against them.
    /// </summary>
    public List<LandTile> battlesWon;
    public float unityChange;
    /// <summary>
    /// Rolled as an integer from 9 to 22 in both constructors, because the int overload of
    /// Random.Range excludes its max.
    /// </summary>
    public float integrationTimerMax;
    /// <summary>
    /// Starts 5 below the max, e.g. max 15 starts the timer at 10.
    /// </summary>
    public float integrationTimer;
    /// <summary>
    /// Blend of this nation's own colour and its liege's colour, set by UpdatePuppetColor and
    /// returned by DisplayColor.
    /// </summary>
    public Color puppetColor;

    // Nation actions
    public event System.Action nationMove;

    // Nation adjustment
    public event System.Action nationAttack_Normal;
    /// <summary>
    /// True while NationAttack_PerfBoost iterates listeners; changing a List inside foreach throws
    /// InvalidOperationException, so registrations made then are queued instead.
    /// </summary>
    private bool raisingAttack;

    private List<ILandTileListener> listeners = new List<ILandTileListener>();
    private List<ILandTileListener> toAdd = new List<ILandTileListener>();
    private List<ILandTileListener> toRemove = new List<ILandTileListener>();

    /// <summary>
    /// Performs the nation move.
    /// </summary>
    public void NationMove()
    {
        nationMove?.Invoke();
    }
    /// <summary>
    /// Registers the listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void RegisterListener(ILandTileListener listener)
    {
        if (raisingAttack)
        {
            // Queued until the current broadcast finishes.
            toAdd.Add(listener);
        }
        else
        {
            listeners.Add(listener);
        }
    }
    /// <summary>
    /// Unregisters the listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void UnregisterListener(ILandTileListener listener)
    {
        if (raisingAttack)
        {
            toRemove.Add(listener);
        }
        else
        {
            listeners.Remove(listener);
        }
    }
    /// <summary>
    /// Performs the nation attack with performance boost.
    /// </summary>
    public void NationAttack_PerfBoost()
    {
        raisingAttack = true;
        // A listener's OnNationAttack may register or unregister listeners; those calls land in
        // toAdd and toRemove.
        foreach (ILandTileListener listener in listeners)
        {
            listener.OnNationAttack();
        }
        raisingAttack = false;
        // Adds are applied before removals, so a listener that was not registered before and is
        // both added and removed during one broadcast ends up absent.
        listeners.AddRange(toAdd);
        toAdd.Clear();
        foreach (ILandTileListener listener in toRemove)
        {
            listeners.Remove(listener);
        }
        toRemove.Clear();
    }
    /// <summary>
    /// Performs the nation attack normal.
    /// </summary>
    public void NationAttack_Normal()
    {
        nationAttack_Normal?.Invoke();
    }

    // Land value calculation
    private int tiles_land;
    private int tiles_grassland;
    private int tiles_forest;
    private int tiles_hills;
    private int tiles_desert;
    private int tiles_tundra;
    private int tiles_crossings;
    /// <summary>
    /// Counts the land for calculation.
    /// </summary>
    /// <param name="t">Tile</param>
    public void AddToTileCount(LandTile t)
    {
        // Every terrain not named here falls into tiles_desert. A tile must be removed with the
        // same type it was added with, or the counters drift.
        switch (t.type)
        {
            case Terrain.Land: tiles_land++; break;
            case Terrain.Forest: tiles_forest++; break;
            case Terrain.Hill: tiles_hills++; break;
            case Terrain.Crossing: tiles_crossings++; break;
            case Terrain.Tundra: tiles_tundra++; break;
            case Terrain.Grassland: tiles_grassland++; break;
            default: tiles_desert++; break;
        }
    }
    /// <summary>
    /// Removes land from count. For calculation.
    /// </summary>
    public void RemoveFromTileCount(LandTile t)
    {
        switch (t.type)
        {
            case Terrain.Land: tiles_land--; break;
            case Terrain.Forest: tiles_forest--; break;
            case Terrain.Hill: tiles_hills--; break;
            case Terrain.Crossing: tiles_crossings--; break;
            case Terrain.Tundra: tiles_tundra--; break;
            case Terrain.Grassland: tiles_grassland--; break;
            default: tiles_desert--; break;
        }
    }

    // Visual settings
    public Texture2D flag;
    public bool largeName;

    // AI settings
    public bool battleAwaiting;
    /// <summary>
    /// Both constructors start this list empty.
    /// </summary>
    public List<BonusHit> staticBonuses;
    public List<BonusHit> temporaryBonuses;
    /// <summary>
    /// StoredBns floored at zero, e.g. -30 gives 0.
    /// </summary>
    public int PositiveBonuses
    {
        get
        {
            return Mathf.Max(StoredBns, 0);
        }
    }

    public Color DisplayColor
    {
        get
        {
            // Puppet colour is used only when the setting is on and the nation is a puppet. While
            // this nation is the selected one being recoloured, its own colour is returned
            // instead.
            if (!Settings.displayPuppetColors || !IsPuppet() || (Session.Instance.isChangingColor && Session.Instance.selectedNation == this))
                return color;
            return puppetColor;
        }
    }

    // Game settings
    public List<int> incomeHistory;

    /// <summary>
    /// A new nation starts with empty collections, 50 stored bonuses and a combat efficiency change
    /// lock of 1.
    /// </summary>
    public Nation()
    {
        killedIds = new List<int>();
        revoltIds = new List<int>();
        puppetIds = new List<int>();
        cities = new List<City>();
        tiles = new HashSet<LandTile>();
        neighbours = new List<Nation>();
        wars = new List<War>();
        truces = new List<Truce>();
        lives = new List<Life>();
        battlesWon = new List<LandTile>();

        staticBonuses = new List<BonusHit>();
        temporaryBonuses = new List<BonusHit>();
        tempBns = new List<TempBonusSave>();
        incomeHistory = new List<int>();
        StoredBns = 50;
        integrationTimerMax = UnityEngine.Random.Range(9, 23);
        integrationTimer = integrationTimerMax - 5;

        combatEfficiencyChangeLock = 1;
    }

    /// <summary>
    /// Copies saved fields from b. revoltIds, killedIds, puppetIds, lives and tempBns share b's
    /// list instances rather than copies, area restarts at 0, and the runtime collections start
    /// empty.
    /// </summary>
    public Nation(NationBase b)
    {
        id = b.id;
        name = b.name;
        destroyed = b.destroyed;
        color = b.color;
        pos = b.pos;
        originalPos = b.originalPos;
        startYear = b.startYear;
        endYear = b.endYear;
        originId = b.originId;
        killerId = b.killerId;
        revoltIds = b.revoltIds;
        killedIds = b.killedIds;
        liegeId = b.liegeId;
        puppetIntegration = b.puppetIntegration;
        puppetIds = b.puppetIds;
        area = 0;
        maxArea = b.maxArea;
        gold = b.gold;
        aiDisabled = b.aiDisabled;
        stress = b.stress;
        totalWars = b.totalWars;
        lives = b.lives;
        combatEfficiency = b.combatEfficiency;
        ceLock = b.ceLock;
        flagId = b.flagId;
        customBns = b.customBns;
        StoredBns = b.StoredBns;
        tempBns = b.tempBns;

        // Map.grid must already hold the tile at b.pos when this runs.
        capital = Map.grid.GetValue(b.pos.x, b.pos.y);
        cities = new List<City>();
        tiles = new HashSet<LandTile>();
        neighbours = new List<Nation>();
        wars = new List<War>();
        truces = new List<Truce>();
        battlesWon = new List<LandTile>();

        staticBonuses = new List<BonusHit>();
        // Turns each saved temporary bonus back into a BonusHit through BonusManager;
        // SaveTempBonuses does the reverse.
        temporaryBonuses = CreateInGameBonuses(b.tempBns);
        incomeHistory = new List<int>();
        integrationTimerMax = UnityEngine.Random.Range(9, 23);
        integrationTimer = integrationTimerMax - 5;

        combatEfficiencyChangeLock = 1;
    }

    private List<BonusHit> CreateInGameBonuses(List<TempBonusSave> tempBns)
    {
        return tempBns
            .Select(b => MySingleton<BonusManager>.Instance.GetTempBonus(b))
            .ToList();
    }

    public void SetOriginalPos(Vector2Int newOriginalPos)
    {
        originalPos = newOriginalPos;
    }

    public void UpdatePuppetColor()
    {
        // Non-puppets return at once, and puppetColor keeps its previous value.
        if (IsPuppet())
        {
            float hue, sat, vlu;
            Color.RGBToHSV(this.color, out hue, out sat, out vlu);
            float h2, s2, v2;
            Color.RGBToHSV(Events.allNations[liegeId].color, out h2, out s2, out v2);
            // Keep a few property of it's own, make other parts similar to his lige
            if (sat == 0)
            {
                // A grey puppet takes the liege hue and moves 60% toward its saturation, e.g. sat
                // 0 and liege sat 0.5 give 0.3.
                hue = h2;
                sat = Mathf.Lerp(sat, s2, 0.6f);
            }
            else if (s2 > 0)
            {
                // Both sides have colour: the puppet takes the liege hue but keeps most of its own
                // saturation, e.g. 0.8 and 0.4 give 0.76.
                hue = h2;
                sat = Mathf.Lerp(sat, s2, 0.1f);
            }
            else
            {
                // The liege is grey: the puppet keeps its own hue and its saturation moves 75%
                // toward grey, e.g. 0.8 becomes 0.2.
                sat = Mathf.Lerp(sat, s2, 0.75f);
            }
            // Brightness meets halfway, e.g. 0.9 and 0.3 give 0.6.
            vlu = Mathf.Lerp(vlu, v2, 0.5f);
            puppetColor = Color.HSVToRGB(hue, sat, vlu);
            MySingleton<Map>.Instance.UpdateNationTilesOnMap(this);
        }
    }

    public void UpdateColor(Color color)
    {
        this.color = color;
        MySingleton<Map>.Instance.UpdateNationTilesOnMap(this);
        // The order matters here. This nation's own colour is set first, then its puppet colour is
        // rebuilt from the new base, and then each of its puppets rebuilds its colour from this
        // nation as liege.
        UpdatePuppetColor();
        foreach (int id in puppetIds)
            Events.allNations[id].UpdatePuppetColor();
    }

    /// <summary>
    /// A destroyed nation uses its fixed end year; a living one counts up to the current in-game
    /// time.
    /// </summary>
    public float GetAge()
    {
        if (destroyed)
            return (endYear - startYear);
        else
            return (MySingleton<Events>.Instance.inGameTime - startYear);
    }

    public string GetStoredBonusesTextShort()
    {
        // Below 10000 the value prints in full; from 10000 it prints as floored thousands, e.g.
        // 12345 shows as 12k.
        if (StoredBns < 10000)
            return GetStoredBonusesText();
        else
            return Mathf.Floor(StoredBns / 1000f) + "k";
    }

    public string GetStoredBonusesText()
    {
        // The #,##0 format adds group separators for the current culture, e.g. 1234 shows as 1,234
        // in English.
        return Mathf.Floor(StoredBns).ToString("#,##0");
    }

    public Color GetTextColor()
    {
        float hue, sat, vlu;
        Color.RGBToHSV(color, out hue, out sat, out vlu);
        // A value (brightness) below a third counts as dark and gets white text; IsDarkColor uses
        // the same threshold.
        if (vlu < 0.33)
            return Color.white;
        else
            return Color.black;
    }
    public bool IsDarkColor()
    {
        float hue, sat, vlu;
        Color.RGBToHSV(color, out hue, out sat, out vlu);
        if (vlu < 0.33)
            return true;
        else
            return false;
    }
    public string GetHexColor()
    {
        // Channels are truncated, e.g. r 0.5 gives 127, written as 7F.
        return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255));
    }
    public int GetCoreCount()
    {
        // Counts non-capital cities whose owner is their rightful owner; GetCityCount counts the
        // non-capital cities whose owner differs.
        return cities.Where(city => city.rightfulOwner == city.owner && !city.tile.isTheCapital()).Count();
    }
    public int GetCityCount()
    {
        return cities.Where(city => city.rightfulOwner != city.owner && !city.tile.isTheCapital()).Count();
    }

    public int GetDisplayCE() //In-Game Display
    {
        // Maps internal 0 to 11 onto 6 to 1, e.g. 3 gives ceil(4.5) = 5 and 11 gives ceil(0.5) =
        // 1.
        return (Mathf.CeilToInt((float)6 - ((float)combatEfficiency * 0.5f)));
    }
    public static int DisplayCEtoInternal(int ce) //Popup Commands
    {
        // Inverse of GetDisplayCE, e.g. display 5 gives 2 or 3, and both of those display as 5
        // again.
        return 12 - (ce * 2) + UnityEngine.Random.Range(0, 2); //Adds 0 or 1 at random.
    }
    public Color GetCEColor()
    {
        // Thresholds match LowCE (above 9) and HighCE (below 2).
        if (combatEfficiency <= 9 && combatEfficiency >= 2)
            return Color.white;
        else if (combatEfficiency >= 10)
            return Color.red;
        else
            return Color.green;
    }

    public float getCE01()
    {
        // Normalises 0 to 0 and 11 to 1.
        return combatEfficiency / 11f;
    }

    public void RandomizeCE()
    {
        // ceLock blocks random and relative changes; IncreaseCE and DecreaseCE do not check it.
        if (ceLock) return;
        combatEfficiency = UnityEngine.Random.Range(0, 12);
    }

    public void ModifyCE(int amount)
    {
        if (ceLock)
            return;
        else
            combatEfficiency = UnityEngine.Mathf.Clamp(combatEfficiency + amount, 0, 11);
    }

    public override string ToString()
    {
        return name;
    }
    /// <summary>
    /// For game ai, land value calculation by adding up each tile's value that is depend on terrain type
    /// </summary>
    /// <returns>The value</returns>
    public int LandValue()
    {
        // Weighted sum of the terrain counters, so it is only correct while every tile gain or
        // loss goes through AddToTileCount and RemoveFromTileCount.
        return (tiles_land * Constants.BASE_LAND_VALUE)
            + (tiles_forest * Constants.FOREST_LAND_VALUE)
            + (tiles_grassland * Constants.GRASSLAND_LAND_VALUE)
            + (tiles_desert * Constants.DESERT_LAND_VALUE)
            + (tiles_tundra * Constants.TUNDRA_LAND_VALUE)
            + (tiles_hills * Constants.HILL_LAND_VALUE)
            + (tiles_crossings * Constants.CROSSING_LAND_VALUE);
    }
    /// <summary>
    /// Land value percentage against total land value of the world. Devide the total value by the world sum value.
    /// </summary>
    /// <returns>The value percent</returns>
    public float LandValuePercent()
    {
        // Returns a fraction from 0 to 1, not a percentage. A totalLandValue of 0 gives float
        // infinity or NaN.
        return LandValue() / (float)MySingleton<Map>.Instance.totalLandValue;
    }
    /// <summary>
    /// Pow exponet of 1/3 of land value. a way to evenly leveling the land value between preferable nations and less preferable.
    /// </summary>
    /// <returns>The value scaled by pow(1/3)</returns>
    public float LandValueScaled()
    {
        // The cube root compresses differences, e.g. 8 and 1000 become 2 and 10.
        return Mathf.Pow(LandValue(), 1f / 3f);
    }
    /// <summary>
    /// Land value percentage scaled by exponent of 1/3.
    /// </summary>
    /// <returns>The value percent scaled.</returns>
    public float LandValuePercentScaled()
    {
        return Mathf.Pow(LandValuePercent(), 1f / 3f);
    }
    /// <summary>
    /// Gold from land for every turn. Negative while at war, growing with combat efficiency.
    /// </summary>
    /// <returns>The gold from land</returns>
    public float GoldFromLandScaled()
    {
        // At peace this is the scaled land value. At war it is multiplied by -(0.7 + 0.01·CE²),
        // e.g. CE 10 gives a factor of -1.7 and CE 0 gives -0.7.
        return LandValueScaled() * (wars.Count == 0 ? 1.0f : -1f * (0.7f + 0.01f * combatEfficiency * combatEfficiency));
    }
    /// <summary>
    /// Gold from cities for every turn
    /// </summary>
    /// <returns>The gold from cities</returns>
    public float GoldFromCities()
    {
        if (wars.Count != 0)
            return 0f;
        // Curve value at the city count times half the summed land value of the city tiles; any
        // war makes it zero.
        return MySingleton<EconomyManager>.Instance.cityCurve.Evaluate(cities.Count) * cities.Sum(c => c.tile.landValue) / 2f;
    }

    public float GoldFromTrade()
    {
        if (wars.Count != 0)
            return 0;
        // Curve value at the neighbour count times 5.
        return MySingleton<EconomyManager>.Instance.tradeCurve.Evaluate(neighbours.Count) * 5;
    }

    public void ReturnToOldCapitalIfPossible()
    {
        // Moves back only when some city sits on the original position; otherwise capital and pos
        // stay as they are.
        if (pos != originalPos)
            foreach (City city in cities)
                if (city.tile.position == originalPos)
                {
                    capital = city.tile;
                    pos = city.tile.position;
                }
    }

    public bool CanSeekAlliance()
    {
        if (IsPuppet()) 
            return false;
        // An allianceSize above 20 removes the cap; otherwise an existing alliance must have fewer
        // members than allianceSize.
        return alliance == null || MySingletonPersistent<WorldAISettings>.Instance.aiSettings.allianceSize > 20 || alliance.ids.Count < MySingletonPersistent<WorldAISettings>.Instance.aiSettings.allianceSize;
    }

    /// <summary>
    /// manualAlly skips the AI-only checks. Every call still applies the final rules: the two are
    /// not both allied, b is not already in this alliance, neither is a puppet, and they are not at
    /// war with each other.
    /// </summary>
    public bool CanGetAlliedTo(Nation b, bool manualAlly = false)
    {
        if (b == null)
        {
            if (!manualAlly)
                Logger.Error("AI tried to ally 'null' nation", Logger.Category.EventStopper);
            return false;
        }
            
        if (!manualAlly)
        {
            if (b.aiDisabled)
                return false;

            if (!CanSeekAlliance())
            {
                Logger.Log("A can't seek alliance", Logger.Category.EventStopper);
                return false;
            }
            if (!b.CanSeekAlliance())
            {
                Logger.Log("B can't seek alliance", Logger.Category.EventStopper);
                return false;
            }

            bool anyAlliances = MySingletonPersistent<WorldAISettings>.Instance.aiSettings.createAlliances;
            if (!anyAlliances && alliance == null && b.alliance == null)
                return false;

            // Refuses an alliance between a nation and its origin nation, in either direction.
            if ((originId == b.id) || (this.id == b.originId))
                return false;

            // If either side is a union, there is a one in six chance (int range 0 to 5) of
            // refusing.
            if (isUnion || b.isUnion)
                if (UnityEngine.Random.Range(0, 6) == 0)
                    return false;

            if ((IsInUnion() && alliance.CouldFullyUnify()) || (b.IsInUnion() && b.alliance.CouldFullyUnify()))
                return false;

            // Don't let an alliance grow beyond a third of the land
            int count = 0;
            // When A is allied, only A's alliance is measured; B's is measured only when A is
            // unallied. E.g. with landArea 900, the alliance is refused once its members hold more
            // than 300.
            if (alliance != null) //if A is in alliance, add up the area of A's allied nations
            {
                foreach (int id in alliance.ids)
                    count += Events.allNations[id].area;

                if (count > ((float)MySingleton<Map>.Instance.landArea / 3f))
                {
                    Logger.Log("A alliance too big " + count, Logger.Category.EventStopper);
                    return false;
                }
            }
            else if (b.alliance != null)
            {
                foreach (int id in b.alliance.ids)
                    count += Events.allNations[id].area;

                if (count > ((float)MySingleton<Map>.Instance.landArea / 3f))
                {
                    Logger.Log("B alliance too big " + count, Logger.Category.EventStopper);
                    return false;
                }
            }
        }

        // Let B in
        if (alliance != null && b.alliance != null)
        {
            // This check also applies to manual alliances, so two alliances are never merged here.
            Logger.Log($"Alliance canceled: {this} & {b} are both in an alliance", Logger.Category.EventStopper);
            return false;
        }
        if (alliance != null)
        {
            if (alliance.ids.Contains(b.id))
                return false;
        }

        if (IsPuppet() || b.IsPuppet())
            return false;

        if (IsWarEnemyOf(b))
            return false;

        return true;
    }

    public bool IsAllied()
    {
        return (alliance != null);
    }

    public bool IsAlliedTo(Nation b)
    {
        return IsAllied() && (alliance == b.alliance);
    }

    public bool IsAlliedAndInWarWith(Nation b)
    {
        // The two nations must share an actual War object; having common enemies is not enough.
        return (IsAlliedTo(b) || IsPuppetOrMasterTo(b)) && wars.Intersect(b.wars).Count() > 0;
    }

    public bool IsLiege()
    {
        return puppetIds.Count > 0;
    }

    public bool IsPuppet()
    {
        // Any positive liegeId counts as having a liege; 0 or a negative id means independent.
        return liegeId > 0;
    }

    public bool IsPuppetInAlliance()
    {
        return IsPuppet() && Events.GetN(liegeId).IsAllied();
    }

    public bool IsPuppetOf(Nation n)
    {
        return liegeId == n.id;
    }

    private bool IsPuppetOrMasterTo(Nation b)
    {
        return liegeId == b.id || id == b.liegeId;
    }

    public bool IsAtWar()
    {
        return wars.Count > 0;
    }

    public bool HasTundra()
    {
        return tiles_tundra > 0;
    }

    /// <summary>
    /// Checks if nations tiles mostly desert, hill and tundra
    /// </summary>
    /// <returns></returns>
    public bool IsHarshTerrain()
    {
        // Crossings are left out of the total. With no counted tiles, 0/0 gives NaN and the
        // comparison is false.
        float totalTiles = (tiles_land + tiles_forest + tiles_grassland + tiles_desert + tiles_hills + tiles_tundra);
        float harshtTiles = tiles_desert + tiles_hills + tiles_tundra;
        if ((harshtTiles / totalTiles) > 0.7f)
            return true;
        else
            return false;
    }
    /// <summary>
    /// Uses the same total as IsHarshTerrain. The desert count includes every terrain that
    /// AddToTileCount's default branch collects.
    /// </summary>
    public bool IsMostlyDesert()
    {
        float totalTiles = (tiles_land + tiles_forest + tiles_grassland + tiles_desert + tiles_hills + tiles_tundra);
        if ((tiles_desert / totalTiles) > 0.7f)
            return true;
        else
            return false;
    }
    public bool IsMostlyTundra()
    {
        float totalTiles = (tiles_land + tiles_forest + tiles_grassland + tiles_desert + tiles_hills + tiles_tundra);
        if ((tiles_tundra / totalTiles) > 0.7f)
            return true;
        else
            return false;
    }
    public bool IsMostlyHills()
    {
        float totalTiles = (tiles_land + tiles_forest + tiles_grassland + tiles_desert + tiles_hills + tiles_tundra);
        if ((tiles_hills / totalTiles) > 0.7f)
            return true;
        else
            return false;
    }

    public Nation GetLiege()
    {
        return Events.GetN(liegeId);
    }

    public bool IsWarEnemyOf(Nation b)
    {
        foreach (War war in wars)
        {
            // Only the remaining lists are checked, so a member that already left a war no longer
            // counts as an enemy.
            if (war.attackersLeft.Contains(id))
            {
                if (war.defendersLeft.Contains(b.id))
                    return true;
            }
            else if (war.defendersLeft.Contains(id))
            {
                if (war.attackersLeft.Contains(b.id))
                    return true;
            }
        }
        return false;
    }
    public List<int> GetWarEnemies()
    {
        List<int> enemyIds = new List<int>();
        foreach (War war in wars)
        {
            if (war.attackersLeft.Contains(id))
            {
                // Gathers remaining opponents across all wars; Distinct drops ids that appear in
                // several wars.
                enemyIds = enemyIds.Concat(war.defendersLeft).ToList();
            }
            else if (war.defendersLeft.Contains(id))
            {
                enemyIds = enemyIds.Concat(war.attackersLeft).ToList();
            }
        }
        return enemyIds.Distinct().ToList();
    }

    internal bool HasTruceWith(Nation b, out Truce truce)
    {
        // Returns the first truce with b; endDate is not checked here.
        truce = truces.Find(t => t.nationId == b.id);
        return truce != null;
    }

    public void IncreaseCE(bool toMax = false)
    {
        // Sets the change lock to 2. toMax jumps to 0; otherwise the value drops by 2 within 0 to
        // 11, e.g. 1 becomes 0.
        combatEfficiencyChangeLock = 2;
        combatEfficiency = toMax ? 0 : Mathf.Clamp(combatEfficiency - 2, 0, 11);
    }

    public void DecreaseCE(bool toMin = false)
    {
        combatEfficiencyChangeLock = 2;
        combatEfficiency = toMin ? 11 : Mathf.Clamp(combatEfficiency + 2, 0, 11);
    }

    public bool LowCE()
    {
        return combatEfficiency > 9;
    }

    public bool HighCE()
    {
        return combatEfficiency < 2;
    }

    internal void ApplySaveData()
    {
        // Snapshots the current temporary bonuses into tempBns for saving.
        tempBns = SaveTempBonuses();
    }

    private List<TempBonusSave> SaveTempBonuses()
    {
        return temporaryBonuses.Select(tmpbns => new TempBonusSave
        {
            id = BonusManager.GetBonusId(tmpbns),
            p = tmpbns.points,
            lvl = tmpbns.level,
            st = tmpbns.startTime,
            d = tmpbns.duration
        }).ToList();
    }

    internal void ClearTilesHeldAtWar()
    {
        // Returns while any war remains; otherwise clears occupied tiles and queues each one for a
        // map redraw.
        if (IsAtWar())
            return;
        foreach (LandTile tile in tiles)
            if (tile.occupied)
            {
                tile.occupied = false;
                MySingleton<Map>.Instance.AddToUpdateTiles(tile);
            }
    }

    internal bool IsInUnion()
    {
        return IsAllied() && alliance.unified;
    }

    internal bool IsPuppetOfUnion()
    {
        return IsPuppet() && Events.GetN(liegeId).IsInUnion();
    }

    /// <summary>
    /// Returns the color of nation's alliance or liege's alliance
    /// </summary>
    /// <returns></returns>
    public Color GetUnionColor()
    {
        // Recurses up the liege chain until it reaches an allied nation.
        if (!IsAllied())
            return Events.GetN(liegeId).GetUnionColor();
        else
            return alliance.GetColor();
    }

    public int combatEfficiencyChangeLock;
    public string GetLoyaltyText()
    {
        // Stress up to 2 reads as high loyalty, up to 5 as medium, and above 5 as low.
        if (stress <= 2)
            return $"<color=#8BFF70>{LocalizationSystem.Localize("loyalty_high")}</color>";
        else if (stress <= 5)
            return $"<color=#FFF770>{LocalizationSystem.Localize("loyalty_medium")}</color>";
        else
            return $"<color=#FF8670>{LocalizationSystem.Localize("loyalty_low")}</color>";
    }

    internal bool CanCreateCivilWar()
    {
        // Needs a non-null alliance. The first id is treated as leader and excluded, and only
        // unified alliances qualify.
        if (alliance.ids[0] != id && alliance.unified) //must not be the leader, alliance must be unified
        {
            return CreateCivilWar();
        }
        return false;
    }

    private bool CreateCivilWar()
    {
        // Triggers above stress 5, or above 2 when alliance unity is under the union threshold.
        if (stress > 5 || (stress > 2 && alliance.Unity < Constants.UNION_THREASHOLD))
        {
            UnityEngine.Debug.LogWarning("try civil war");
            List<Nation> strongRevolters = new List<Nation>();
            // Starts at index 1 and stops before the last id, so the first and last members are
            // never candidates.
            for (int i = 1; i < alliance.ids.Count - 1; i++) //skips first and last
            {
                Nation nat = Events.GetN(alliance.ids[i]);
                if (nat == this)
                    continue;
                // Members above stress 5 always join; those above 2 join on a coin flip.
                if (nat.stress > 5 || (nat.stress > 2 && UnityEngine.Random.Range(0, 2) == 0))
                    strongRevolters.Add(nat);
            }

            if (strongRevolters.Count < 1)
                return false;

            Logger.Warning($"{this} left alliance with {strongRevolters.Count} members", Logger.Category.General);
            // This nation leaves first, then each revolter, and after that DoManualUnion forms the
            // new union from them.
            alliance.RemoveFromAlliance(this);

            foreach (Nation nat in strongRevolters)
            {
                UnityEngine.Debug.Log(nat);
                nat.alliance.RemoveFromAlliance(nat);
            }

            MySingleton<Events>.Instance.DoManualUnion(this, strongRevolters);


            return true;
        }

        return false;
    }

    internal bool NeighbourInWar()
    {
        return neighbours.Where(n => n.IsAtWar()).Any();
    }

    internal bool HasAdvantage(LandTile tile)
    {
        for (int i = 0; i < battlesWon.Count; i++)
            // sqrMagnitude <= 10 * 10 is a range of 10
            if ((battlesWon[i].position - tile.position).sqrMagnitude <= 10 * 10)
                return true;
        return false;
    }

    internal bool IsSpendingOn(Type bonus)
    {
        // Matches only the exact runtime type, not subclasses, and checks whether the first such
        // bonus has negative points.
        return staticBonuses.Find(hit => (hit.bonus).GetType() == bonus).points < 0;
    }

    internal bool HasTempBonus(Type bonusType)
    {
        return temporaryBonuses.Any(hit => (hit.bonus).GetType() == bonusType);
    }

    public bool isSuppressingRevolts;
}
