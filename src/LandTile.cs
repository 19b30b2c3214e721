/*
 * Holds one map cell's terrain, owner and four neighbour links, and drives how ownership spreads
 * across the map. A tile on a nation's border is unsafe: it subscribes to its owner's attack
 * signal, and on each signal it picks a random neighbour and calls AttemptToTakeTile on it. Every
 * change of owner goes through UpdateOwner, whose flags choose which bookkeeping runs: tile lists,
 * neighbour sets, callbacks, waking adjacent tiles and queueing a map update. A tile whose four
 * neighbours share its owner unsubscribes and turns safe, and a change next door can call WakeUp
 * to subscribe it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static MapUtils;

public class LandTile : ILandTileListener
{

    public static bool _insertDelegatesDuringSafetyCheck;

    public readonly int x, y;

    public Terrain type { get; private set; }

    public bool isLand { get; private set; }

    public bool isOwnable { get; private set; }

    /// <summary>
    /// Ownable land excludes Water, Mountain and Crossing, going by the two flags SetType derives.
    /// </summary>
    public bool isOwnableLand()
    {
        return isLand && isOwnable;
    }

    public void SetType(Color color)
    {
        SetType(GetLandType(color));
    }

    /// <summary>
    /// The owner's tile count is removed under the old terrain and added back under the new one, so
    /// any count that depends on terrain stays in step. The map total drops by the old land value
    /// and then gains the new one. Health and traversal go back to the terrain's defaults. Crossing
    /// is ownable but not land, and Mountain is land but not ownable.
    /// </summary>
    public void SetType(Terrain terrain)
    {
        if (owner != null)
            owner.RemoveFromTileCount(this);

        type = terrain;

        if (owner != null)
            owner.AddToTileCount(this);

        Map.Instance.totalLandValue -= landValue;
        landValue = GetLandValue(type);
        isOwnable = type != Terrain.Water && type != Terrain.Mountain;
        isLand = type != Terrain.Water && type != Terrain.Crossing;
        health = GetTerrainHealth(type);
        traversal = getTerrainTraversal(type);
        Map.Instance.totalLandValue += landValue;
    }

    /// <summary>
    /// False means the tile is subscribed to its owner's attack signal and acts on it. True means
    /// it is not subscribed.
    /// </summary>
    public bool safe = true;
    public LandTile(int x, int y)
    {
        this.x = x;
        this.y = y;
        // The delegate is built once, and AddObserver and RemoveObserver add and remove this same
        // stored delegate on the owner's nationAttack_Normal.
        cachedNationAttack = new Action(OnNationAttack);
    }

    public UnityEngine.Vector2Int position
    {
        get { return new UnityEngine.Vector2Int(x, y); }
    }

    public LandTile pright;
    public LandTile pleft;
    public LandTile pup;
    public LandTile pdown;
    private LandTile attackTarget;

    private event Action cachedNationAttack;
    public event Action onOwnerChanged;

    public City city;
    public int landValue;

    public bool occupied = false;

    /// <summary>
    /// Holds the last nation assigned here. PaintTile and BucketTile set it directly. NukeTile
    /// clears it, and KillTile clears it when no active state is on. AttemptToTakeTile uses it to
    /// spot never-owned tiles and possible stealing.
    /// </summary>
    private Nation previousOwner;

    public Nation owner
    {
        get
        {
            return _owner;
        }
        // Assigning the same reference returns early, so no counts change and no event fires. Area
        // and tile counts move only for land tiles. Outside active state the old owner's maxArea
        // falls to its area. Health resets on every real change, so each new owner's tile has to
        // be worn down again.
        private set
        {
            if (ReferenceEquals(value, _owner))
                return;

            if (_owner != null && isLand)
            {
                _owner.area -= 1;
                _owner.RemoveFromTileCount(this);

                if (!Session.Instance.activeStateOn)
                    _owner.maxArea = _owner.area;
            }

            if (value != null)
            {
                if (isLand)
                    value.area += 1;

                if (isLand)
                {
                    value.AddToTileCount(this);
                    value.maxArea = Mathf.Max(value.area, value.maxArea);
                }

                previousOwner = value;
            }

            health = GetTerrainHealth(type);
            _owner = value;

            onOwnerChanged?.Invoke();
        }
    }

    private int health;
    private int traversal;
    private Nation _owner;

    /// <summary>
    /// Settings.performanceBoost picks listener registration or direct event subscription. Add and
    /// remove must run under the same setting, or a removal will not undo the earlier add.
    /// </summary>
    private void RemoveObserver(Nation owner)
    {
        if (Settings.performanceBoost)
        {
            owner.UnregisterListener(this);
            return;
        }

        owner.nationAttack_Normal -= cachedNationAttack;
    }

    private void AddObserver(Nation owner)
    {
        if (Settings.performanceBoost)
        {
            owner.RegisterListener(this);
            return;
        }

        owner.nationAttack_Normal += cachedNationAttack;
    }

    /// <summary>
    /// Reads the current owner, so UpdateOwner runs it before assigning the new one.
    /// </summary>
    private void UpdateInTileLists(Nation newNation)
    {
        owner?.tiles.Remove(this);

        if (newNation != null)
            newNation.tiles.Add(this);
    }

    /// <summary>
    /// Marks the current and incoming owner as neighbours of each other, with no duplicates.
    /// Nothing happens when either side is null.
    /// </summary>
    private void UpdateNeighbours(Nation nation)
    {
        if (nation != null && owner != null)
        {
            if (!owner.neighbours.Contains(nation))
                owner.neighbours.Add(nation);

            if (!nation.neighbours.Contains(owner))
                nation.neighbours.Add(owner);
        }
    }

    /// <summary>
    /// An unsafe tile first leaves its old owner's signal. With onlyAddCallbackIfUnsafe, a tile
    /// that is already safe stays unsubscribed. Otherwise the tile subscribes to the new owner and
    /// becomes unsafe.
    /// </summary>
    private void UpdateCallbacks(Nation newOwner, bool onlyAddCallbackIfUnsafe)
    {
        if (ReferenceEquals(newOwner, owner))
            return;

        if (owner != null)
        {
            if (!safe)
                RemoveObserver(owner);
        }

        if (newOwner != null)
        {
            if (safe && onlyAddCallbackIfUnsafe)
                return;

            safe = false;
            AddObserver(newOwner);
        }
    }

    /// <summary>
    /// With onlyEnemies, only neighbours whose owner differs are woken. Unowned ones ignore WakeUp
    /// anyway.
    /// </summary>
    private void AlertSurroundingOwnedTiles(bool onlyEnemies = false)
    {
        if (onlyEnemies)
        {
            if (!ReferenceEquals(pdown.owner, owner))
                pdown.WakeUp();
            if (!ReferenceEquals(pleft.owner, owner))
                pleft.WakeUp();
            if (!ReferenceEquals(pup.owner, owner))
                pup.WakeUp();
            if (!ReferenceEquals(pright.owner, owner))
                pright.WakeUp();
        }
        else
        {
            pdown.WakeUp();
            pleft.WakeUp();
            pup.WakeUp();
            pright.WakeUp();
        }
    }

    /// <summary>
    /// Only an owned safe tile reacts: it subscribes, turns unsafe and is queued for a map update.
    /// Repeated calls then do nothing.
    /// </summary>
    public void WakeUp()
    {
        if (safe && owner != null)
        {
            AddObserver(owner);
            safe = false;
            Map.Instance.AddToUpdateTiles(this);
        }
    }

    /// <summary>
    /// Tile lists, neighbours and callbacks read the old owner, so they must run before the
    /// assignment. For example, SeizeTile passes true, true, true: the tile moves between the two
    /// nations' lists, both become neighbours, and a map update is queued.
    /// </summary>
    private void UpdateOwner(Nation newOner, bool tileLists, bool neighbours, bool updateMap, bool alertSurroundings, bool updateCallbacks = true, bool onlyAddCallbackIfUnsafe = false)
    {
        if (tileLists)
            UpdateInTileLists(newOner);
        if (neighbours)
            UpdateNeighbours(newOner);
        if (updateCallbacks)
            UpdateCallbacks(newOner, onlyAddCallbackIfUnsafe);

        owner = newOner;

        if (alertSurroundings)
            AlertSurroundingOwnedTiles();

        if (updateMap)
            Map.Instance.AddToUpdateTiles(this);
    }

    /// <summary>
    /// Changes only owner and callbacks, and does not touch tile lists or the map queue. Because of
    /// the last argument, a safe tile stays safe.
    /// </summary>
    public void AnnexTile(Nation attacker)
    {
        occupied = attacker.IsAtWar();
        UpdateOwner(attacker, false, false, false, false, true, true);
    }

    public void SeizeTile(Nation nation)
    {
        UpdateOwner(nation, true, true, true, false, true, true);
    }

    public void KillTile()
    {
        UpdateOwner(null, false, false, false, false, true, false);

        if (!Session.Instance.activeStateOn)
            previousOwner = null;
    }

    /// <summary>
    /// The owner is cleared before SetType, so no nation's terrain counts are adjusted for the
    /// Desert change.
    /// </summary>
    public void NukeTile()
    {
        UpdateOwner(null, true, false, true, true, true, false);

        if (isLand)
            SetType(Terrain.Desert);

        previousOwner = null;
    }

    /// <summary>
    /// Makes no subscription. SetupInitialDelegates decides that later from the neighbours.
    /// </summary>
    public void SetupTile(Nation nation, bool currentOccupation)
    {
        occupied = currentOccupation;
        UpdateOwner(nation, true, false, false, false, false, false);
    }

    /// <summary>
    /// MakeSafe detaches the tile from the old owner. With callbacks off, the tile stays safe under
    /// the new nation until something wakes it.
    /// </summary>
    public void NewNationOnTile(Nation nation)
    {
        if (!isOwnable)
            return;

        if (ReferenceEquals(owner, nation))
            return;

        if (isTheCapital())
            return;

        MakeSafe();
        UpdateOwner(nation, true, true, true, false, false, false);
    }

    /// <summary>
    /// Returns false only when the nation already owns this tile and it is safe. An unsafe tile
    /// that is already owned is just made safe. Occupied is recalculated only when both sides are
    /// nations.
    /// </summary>
    public bool PaintTile(Nation nation)
    {
        if (ReferenceEquals(owner, nation))
            if (!safe)
            {
                MakeSafe();
                return true;
            }
            else
                return false;

        previousOwner = nation;

        if (nation != null && owner != null)
            occupied = nation.IsWarEnemyOf(owner);

        MakeSafe();
        UpdateOwner(nation, true, true, true, false, false, false);
        return true;
    }

    /// <summary>
    /// Works like PaintTile but leaves neighbour sets alone, and returns true even when nothing
    /// changes.
    /// </summary>
    public bool BucketTile(Nation nation)
    {
        if (ReferenceEquals(owner, nation))
            return true;

        previousOwner = nation;

        if (nation != null && owner != null)
            occupied = nation.IsWarEnemyOf(owner);

        MakeSafe();
        UpdateOwner(nation, true, false, true, false, false, false);
        return true;
    }

    public void MakeSafe()
    {
        if (!safe && owner != null)
        {
            RemoveObserver(owner);
            safe = true;
        }
    }

    /// <summary>
    /// Recomputes safety from the neighbours. An unsafe owned tile subscribes and wakes differently
    /// owned neighbours, and an unowned tile wakes its owned neighbours.
    /// </summary>
    public void UpdateSafetyAndAlertEnemies()
    {
        if (owner != null)
        {
            if (!safe)
                Debug.LogWarning("Not actually safe!");

            safe = isSafe();

            if (!safe)
            {
                AddObserver(owner);
                AlertSurroundingOwnedTiles(true);
            }
        }
        else
            AlertSurroundingOwnedTiles(true);
    }

    /// <summary>
    /// The tile is detached, marked not occupied and handed over with no map update and no
    /// subscription.
    /// </summary>
    public void RevoltOnTile(Nation revolt)
    {
        if (!isOwnable)
            return;

        if (ReferenceEquals(owner, revolt))
            return;

        if (owner != null)
            if (!safe)
            {
                RemoveObserver(owner);
                safe = true;
            }

        occupied = false;
        UpdateOwner(revolt, true, true, false, false, false, false);
    }

    /// <summary>
    /// isSafe is true for unowned tiles, so AddObserver only runs with an owner.
    /// </summary>
    public bool UpdateRevoltSafety()
    {
        if (!isSafe())
        {
            AddObserver(owner);
            safe = false;
            WakeUpEnemies();
            return false;
        }
        return true;
    }

    private void WakeUpEnemies()
    {
        if (!ReferenceEquals(pdown.owner, owner))
            pdown.WakeUp();
        if (!ReferenceEquals(pleft.owner, owner))
            pleft.WakeUp();
        if (!ReferenceEquals(pup.owner, owner))
            pup.WakeUp();
        if (!ReferenceEquals(pright.owner, owner))
            pright.WakeUp();
    }

    /// <summary>
    /// An unowned tile counts as safe.
    /// </summary>
    public bool isSafe()
    {
        return (owner == null) || (ReferenceEquals(pleft.owner, owner) && ReferenceEquals(pup.owner, owner) && ReferenceEquals(pright.owner, owner) && ReferenceEquals(pdown.owner, owner));
    }

    /// <summary>
    /// Only an unsafe tile of a living owner attacks. When a target is chosen, the tile
    /// unsubscribes if the attack leaves all four neighbours with its owner, and it is queued for a
    /// map update. When the target is the tile itself (up or down on an edge row),
    /// AttemptToTakeTile returns at once because the attacker already owns it.
    /// </summary>
    public void OnNationAttack()
    {
        if (safe)
            return;

        if (owner == null)
            return;

        if (owner.destroyed)
            return;

        attackTarget = GetAttackTarget();

        if (attackTarget != null)
        {
            attackTarget.AttemptToTakeTile(owner);

            if (isSafe())
            {
                RemoveObserver(owner);
                safe = true;
            }

            Map.Instance.AddToUpdateTiles(this);
        }
    }

    /// <summary>
    /// Left is refused at x 0, and right is refused when the right neighbour wraps to x 0, unless
    /// the map loops. Up and down are never refused; on the top and bottom rows they are the tile
    /// itself.
    /// </summary>
    private LandTile GetAttackTarget()
    {
        int r = UnityEngine.Random.Range(0, 4);

        switch (r)
        {
            case 0:
                if (x > 0 || MySingletonPersistent<WorldAISettings>.Instance.aiSettings.loopingMap)
                    return pleft;
                break;
            case 1:
                return pup;
            case 2:
                if (pright.x > 0 || MySingletonPersistent<WorldAISettings>.Instance.aiSettings.loopingMap)
                    return pright;
                break;
            case 3:
                return pdown;
        }

        return null;
    }

    /// <summary>
    /// Never-owned empty tiles absorb attempts while traversal lasts. With traversal 2, two
    /// attempts bring it to 0 and the third takes the tile. The nations are marked neighbours even
    /// when they are not at war. Against a war enemy, each attempt lowers health, and conquest
    /// happens on the attempt after health reaches 0. With health 3, that is the fourth attempt.
    /// </summary>
    public void AttemptToTakeTile(Nation attacker)
    {
        if (!isOwnable)
            return;

        if (ReferenceEquals(owner, attacker))
            return;

        if (owner == null)
        {
            if (ConquestWouldCauseStealing(attacker))
                return;

            if (previousOwner == null && traversal > 0)
            {
                traversal--;
                return;
            }

            occupied = attacker.IsAtWar();
            UpdateOwner(attacker, true, false, true, true, true, false);

            return;
        }

        if (!owner.neighbours.Contains(attacker))
            owner.neighbours.Add(attacker);
        if (!attacker.neighbours.Contains(owner))
            attacker.neighbours.Add(owner);

        if (!attacker.IsWarEnemyOf(owner))
            return;

        if (health > 0)
        {
            health--;
            return;
        }

        ConquestThisTile(attacker);
    }

    /// <summary>
    /// A capital either moves to another core or ends the nation. When it ends the nation, death
    /// popups play, the rightful owner is set for revolt cases and the attacker gains half the
    /// positive bonuses. SpawnCityWithinBorders is called only on the one-in-three roll, and razing
    /// follows only if that call returns true.
    /// </summary>
    private void ConquestThisTile(Nation attacker)
    {
        if (isTheCapital())
        {
            if (owner.GetCoreCount() > 0)
            {
                MoveCapitalToNewCore(attacker);
                return;
            }
            else
            {
                PopupCommands.Instance.DeathText(attacker, owner);
                PopupCommands.Instance.PeaceSprite(attacker);

                if (attacker.revoltIds.Contains(owner.id))
                {
                    if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.coresFromRevolts)
                        city.SetRightfulOwner(attacker);

                    else city.SetRightfulOwner(owner);
                }

                owner.killerId = attacker.id;
                attacker.killedIds.Add(owner.id);
                attacker.StoredBns += owner.PositiveBonuses / 2;

                if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.allowRazing && UnityEngine.Random.Range(0, 3) == 1 && Events.Instance.SpawnCityWithinBorders(attacker, city))
                {
                    PopupCommands.Instance.Fire(this);
                    city.DestroyCity();
                }

                if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.alwaysAnnex)
                    Events.Instance.NaturalAnnex(attacker, owner);

                else Events.Instance.DestroyNation(owner, attacker);

                NationDiplomacy.Instance.CheckDiplomacyUpdate(attacker);
                NationDiplomacy.Instance.CheckDiplomacyUpdate(owner);

                return;
            }
        }

        // The flag is cleared, so only one battle popup shows per waiting battle.
        if (attacker.battleAwaiting)
        {
            attacker.battleAwaiting = false;
            Events.Instance.SpawnBattlePopup(this, attacker, owner);
        }

        // If the defender holds the advantage, nothing changes. Health is already 0, so the next
        // attempt tries conquest again.
        if (attacker.HasAdvantage(this) || owner.LowCE())
        {
            UpdateOwner(attacker, true, false, true, false, true, false);
            AlertSurroundingOwnedTiles(true);
            occupied = true;
        }
        else if (!owner.HasAdvantage(this))
        {
            occupied = true;
            UpdateOwner(null, true, false, true, true, true, false);
        }
    }

    /// <summary>
    /// A quarter of the owner's positive bonuses moves to the attacker, using integer division:
    /// from 10, both sides change by 2. The new capital is the first city the owner both holds and
    /// rightfully owns, excluding this tile.
    /// </summary>
    private void MoveCapitalToNewCore(Nation attacker)
    {
        attacker.StoredBns += owner.PositiveBonuses / 4;
        owner.StoredBns -= owner.PositiveBonuses / 4;

        var newCapital = owner.cities.Find(city => city.owner == owner && city.rightfulOwner == owner && city.tile != this);
        owner.capital = newCapital.tile;
        owner.pos = newCapital.tile.position;

        BonusManager.Instance.AddTemporaryBonus<Temporary_MovedCapital>(owner);
        UpdateOwner(attacker, true, true, true, true, true, false);
    }

    /// <summary>
    /// True for an unowned tile last held by a living nation that is at war, but not at war with
    /// this attacker.
    /// </summary>
    private bool ConquestWouldCauseStealing(Nation attacker)
    {
        return attacker != null &&
            previousOwner != null &&
            !previousOwner.destroyed &&
            !ReferenceEquals(previousOwner, attacker) &&
            previousOwner.IsAtWar() &&
            !attacker.IsWarEnemyOf(previousOwner);
    }

    /// <summary>
    /// Each neighbour with a different owner adds that nation to the owner's neighbour set, and
    /// UpdateNeighbours skips unowned ones. If any neighbour differs, the tile subscribes.
    /// </summary>
    public void SetupInitialDelegates()
    {
        if (owner == null)
        {
            safe = true;
            return;
        }

        bool surrounded = true;

        if (!ReferenceEquals(pleft.owner, owner))
        {
            UpdateNeighbours(pleft.owner);
            surrounded = false;
        }
        if (!ReferenceEquals(pup.owner, owner))
        {
            UpdateNeighbours(pup.owner);
            surrounded = false;
        }
        if (!ReferenceEquals(pright.owner, owner))
        {
            UpdateNeighbours(pright.owner);
            surrounded = false;
        }
        if (!ReferenceEquals(pdown.owner, owner))
        {
            UpdateNeighbours(pdown.owner);
            surrounded = false;
        }

        if (!surrounded)
        {
            AddObserver(owner);
            this.safe = false;
            return;
        }

        this.safe = true;
    }

    public override string ToString()
    {
        return string.Format("({0},{1}) {2}", x, y, owner?.name);
    }

    public bool HasOwner()
    {
        return owner != null;
    }

    /// <summary>
    /// The capital is the tile with a city that sits at the owner's pos.
    /// </summary>
    public bool isTheCapital()
    {
        return city != null && owner != null && position.Equals(owner.pos);
    }

    private bool IsThirdParty(LandTile tile, Nation attacker)
    {
        return !ReferenceEquals(tile.owner, owner) && !ReferenceEquals(tile.owner, attacker);
    }

    /// <summary>
    /// Unlike GetAttackTarget, no direction is refused at the map edges.
    /// </summary>
    public LandTile GetRandomNeighbour()
    {
        int r = UnityEngine.Random.Range(0, 4);

        switch (r)
        {
            case 0:
                return pdown;
            case 1:
                return pup;
            case 2:
                return pleft;
            default:
                return pright;
        }
    }
}
