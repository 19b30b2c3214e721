/*
 * Runs the world simulation of a nation map: creating nations and cities, starting and ending
 * wars, alliances, puppets, annexation, revolts, nukes and writing the save snapshot. It holds the
 * shared static registries that other code reads. allNations is indexed by id, and its slot 0 is a
 * placeholder made in Awake, so id 0 can mean "none" in liegeId, owner ids and flag ids. MakeMoves
 * is the per-frame driver: it ticks battles and, on a randomized timer, runs the diplomacy event
 * loop. Wars are assembled in TryWar and removed in EndWars, which then runs peace cleanup and
 * revolt checks. Every nation removal goes through DestroyNation, which detaches the nation from
 * wars, alliances and puppet links; revolts create or revive nations in CreateRevoltNation and
 * carve land by diamond or Voronoi-style expansion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using static Nation;
using UnityEngine.EventSystems;
using EditorAttributes;
using System;


/// <summary>
/// Scene singleton that owns the global nation, war, alliance and city lists and performs every
/// world-changing event on them; other systems call into it through Events.Instance or the static
/// lists.
/// </summary>
public class Events : MySingleton<Events>
{
    #region Variables
    #region Spawnable Prefabs

    /// <summary>
    /// Prefabs instantiated by SpawnNationObjects, SpawnAllianceName, SpawnCityObject,
    /// SpawnBattlePopup and Nuke; each prefab must carry the component the matching spawn method
    /// fetches with GetComponent.
    /// </summary>
    [Title("Spawnable Prefabs")]

    [SerializeField] GameObject nationPrefab;
    [SerializeField] GameObject namePrefab;
    [SerializeField] GameObject allianceNamePrefab;
    [SerializeField] GameObject cityPrefab;
    /// <summary>
    /// Visual effect spawned once per Nuke call at the world position of the target tile; tile
    /// damage is applied separately in Nuke's loop.
    /// </summary>
    [SerializeField] GameObject nuke;
    [SerializeField] GameObject battlePrefab;

    #endregion
    #region Parents for Spawnables

    /// <summary>
    /// cityCanvas parents both city and battle objects, nationNameCanvas parents nation and
    /// alliance name labels, and nationLogicParent parents the NationLogic objects.
    /// </summary>
    [Title("Parents for Spawnables")]

    [SerializeField] Transform cityCanvas;
    [SerializeField] Transform nationNameCanvas;
    [SerializeField] Transform nationLogicParent;

    #endregion
    #region Simulation Time

    [Title("Simulation Time")]

    [ReadOnly] public float inGameTime;
    /// <summary>
    /// Written into the save by SaveData together with startMonth and inGameTime.
    /// </summary>
    [ReadOnly] public int startYear = 1;
    [ReadOnly] public int startMonth;
    [ReadOnly] public float monthScaleStartTime = 6f;

    #endregion
    #region Achievements

    [Space]
    public AchievementData achievementData;
    /// <summary>
    /// Latch so that MakeMoves unlocks the smallest-to-biggest achievement at most once while this
    /// instance lives.
    /// </summary>
    bool smallToBigAchGotten;

    #endregion
    #region Runtime-Only Variables

    /// <summary>
    /// Indexed by nation id, so a nation's id must equal its position; it keeps destroyed nations
    /// too, and ClearNationFromSessionHistory renumbers ids when it removes one.
    /// </summary>
    public static List<Nation> allNations;
    /// <summary>
    /// Only living nations; DestroyNation removes from it, and creation and revival add to it.
    /// </summary>
    public static List<Nation> activeNations;
    public static List<War> activeWars;
    public static List<Alliance> alliances;
    public static List<City> allCities;
    /// <summary>
    /// Countdown in seconds of Time.deltaTime; the first diplomacy tick happens 5 seconds after
    /// load, and later intervals are re-rolled in MakeMoves.
    /// </summary>
    private float startWarTimer = 5f;

    #endregion
    #endregion

    /// <summary>
    /// No bounds or destroyed check: the id is used directly as an index into allNations, which
    /// holds because ids are assigned as allNations.Count at creation.
    /// </summary>
    public static Nation GetN(int id)
    {
        return allNations[id];
    }

    /// <summary>
    /// Static lists are recreated every time this singleton wakes, so anything left from a previous
    /// scene is dropped; base.Awake runs first to register the instance.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        activeNations = new List<Nation>();
        activeWars = new List<War>();
        alliances = new List<Alliance>();
        allCities = new List<City>();
        // Placeholder nation in slot 0, so real nations start at id 1 and 0 stays free to mean "no
        // nation".
        allNations = new List<Nation>() { new() };
    }

    private void Start()
    {
        // Records the real-time moment the simulation day zero starts.
        Settings.dayZeroTime = Time.time;
    }

    /// <summary>
    /// Fills the save collection from live state; alliances, wars and achievement data are assigned
    /// as references to the live objects, while nations and cities are written into new lists.
    /// </summary>
    public void SaveData(DataCollection collection)
    {
        var data = collection.gameData;
        data.startingYear = startYear;
        data.startingMonth = startMonth;
        data.currentGameTime = inGameTime;
        data.nations = new List<NationBase>();
        data.alliances = alliances;
        data.wars = activeWars;
        data.achData = achievementData;

        // Flags are stored in a separate list; each nation's flagId becomes its 1-based slot there
        // and 0 means no flag. For example, if nations 1 to 3 exist and only nation 2 has a flag,
        // nation 2 gets flagId 1 and the others 0.
        collection.flags = new List<Texture2D>();
        collection.flagNames = new List<string>();
        int flagInd = 1;
        // Starts at 1 to skip the placeholder; destroyed nations are still written, so revivable
        // claims survive a save.
        for (int i = 1; i < allNations.Count; i++)
        {
            Nation nation = allNations[i];

            // Lets the nation prepare its own saved fields before it is added as a NationBase.
            nation.ApplySaveData();

            if (nation.flag != null)
            {
                nation.flagId = flagInd;
                collection.flags.Add(nation.flag);
                collection.flagNames.Add(nation.name);
                flagInd++;
            }
            else
            {
                nation.flagId = 0;
            }

            data.nations.Add(nation);
        }

        data.cities = new List<SaveCity>();
        foreach (var c in allCities)
        {
            var rightfulOwner = c.rightfulOwner;
            // Cities with no rightful owner are stored with owner id 0, matching the placeholder
            // convention.
            int ownerId = rightfulOwner != null ? rightfulOwner.id : 0;
            // Only the tile coordinates, claim, name and revolt progress are kept; progress is
            // rounded, e.g. 57.6 is saved as 58.
            data.cities.Add(new SaveCity(c.tile.x, c.tile.y, ownerId, c.name, Mathf.RoundToInt(c.RevoltProgress)));
        }
    }

    /// <summary>
    /// Player-issued war: ignores a null or self target, then passes manualAttack as true, so
    /// TryWar skips the AI-only rules (startWars setting, truces, a puppet attacking its liege).
    /// </summary>
    public void ManualAttack(Nation a, Nation b, bool toDeath)
    {
        if (b == null || b == a)
        {
            return;
        }

        TryWar(a, b, true, toDeath);
    }

    /// <summary>
    /// Makes only nation a leave every war in which it and b are on opposite remaining sides; b and
    /// any other participants stay in those wars.
    /// </summary>
    public void ManualPeace(Nation a, Nation b)
    {
        if(b == null || b == a ||!a.IsWarEnemyOf(b))
        {
            return;
        }

        bool peace = false;
        // Walks backwards, which keeps the loop valid if RemoveParticipant shortens a.wars.
        for(int i = a.wars.Count -1; i >= 0; i--)
        {
            var war = a.wars[i];
            // True when a and b are both still active, on opposite sides, in either orientation.
            if((war.attackersLeft.Contains(a.id) && war.defendersLeft.Contains(b.id)) || (war.defendersLeft.Contains(a.id) && war.attackersLeft.Contains(b.id)))
            {
                war.RemoveParticipant(a);
                peace = true;
            }
        }

        if(peace)
        {
            // Same per-nation cleanup EndWars runs after a war ends, done only once even if
            // several wars were left.
            a.ClearTilesHeldAtWar();
            a.ReturnToOldCapitalIfPossible();
            PopupCommands.Instance.PeaceText(a, b);
            PopupCommands.Instance.PeaceSprite(a);
            PopupCommands.Instance.PeaceSprite(b);

            if (Settings.diploView)
            {
                Map.Instance.UpdateWholeMap();
            }

            NationDiplomacy.Instance.CheckDiplomacyUpdate(a);
        }
    }

    /// <summary>
    /// Returns true when there is no target so the caller treats the action as handled; returns
    /// false and shows the localized warning when CanGetAlliedTo refuses.
    /// </summary>
    public bool ManualAlly(Nation a, Nation b)
    {
        if (b == null)
        {
            return true;
        }

        if (a.CanGetAlliedTo(b, true))
        {
            DoAlliance(a, b);
            StatsManager.Instance.RemapGraph();
            return true;
        }
        else
        {
            ModalAlertPanel.Instance.ShowLoc("ac_ally_warning", "ac_ally_warning_info", true);
            return false;
        }
    }

    /// <summary>
    /// Does nothing for a nation without an alliance; otherwise it leaves, diplomacy is refreshed,
    /// and the whole map is redrawn only in diplomacy view.
    /// </summary>
    public void ManualBreakAlly(Nation n)
    {
        if(n.alliance != null)
        {
            PopupCommands.Instance.AllyLeaveText(n);
            n.alliance.RemoveFromAlliance(n);
            NationDiplomacy.Instance.CheckDiplomacyUpdate(n);

            if (Settings.diploView)
            {
                Map.Instance.UpdateWholeMap();
            }

            StatsManager.Instance.RemapGraph();
        }
    }

    /// <summary>
    /// Same null-means-handled convention as ManualAlly; a refused puppet link shows the localized
    /// control-fail alert.
    /// </summary>
    public bool ManualPuppet(Nation liege, Nation puppet)
    {
        if(puppet == null)
        {
            return true;
        }

        if (TryEstablishingPuppet(liege, puppet))
        {
            return true;
        }

        ModalAlertPanel.Instance.ShowLoc("ac_puppet_control_fail", "ac_puppet_control_fail_info", true);
        return false;
    }

    /// <summary>
    /// Releases only if puppet really belongs to liege; otherwise nothing changes, yet it still
    /// returns true.
    /// </summary>
    public bool ManualRelease(Nation liege, Nation puppet)
    {
        if (puppet == null)
        {
            return true;
        }

        // Both sides of the link are cleared: the puppet's liegeId and the liege's puppetIds
        // entry; then both are redrawn.
        if (puppet.liegeId == liege.id)
        {
            puppet.liegeId = 0;
            liege.puppetIds.Remove(puppet.id);
            Map.Instance.UpdateNationTilesOnMap(puppet);
            Map.Instance.UpdateNationTilesOnMap(liege);
            PopupCommands.Instance.ReleasePuppetText(liege, puppet);
            NationDiplomacy.Instance.CheckDiplomacyUpdate(liege);
        }

        return true;
    }

    /// <summary>
    /// Requires a target in the same alliance and at least 50 stored; two nations with no alliance
    /// also match, because both alliance values are null.
    /// </summary>
    internal bool ManualDonate(Nation selected, Nation clicked)
    {
        if (clicked != null && selected.alliance == clicked.alliance && selected.StoredBns >= 50)
        {
            DoDonation(selected, clicked, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves max(50, round(15% of a's PositiveBonuses)) from a to b; for example 1000 gives 150,
    /// while 200 gives 30, raised to the floor of 50.
    /// </summary>
    public void DoDonation(Nation a, Nation b, bool manual)
    {
        int amount = Mathf.Max(50, Mathf.RoundToInt(a.PositiveBonuses * 0.15f));
        a.StoredBns -= amount;
        b.StoredBns += amount;

        // Unless combat efficiency is static, the recipient's CE drops by 2 and is locked for 2,
        // and its alliance gains 0.5 unity.
        if(MySingletonPersistent<WorldAISettings>.Instance.aiSettings.combatEfficiency != AISettings.CombatEfficiencyType.Static)
        {
            b.ModifyCE(-2);
            b.combatEfficiencyChangeLock = 2;
            if (b.alliance != null)
            {
                b.alliance.Unity += 0.5f;
            }
        }

        PopupCommands.Instance.WarSupportText(a, b, amount);
        PopupCommands.Instance.MoneySprite(a, b);
        // Coin sound plays for player donations, or for AI donations only when donation popups are
        // enabled.
        if(Settings.popupDonations || manual)
        GameSounds.Instance.PlayCoinSound();
    }

    /// <summary>
    /// Skips nations with no cities; otherwise forces a revolt regardless of progress or the
    /// revolts setting, and alerts the player if no city could revolt.
    /// </summary>
    public void ManualRevolt(Nation manualRevoltTarget)
    {
        if(manualRevoltTarget.GetCityCount() == 0)
            return;
        if(TryRevolt(manualRevoltTarget, true))
        {
            GameSounds.Instance.PlayPeaceSound();
        }
        else
        {
            ModalAlertPanel.Instance.ShowLoc("ac_revolt_error_h", "ac_revolt_error_d", true);
        }
    }

    /// <summary>
    /// Popup and diplomacy refresh run before DestroyNation, while the nation still holds its wars,
    /// alliance and tiles.
    /// </summary>
    public void ManualKill(Nation n)
    {
        PopupCommands.Instance.DeathTextManual(n);
        NationDiplomacy.Instance.CheckDiplomacyUpdate(n);
        DestroyNation(n);
        StatsManager.Instance.RemapGraph();
    }

    /// <summary>
    /// In setup (not active state), holding Shift also destroys the capital's city, so the nation
    /// leaves no city behind.
    /// </summary>
    public void SimpleNationKill(Nation n)
    {
        if (!Session.Instance.activeStateOn && Inputs.Instance.isPressingShift())
        {
            n.capital.city.DestroyCity();
        }

        DestroyNation(n);
    }

    /// <summary>
    /// Ends every war that is over in one pass, then runs peace cleanup once per affected nation,
    /// so a nation in several ending wars is processed once.
    /// </summary>
    public void EndWars()
    {
        bool warsEnded = false;
        bool dontPlayPeaceSound = false;
        var nationsWithEndingWars = new List<int>();

        activeWars.RemoveAll(war =>
        {
            // A war ends when it has run past targetLength, when either side has no one left, or
            // when both sides are broke and more than 3 time units have passed; && binds tighter
            // than ||, so the 3-unit rule applies only to the broke case.
            if (inGameTime - war.startTime > war.targetLength || war.attackersLeft.Count < 1 || war.defendersLeft.Count < 1 || BothAreBroke(war) && inGameTime - war.startTime > 3f)
            {
                warsEnded = true;
                // Collects remaining participants of every ended war; duplicates are allowed here
                // and removed by Distinct below.
                nationsWithEndingWars = nationsWithEndingWars.Concat(war.attackersLeft).Concat(war.defendersLeft).ToList();
                // Overwritten for each ended war, so the last ended war in the pass decides
                // whether the peace sound is skipped.
                dontPlayPeaceSound = CheckPuppetActions(war);

                war.WarEnded();
                if (war.attackersLeft.Count > 0 && war.defendersLeft.Count > 0)
                {
                    // Peace text names the original leaders of each side and appears only when
                    // both sides still have members.
                    PopupCommands.Instance.PeaceText(allNations[war.attackers[0]], allNations[war.defenders[0]]);
                }

                if (Map.Instance.isWarsView() || (Settings.diploView && Session.Instance.selectedNation != null && (war.attackersLeft.Contains(Session.Instance.selectedNation.id) || war.defendersLeft.Contains(Session.Instance.selectedNation.id))))
                {
                    Map.Instance.UpdateWholeMap();
                }

                return true;
            }
            return false;
        });
        
        if (warsEnded)
        {
            if (!dontPlayPeaceSound)
            {
                GameSounds.Instance.PlayPeaceSound();
            }

            // Runs after RemoveAll has finished, so every ended war is already gone from
            // activeWars when nations revert tiles, capitals and possibly revolt.
            nationsWithEndingWars.Distinct().ToList().ForEach(nationId =>
            {
                var nation = allNations[nationId];
                PopupCommands.Instance.PeaceSprite(nation);
                nation.ClearTilesHeldAtWar(); //should always be at the end of wars
                nation.ReturnToOldCapitalIfPossible();
                // Unforced revolt check, so it obeys the revolts setting and the 100 progress
                // threshold.
                TryRevolt(nation);
                NationDiplomacy.Instance.CheckDiplomacyUpdate(nation);
            });
        }
    }

    /// <summary>
    /// Settles a war between its original leaders, only if both are still in it; returns true only
    /// when a puppet is created, which lets EndWars skip the peace sound.
    /// </summary>
    bool CheckPuppetActions(War war)
    {
        if(war.attackersLeft.Count > 0 && war.defendersLeft.Count > 0 && war.attackers[0] == war.attackersLeft[0] && war.defenders[0] == war.defendersLeft[0])
        {
            Nation atk = allNations[war.attackersLeft[0]];
            Nation def = allNations[war.defendersLeft[0]];

            // A puppet that attacked its liege and kept at least its starting area is freed.
            if(atk.liegeId == def.id && atk.area >= war.aInitArea)
            {
                // Both sides of the link are cleared, and the former puppet is redrawn.
                atk.liegeId = 0;
                def.puppetIds.Remove(atk.id);
                Map.Instance.UpdateNationTilesOnMap(atk);
                PopupCommands.Instance.ReleasePuppetText(def, atk);
            }
            else if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.createPuppets && !def.IsPuppet() && def.area < war.dIntiArea && atk.area > def.area * 3.5f)
            {
                //reward attacker
                return TryEstablishingPuppet(atk, def);
            }
            else if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.createPuppets && !atk.IsPuppet() && atk.area < war.aInitArea && def.area > atk.area * 3.5f)
            {
                //reward defender
                return TryEstablishingPuppet(def, atk);
            }
            else if(def.area < war.dIntiArea && atk.area > war.aInitArea && Random.Range(0, 2) == 0)
            {
                //reward attacker
                MySingleton<BonusManager>.Instance.AddTemporaryBonus<Temporary_WarReparationsWinner>(atk, def);
                // Reached with a 50% roll when the defender lost area and the attacker gained; the
                // winner's bonus references the loser.
                MySingleton<BonusManager>.Instance.AddTemporaryBonus<Temporary_WarReparationsLoser>(def);
            }
            else if(atk.area < war.aInitArea && def.area > war.dIntiArea && Random.Range(0, 2) == 0)
            {
                //reward defender
                MySingleton<BonusManager>.Instance.AddTemporaryBonus<Temporary_WarReparationsWinner>(def, atk);
                // Mirror case: the attacker lost area, the defender gained, and the roll
                // succeeded.
                MySingleton<BonusManager>.Instance.AddTemporaryBonus <Temporary_WarReparationsLoser>(atk);
            }

        }

        // The puppet branches above return early when both puppet cases fail the area test, e.g.
        // attacker 400 and defender 100 (down from 150): 400 > 350 makes the defender a puppet.
        return false;
    }

    /// <summary>
    /// Sums stored money over each side's remaining members; both totals must be under 20 for the
    /// war to count as exhausted.
    /// </summary>
    bool BothAreBroke(War war)
    {
        float attackerCash = 0;
        war.attackersLeft.ForEach(attacker => { attackerCash += allNations[attacker].StoredBns; });
        float defenderCash = 0;
        war.defendersLeft.ForEach(attacker => { defenderCash += allNations[attacker].StoredBns; });
        return attackerCash < 20f && defenderCash < 20f;
    }

    /// <summary>
    /// Instantly absorbs b into a: claims, tiles and neighbours move over, then b is destroyed with
    /// its tile list already empty.
    /// </summary>
    public void ManualAnnex(Nation a, Nation b, bool overrideRightfulOwner = true)
    {
        if (b == null||b==a)
        {
            return;
        }

        // keep cities
        if (overrideRightfulOwner)
        {
            // Moving b's claims to a stops those cities from later reviving b through
            // CreateRevoltNation, which revives destroyed rightful owners.
            foreach (var city in b.cities)
            {
                if (city.rightfulOwner == b)
                {
                    city.SetRightfulOwner(a);
                }
            }
        }

        Logger.Log($"Manual annex {b}'s {b.tiles.Count} tiles to {a}", Logger.Category.GameEvents);
        // Tiles are added to a's set before AnnexTile runs on each one, so a already owns the full
        // set when per-tile updates happen.
        a.tiles.UnionWith(b.tiles);
        
        foreach (var t in b.tiles)
        {
            t.AnnexTile(a);
        }
        
        // Cleared before DestroyNation, so its tile loop neither smokes nor kills tiles that now
        // belong to a.
        b.tiles.Clear();

        // Copies b's neighbours into a both ways, skipping a itself and avoiding duplicates; b
        // stays in the lists, and GetWarTarget prunes destroyed entries later.
        foreach (var n in b.neighbours)
        {
            if (n != a)
            {
                if (!a.neighbours.Contains(n))
                {
                    a.neighbours.Add(n);
                }
                if (!n.neighbours.Contains(a))
                {
                    n.neighbours.Add(a);
                }
            }
        }

        // Kill history is recorded here; DestroyNation is called without an attacker, so it gives
        // no alliance unity bonus.
        a.killedIds.Add(b.id);
        b.killerId = a.id;

        DestroyNation(b);
        Map.Instance.UpdateNationTilesOnMap(a);
        StatsManager.Instance.RemapGraph();
        NationDiplomacy.Instance.CheckDiplomacyUpdate(a);
    }

    /// <summary>
    /// Conquest annexation: like ManualAnnex, but claims are not transferred, smoke effects play,
    /// and the attacker is passed on for logging and alliance unity.
    /// </summary>
    public void NaturalAnnex(Nation a, Nation b)
    {
        Logger.Log($"{a} annexed {b}'s {b.tiles.Count} tiles", Logger.Category.GameEvents);

        a.tiles.UnionWith(b.tiles);
        int popups = 0;
        // Smoke target scales with area: ceil(area / 100), e.g. 250 gives 3. The index below is
        // cycled by Utils.IncreaseIndexLoop with upper bound smokeTarget - 1, and smoke plays only
        // when it is 0.
        int smokeTarget = Mathf.CeilToInt(b.area / 100f);

        foreach (var t in b.tiles)
        {
            popups = Utils.IncreaseIndexLoop(popups, smokeTarget - 1, 0);
            if (popups == 0)
            {
                PopupCommands.Instance.Smoke(t);
            }
            t.AnnexTile(a);
        }

        // Emptied before destruction so DestroyNation does not kill the tiles a just received.
        b.tiles.Clear();

        foreach (var n in b.neighbours)
        {
            if (n != a)
            {
                if (!a.neighbours.Contains(n))
                {
                    a.neighbours.Add(n);
                }
                if (!n.neighbours.Contains(a))
                {
                    n.neighbours.Add(a);
                }
            }
        }

        // Kill ids are not recorded here, unlike ManualAnnex, and no diplomacy refresh is run.
        DestroyNation(b, a);
        Map.Instance.UpdateNationTilesOnMap(a);
        StatsManager.Instance.RemapGraph();
    }

    /// <summary>
    /// Central teardown: zeroes the nation's economy, logs a life in active play, removes it from
    /// wars, alliance and puppet links and from activeNations, then kills its remaining tiles.
    /// </summary>
    public void DestroyNation(Nation nation, Nation attacker = null)
    {
        if (attacker != null)
        {
            Logger.Log(nation.name + " was destroyed by " + attacker.name, Logger.Category.GameEvents);
            // Killing a nation while allied adds 2.5 unity to the killer's alliance.
            if(attacker.IsAllied())
            {
                attacker.alliance.Unity += 2.5f;
            }
        }

        PopupCommands.Instance.DeathSprite(nation);
        GameSounds.Instance.PlayDeathSound();
        nation.destroyed = true;
        nation.endYear = inGameTime;
        // Money and all bonuses are cleared, and BonusManager is told so derived values update.
        nation.StoredBns = 0;
        nation.staticBonuses.Clear();
        nation.temporaryBonuses.Clear();
        BonusManager.Instance.NationBonusesUpdated(nation);

        if (Session.Instance.activeStateOn)
        {
            // Life record: s and e are the floored start and end times, o the origin id and k the
            // killer id; insertion at index 0 keeps the newest life first.
            Life life = new()
            {
                s = Mathf.FloorToInt(nation.startYear),
                e = Mathf.FloorToInt(inGameTime),
                o = nation.originId,
                k = nation.killerId
            };

            nation.lives.Insert(0, life);
        }

        // Backwards because removal may shrink nation.wars; during setup a separate removal path
        // is used.
        for (int i = nation.wars.Count - 1; i >= 0; i--)
        {
            if (Session.Instance.activeStateOn)
            {
                nation.wars[i].RemoveParticipant(nation);
            }
            else
            {
                nation.wars[i].RemoveParticipantInSetup(nation);
            }
        }

        if (nation.alliance != null)
        {
            nation.alliance.RemoveFromAlliance(nation);
        }

        if (nation.IsPuppet())
        {
            // Removes the nation from its liege's puppet list and redraws the liege in puppet view
            // before liegeId is reset, since the lookup needs it.
            GetN(nation.liegeId).puppetIds.Remove(nation.id);
            if(Map.Instance.isPuppetView()) // liege borders need to be updated
            {
                Map.Instance.UpdateNationTilesOnMap(GetN(nation.liegeId));
            }
            nation.liegeId = 0;
        }

        // Every puppet of the dying nation becomes independent and is redrawn.
        foreach (var puppetId in nation.puppetIds)
        {
            GetN(puppetId).liegeId = 0;
            Map.Instance.UpdateNationTilesOnMap(GetN(puppetId));
        }
        nation.puppetIds.Clear();

        activeNations.Remove(nation);

        int smokeInd = 0;
        // Same smoke spacing as NaturalAnnex, counted only over land tiles that are not capitals.
        int smokeCount = Mathf.CeilToInt(nation.area / 100f);
        Map.Instance.UpdateNationTilesOnMap(nation); //needs to be removed while still having tiles
        Logger.Log($"Clear {nation.name}'s {nation.tiles.Count} tiles", Logger.Category.GameEvents);
        foreach (var tile in nation.tiles)
        {

            if (tile.isLand && !tile.isTheCapital())
            {
                smokeInd = Utils.IncreaseIndexLoop(smokeInd, smokeCount - 1, 0);
                if (smokeInd == 0)
                {
                    PopupCommands.Instance.Smoke(tile);
                }
            }

            // Every remaining tile is killed, including water and capitals that got no smoke.
            tile.KillTile();
        }

        nation.tiles.Clear();

        if(Settings.diploView && Session.Instance.selectedNation == nation)
        {
            Map.Instance.UpdateWholeMap();
        }

        // Achievement when, in an iron-man run with at least 50 starting nations, at most one
        // nation remains.
        if(achievementData.ironMan && activeNations.Count < 2 && achievementData.starters >= 50)
        {
            SteamStatsManager.Instance?.UnlockAchievement(SteamStatsManager.achievementNames.OneNationRemaining);
        }
    }

    // remove ids
    public void ClearUnneededSetupData()
    {
        // Wipes origin, killer, kill and revolt history on every nation, then deletes destroyed
        // nations that no city still claims; deletions are collected first so allNations is not
        // modified while being enumerated.
        var nationsToDelete = new List<Nation>();
        foreach (var n in allNations)
        {
            n.originId = 0;
            n.killerId = 0;
            n.killedIds.Clear();
            n.revoltIds.Clear();
            if (n.destroyed)
            {
                // No need to store in the save
                bool noCity = true;
                foreach (var c in allCities)
                {
                    if (c.rightfulOwner == n)
                    {
                        noCity = false;
                        break;
                    }
                }
                if (noCity)
                {
                    nationsToDelete.Add(n);
                }
            }
        }
        foreach (var n in nationsToDelete)
        {
            ClearNationFromSessionHistory(n);
        }
    }

    // Clears a nation from any setup records. Must be a nation that is not playable or will play itself. Doesnt clear tiles owned by it.
    private void ClearNationFromSessionHistory(Nation nation)
    {
        //assumes nation has no cities and is dead
        foreach (var n in allNations)
        {
            // Every id above the deleted one shifts down by one, so ids stay equal to list
            // positions once the nation is removed; references to the deleted id become 0.
            if (n != nation)
            {
                n.id = RemoveOrFixId(n.id, nation.id);
                n.liegeId = RemoveOrFixId(n.liegeId, nation.id);
                // Zeroed ids are filtered out; for lieges, 0 simply means no liege.
                n.puppetIds = n.puppetIds.Select(id => RemoveOrFixId(id, nation.id)).Where(id => id > 0).ToList();
            }
        }

        // Both the full and the remaining participant lists of every active war are renumbered the
        // same way.
        foreach (var war in activeWars)
        {
            war.attackers = war.attackers.Select(id => RemoveOrFixId(id, nation.id)).Where(id => id > 0).ToList();
            war.defenders = war.defenders.Select(id => RemoveOrFixId(id, nation.id)).Where(id => id > 0).ToList();

            war.attackersLeft = war.attackersLeft.Select(id => RemoveOrFixId(id, nation.id)).Where(id => id > 0).ToList();
            war.defendersLeft = war.defendersLeft.Select(id => RemoveOrFixId(id, nation.id)).Where(id => id > 0).ToList();
        }

        foreach (var a in alliances)
        {
            a.ids = a.ids.Select(id => RemoveOrFixId(id, nation.id)).Where(id => id > 0).ToList();
        }

        // Any leftover claim is cleared; callers pass only nations no city claims, so this
        // normally finds none.
        foreach (var city in allCities)
        {
            if (city.rightfulOwner == nation)
            {
                city.SetRightfulOwner(null);
            }
        }

        // Removed last, after all references were rewritten against the old numbering.
        allNations.Remove(nation);
    }

    /// <summary>
    /// Renumbers one id after a deletion; with deletedId 4: 4 gives 0, 7 gives 6, 2 stays 2, and 0
    /// stays 0.
    /// </summary>
    int RemoveOrFixId(int idToCheck, int deletedId)
    {
        if (idToCheck == deletedId)
        {
            return 0;
        }
        else if (idToCheck > deletedId)
        {
            return idToCheck - 1;
        }
        return idToCheck;
    }

    /// <summary>
    /// Guards run in a fixed order and the first match returns; only if all pass is a war built
    /// from both sides' alliances and puppets bordering the other.
    /// </summary>
    public void TryWar(Nation attacker, Nation target, bool manualAttack = false, bool toDeath = false)
    {
        // Expired truces are pruned first, even when the target is null.
        attacker.truces.RemoveAll(truce => truce.endDate < inGameTime);

        if (target == null)
        {
            return;
        }

        // Nations must list each other as neighbours, except a puppet attacking its own liege.
        if (attacker.liegeId != target.id && (!attacker.neighbours.Contains(target) || !target.neighbours.Contains(attacker)))
        {
            return;
        }
        else if (attacker.IsAlliedTo(target))
        {
            // ids[0] is the alliance leader, so only non-leaders gain stress from an attempted
            // attack on an ally.
            if (attacker.alliance.ids[0] != attacker.id) //only apply stress to nations that are not the leader
            {
                attacker.stress++;
            }
            if (attacker.alliance.ids[0] != target.id)
            {
                target.stress++;
            }

            var prevAllianceOfAttacker = attacker.alliance;
            print(attacker.name + " tried to attack ally " + target.name + ", stress " + attacker.stress);
            // With leaving enabled, the attacker either starts an alliance split if it can, or
            // leaves the alliance once its stress reaches 7; otherwise the attempt just ends.
            if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.leaveAlliances && attacker.CanCreateCivilWar()) // ally split start
            {
                PopupCommands.Instance.UnionSplit(attacker, attacker.alliance, prevAllianceOfAttacker);
            }
            else if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.leaveAlliances && attacker.stress >= 7)
            {
                PopupCommands.Instance.AllyLeaveText(attacker);
                attacker.alliance.RemoveFromAlliance(attacker);
            }

            return;
        }
        else if (!manualAttack && attacker.IsPuppet() && attacker.liegeId == target.id)
        {
            return;
        }
        else if (target.IsPuppet() && attacker.id == target.liegeId)
        {
            return;
        }
        else if (attacker.IsPuppet() && attacker.liegeId == target.liegeId)
        {

            return;
        }
        else if (target.IsPuppet() && attacker.alliance != null && attacker.alliance.ids.Contains(target.liegeId))
        {
            return;
        }
        else if (attacker.IsPuppet() && target.id != attacker.liegeId && target.alliance != null && target.alliance.ids.Contains(attacker.liegeId))
        {
            return;
        }
        else if (attacker.IsPuppet() && target.IsPuppet() && allNations[attacker.liegeId].alliance != null && allNations[attacker.liegeId].alliance.ids.Contains(target.liegeId))
        {
            return;
        }
        else if (!manualAttack && !MySingletonPersistent<WorldAISettings>.Instance.aiSettings.startWars)
        {
            return;
        }
        else if (attacker.IsWarEnemyOf(target))
        {
            return;
        }
        else if(!manualAttack && attacker.HasTruceWith(target, out var existingTruce))
        {
            return;
        }

        GameSounds.Instance.PlayWarSound();

        PopupCommands.Instance.WarSprite(attacker, target);

        War war = new()
        {
            attackers = new List<int>(),
            defenders = new List<int>()
        };
        
        // With an alliance, only members bordering the target join, which is also the only way the
        // attacker itself is added.
        if (attacker.alliance != null)
        {
            foreach (var id in attacker.alliance.ids)
            {
                if (allNations[id].neighbours.Contains(target))
                    war.attackers.Add(id);
            }
        }
        else
        {
            war.attackers.Add(attacker.id);
        }
        // A puppet attacker brings its liege if the liege borders the target, and a liege brings
        // its bordering puppets that are not already its enemies.
        if(attacker.IsPuppet() && allNations[attacker.liegeId].neighbours.Contains(target))
        {
            war.attackers.Add(attacker.liegeId);
        }
        foreach(var id in attacker.puppetIds)
        {
            if(id != attacker.id && !attacker.IsWarEnemyOf(allNations[id]) && allNations[id].neighbours.Contains(target))
            {
                war.attackers.Add(id);
            }
        }
        // The defending side is built the same way around the target, using neighbours of the
        // attacker.
        if (target.alliance != null)
        {
            foreach (var id in target.alliance.ids)
            {
                if (allNations[id].neighbours.Contains(attacker))
                    war.defenders.Add(id);
            }
        }
        else
        {
            war.defenders.Add(target.id);
        }
        if(target.IsPuppet() && allNations[target.liegeId].neighbours.Contains(attacker))
        {
            war.defenders.Add(target.liegeId);
        }
        foreach (var id in target.puppetIds)
        {
            if(allNations[id].neighbours.Contains(attacker))
            {
                war.defenders.Add(id);
            }
        }

        war.attackersLeft = new List<int>(war.attackers);
        war.defendersLeft = new List<int>(war.defenders);
        war.aInitArea = attacker.area;
        war.dIntiArea = target.area;
        // Length is a uniform 2–8 squared, so 4 to 64 time units; for example a roll of 5 gives
        // 25. Fights to the death use 10000.
        war.targetLength = toDeath ? 10000f : Mathf.Pow(Random.Range(2f, 8f), 2f); 
        war.startTime = inGameTime;
        // Computed once before the loops: tiles are redrawn if wars view is on, or if diplomacy
        // view shows a selected nation that takes part.
        bool map = Map.Instance.isWarsView() || (Settings.diploView && Session.Instance.selectedNation != null && (war.attackersLeft.Contains(Session.Instance.selectedNation.id) || war.defendersLeft.Contains(Session.Instance.selectedNation.id)));

        foreach (var id in war.attackers)
        {
            var n = GetN(id);
            n.wars.Add(war);
            n.totalWars += 1;

            if(MySingletonPersistent<WorldAISettings>.Instance.aiSettings.revolts)
            {
                foreach (var city in n.cities)
                {
                    if (city.isCity())
                    {
                        // Integer Random.Range excludes the upper bound, so each attacker city
                        // gains 15–21 revolt progress, and each defender city gains 3–6 below.
                        city.RevoltProgress += Random.Range(15, 22);
                    }
                }
            }

            NationDiplomacy.Instance.CheckDiplomacyUpdate(n);

            if (map)
            {
                Map.Instance.UpdateNationTilesOnMap(n);
            }
        }

        foreach (var id in war.defenders)
        {
            var n = GetN(id);
            n.wars.Add(war);
            n.totalWars += 1;

            if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.revolts)
            {
                foreach (var city in n.cities)
                {
                    if (city.isCity())
                    {
                        city.RevoltProgress += Random.Range(3, 7);
                    }
                }
            }

            NationDiplomacy.Instance.CheckDiplomacyUpdate(n);

            if (map)
            {
                Map.Instance.UpdateNationTilesOnMap(n);
            }
        }

        activeWars.Add(war);

        // Attacking one's own liege uses the puppet war text.
        if (attacker.liegeId == target.id)
        {
            PopupCommands.Instance.PuppetWarText(attacker, target);
        }
        else
        {
            PopupCommands.Instance.WarText(attacker, target);
        }

        // Manual attacks redraw both nations even when the map refresh flag was false.
        if (manualAttack)
        {
            Map.Instance.UpdateNationTilesOnMap(attacker);
            Map.Instance.UpdateNationTilesOnMap(target);
        }
    }

    /// <summary>
    /// Merges a whole alliance into one new union nation led by the alliance leader's colour,
    /// capital and a copy of its flag, then annexes every member into it.
    /// </summary>
    public void AnnexUnion(Nation attacker)
    {
        var alliance = attacker.alliance;
        var main = GetN(alliance.ids[0]);

        // Id equals allNations.Count, keeping id equal to list position once added.
        Nation union = new Nation()
        {
            id = allNations.Count,
            color = main.color,
            name = alliance.name,
            flag = main.flag != null ? Utils.CopyFlag(main.flag) : MySingleton<FlagGenerator>.Instance.GetRandomFlag(),
            capital = main.capital,
            pos = main.capital.position,
            startYear = inGameTime,
            isUnion = true
        };
        union.SetOriginalPos(union.capital.position);
        allNations.Add(union);
        activeNations.Add(union);

        // Backwards, which keeps the walk valid if annexing and destroying a member shrinks
        // alliance.ids.
        for (int i = alliance.ids.Count - 1; i >= 0; i--)
        {
            Nation n = GetN(alliance.ids[i]);
            // The union receives 30% of each member's stored money, rounded, before the member is
            // annexed and its money cleared.
            union.StoredBns += Mathf.RoundToInt(n.StoredBns * 0.3f);
            PopupCommands.Instance.UniteText(union, n);
            ManualAnnex(union, n);
        }

        SpawnNationObjects(union);
        PopupCommands.Instance.UnionUnified(union);
    }

    /// <summary>
    /// Refuses when the master is itself a puppet, or the target already is one or has puppets of
    /// its own, so puppet chains stay one level deep.
    /// </summary>
    bool TryEstablishingPuppet(Nation master, Nation puppet)
    {
        if(master.IsPuppet() || puppet.puppetIds.Count > 0 || puppet.IsPuppet())
        {
            return false;
        }

        EstablishPuppet(master, puppet);

        return true;
    }

    /// <summary>
    /// The puppet leaves its alliance before the link is made, so a puppet is never also in an
    /// alliance through this path.
    /// </summary>
    public void EstablishPuppet(Nation master, Nation puppet)
    {
        master.puppetIds.Add(puppet.id);
        if (puppet.alliance != null)
        {
            puppet.alliance.RemoveFromAlliance(puppet);
        }
        puppet.liegeId = master.id;
        puppet.UpdatePuppetColor();
        Map.Instance.UpdateNationTilesOnMap(master);
        Map.Instance.UpdateNationTilesOnMap(puppet);
        PopupCommands.Instance.NewPuppetText(master, puppet);
        NationDiplomacy.Instance.CheckDiplomacyUpdate(master);
        MySingleton<GameSounds>.Instance.PlayPuppetSound();
    }

    /// <summary>
    /// Moves every ownable puppet tile that no other puppet city is clearly closer to than the
    /// given city over to the master, using Manhattan distance.
    /// </summary>
    public void SeizeTerritory(Nation master, Nation puppet, City city)
    {
        if(city == null)
        {
            return;
        }

        List<LandTile> toUpdate = new List<LandTile>();
        // Loops over a copy, since seizing changes tile ownership while the loop runs.
        foreach (LandTile t in new List<LandTile>(puppet.tiles))
        {
            if (t.isOwnable)
            {
                if (IsNearRevoltCity(t, puppet, city, true))
                {
                    t.SeizeTile(master);
                    toUpdate.Add(t);
                }
            }
        }

        // Safety is updated only after all seizures, so each tile sees the final border.
        foreach (LandTile t in toUpdate)
        {
            t.UpdateRevoltSafety();
        }

        PopupCommands.Instance.SeizeTerritoryText(master, puppet, city);
    }

    /// <summary>
    /// Sorts living nations by distance from n's capital and tries one random pick among the
    /// nearest others; index 0 is expected to be n itself at distance 0.
    /// </summary>
    public bool TryAlliance(Nation n, out Nation newAlly)
    {
        newAlly = null;
        List<Nation> alliableNations = new List<Nation>(activeNations);
        alliableNations.Sort((a, b) =>
        {
            float distA = Utils.DistanceSimple(n.capital.position, a.capital.position);
            float distB = Utils.DistanceSimple(n.capital.position, b.capital.position);
            return distA > distB
                ? 1
                : distA < distB ? -1 : 0;
        });
        // Integer Random.Range excludes the max, so with 7 or more nations indices 1–6, the six
        // nearest others, are possible.
        var other = alliableNations[Random.Range(1, Mathf.Min(7, alliableNations.Count))];

        if (n.CanGetAlliedTo(other, false))
        {
            DoAlliance(n, other);
            newAlly = other;
            return true;
        }

        return false;
    }

    /// <summary>
    /// a's existing alliance takes priority, then b's; joining adds 5 unity, while a brand new
    /// alliance of the two starts at 15.
    /// </summary>
    void DoAlliance(Nation a, Nation b)
    {
        if (a.alliance != null)
        {
            a.alliance.ids.Add(b.id);
            a.alliance.Unity += 5f;
            b.alliance = a.alliance;
            PopupCommands.Instance.AllyJoinText(b);
        }
        else if (b.alliance != null)
        {
            b.alliance.ids.Add(a.id);
            b.alliance.Unity += 5f;
            a.alliance = b.alliance;
            PopupCommands.Instance.AllyJoinText(a);
        }
        else
        {
            a.alliance = new Alliance()
            {
                name = MySingletonPersistent<RandomNamesV2>.Instance.GetAllianceName(a),
                ids = new List<int>
                {
                    a.id,
                    b.id
                },
                Unity = 15f
            }; ;
            b.alliance = a.alliance;
            alliances.Add(a.alliance);
            // Only new alliances get a floating name label; joins reuse the existing one.
            SpawnAllianceName(a.alliance);
            PopupCommands.Instance.AllyCreationText(a, b);
        }

        PopupCommands.Instance.AllySprite(a);
        PopupCommands.Instance.AllySprite(b);
        GameSounds.Instance.PlayAllyJoinSound();
        NationDiplomacy.Instance.CheckDiplomacyUpdate(a);
        NationDiplomacy.Instance.CheckDiplomacyUpdate(b);
        Map.Instance.UpdateWholeMap();
    }

    /// <summary>
    /// Creates an already unified alliance with a as leader at index 0 followed by the given
    /// nations, starting at 65 unity.
    /// </summary>
    public void DoManualUnion(Nation a, List<Nation> nations)
    {
        Alliance union = new Alliance()
        {
            name = MySingletonPersistent<RandomNamesV2>.Instance.GetUnionName(a),
            ids = new List<int>
            {
                a.id
            }
        };
        union.ids = union.ids.Concat(nations.Select(n=> n.id)).ToList();
        union.unified = true;
        union.Unity = 65f;
        a.alliance = union;
        foreach (var n in nations)
        {
            n.alliance = union;
        }
        alliances.Add(union);
        SpawnAllianceName(union);
        GameSounds.Instance.PlayAllyJoinSound();
        Map.Instance.UpdateWholeMap();
    }

    /// <summary>
    /// Picks a war target for source, pruning destroyed neighbours as it goes; a living neighbour
    /// that revolted from source is preferred, and if several exist the last one seen wins.
    /// </summary>
    public Nation GetWarTarget(Nation source)
    {
        Nation rebel = null;
        source.neighbours.RemoveAll(n =>
        {
            if (n.destroyed)
            {
                return true;
            }
            else if (n.originId == source.id)
            {
                rebel = n;
            }
            return false;
        });

        if (source.neighbours.Count < 1)
        {
            return null;
        }

        
        Nation potentialTarget = rebel != null ? rebel : source.neighbours[Random.Range(0, source.neighbours.Count)];
        // The target's neighbour list is pruned too, and the target is returned only if it lists
        // source back; otherwise null.
        potentialTarget.neighbours.RemoveAll(n => n.destroyed);
        
        return potentialTarget.neighbours.Contains(source) ? potentialTarget : null;
    }

    /// <summary>
    /// Respawns a razed city on a random free land tile inside the nation that is not the capital,
    /// and returns false when none exists.
    /// </summary>
    public bool SpawnCityWithinBorders(Nation nation, City city)
    {
        List<LandTile> spawnable = nation.tiles.Where(tile => tile.isLand && tile.city == null && !tile.isTheCapital()).ToList();
        Logger.Log($"{nation.name} razed city and spawned a new one. {spawnable.Count} of {nation.tiles.Count} are usable.", Logger.Category.GameEvents);

        if(spawnable.Count < 1)
        {
            return false;
        }

        var tile = spawnable[Random.Range(0, spawnable.Count)];
        if(!string.IsNullOrEmpty(city.name))
        {
            var prefix = LocalizationSystem.Localize("ac_new_city_prefix");
            // The localized prefix is added only once, so a city razed again keeps its name
            // instead of stacking prefixes.
            SpawnCityObject(tile, city.name.StartsWith(prefix) ? city.name : prefix + " " + city.name);
        }
        else
        {
            SpawnCityObject(tile, MySingletonPersistent<RandomNamesV2>.Instance.GenerateAnyCityName());
        }
        return true;
    }

    /// <summary>
    /// Called every frame: battles update each frame, while diplomacy events and neighbour resets
    /// wait for the randomized timer.
    /// </summary>
    public void MakeMoves()
    {
        if (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.majorBattles) // battles
        {
            foreach (var war in activeWars)
            {
                war.UpdateLoop();
            }
        }


        startWarTimer -= Time.deltaTime;
        if (startWarTimer < 0)
        {
            //restart timer
            if (activeNations.Count < 25)
            {
                // More nations give shorter intervals: under 25 nations 0.5–4.5 s, under 50
                // 0.1–3.5 s, under 75 0.1–2.75 s, otherwise 0.1–2 s.
                startWarTimer = Random.Range(.5f, 4.5f);
            }
            else if(activeNations.Count < 50)
            {
                startWarTimer = Random.Range(.1f, 3.5f);
            }
            else if (activeNations.Count < 75)
            {
                startWarTimer = Random.Range(.1f, 2.75f);
            }
            else
            {
                startWarTimer = Random.Range(.1f, 2f);
            }

            // update dipomacy
            EventGiver.Instance.EventUpdateLoop();

            //update neighbours
            activeNations.ForEach(n => n.neighbours.Clear());

            if(achievementData.ironMan && !smallToBigAchGotten && achievementData.starters >= 50 && achievementData.smallIds.Count > 0)
            {
                // Iron-man achievement when any of the recorded smallest starting nations is alive
                // and ties for the largest area.
                int max = activeNations.Max(n => n.area);
                foreach (var id in achievementData.smallIds)
                {
                    if (!GetN(id).destroyed && GetN(id).area == max)
                    {
                        SteamStatsManager.Instance ?.UnlockAchievement(SteamStatsManager.achievementNames.SmallestToBiggest);
                        smallToBigAchGotten = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns random nations and extra cities, capping attempts at twice each target because a pick
    /// may fail.
    /// </summary>
    public void SpawnRandomNationsAndCities()
    {
        List<LandTile> options = Map.GetOwnableLandTiles();

        for (int i = 0; i < Settings.randomNationsToSpawn * 2; i++)
        {
            // Counts already active nations, so existing nations reduce how many are spawned.
            if(activeNations.Count >= Settings.randomNationsToSpawn)
            {
                break;
            }

            var pos =  options[Random.Range(0, options.Count)];
            CreateNewNation(pos.x, pos.y, 2);
        }

        for (int j = 0; j < Settings.randomCitiesToSpawn * 2; j++)
        {
            // The city target includes capitals: with 10 nations and 5 random cities, spawning
            // stops at 15 cities in total.
            if (allCities.Count >= Settings.randomCitiesToSpawn + Settings.randomNationsToSpawn)
            {
                break;
            }

            var pos = options[Random.Range(0, options.Count)];
            if(pos.city == null && !pos.isTheCapital())
            {
                SpawnCityObject(pos, MySingletonPersistent<RandomNamesV2>.Instance.GenerateAnyCityName());
            }
        }

    }

    /// <summary>
    /// Creates a destroyed nation with no tiles, never put in activeNations, so it only becomes
    /// real when a city naming it as rightful owner revolts or is revived.
    /// </summary>
    public Nation CreatePresetRevolt(string name)
    {
        Nation revolt = new Nation()
        {
            id = allNations.Count,
            startYear = inGameTime,
            endYear = inGameTime,
            color = MapUtils.GetRandomColor(Settings.colorScheme),
            name = name,
            destroyed = true
        };
        allNations.Add(revolt);
        return revolt;
    }

    /// <summary>
    /// Damages a disc of radius 15 around the tile and punishes its owner with +4 combat efficiency
    /// locked for 2 and the loss of a tenth of its PositiveBonuses.
    /// </summary>
    public void Nuke(LandTile tile)
    {
        int originX = tile.x;
        int originY = tile.y;
        int size = 15;


        if (tile.owner != null)
        {
            tile.owner.ModifyCE(4);
            tile.owner.combatEfficiencyChangeLock = 2;
            tile.owner.StoredBns -= tile.owner.PositiveBonuses / 10;
        }



        Instantiate(nuke, Map.grid.GetWorldPosition(originX, originY, true), Quaternion.identity);

        for (int x = originX - size; x <= originX + size; x++)
        {
            for (int y = originY - size; y <= originY + size; y++)
            {
                int dist = (x - originX) * (x - originX) + (y - originY) * (y - originY);
                int radiusSquared = size * size;
                LandTile t = Map.grid.GetValue(x, y);
                if (t == null) continue;

                // Squared distance up to 112.5 is always hit; beyond it up to 225 there is a
                // 1-in-4 chance. An offset of (8,8) gives 128, so it falls in the random band.
                if (dist <= radiusSquared / 2f || (dist <= radiusSquared && Random.Range(0, 4) == 0))
                {
                    // Capitals are never nuked; their tile only turns to desert.
                    if (!t.isTheCapital())
                    {
                        t.NukeTile();
                    }
                    else
                    {
                        t.SetType(Terrain.Desert);
                    }
                }
            }
        }

        Map.Instance.UpdateWholeMap();
    }

    /// <summary>
    /// Founds a nation on a free ownable land tile and claims a diamond of tiles around it; returns
    /// null on capitals, unownable or water tiles.
    /// </summary>
    public Nation CreateNewNation(int x, int y, int range)
    {
        var tile = Map.grid.GetValue(x, y);
        if (tile.isTheCapital() || !tile.isOwnable || !tile.isLand)
        {
            return null;
        }

        Nation newNation = new Nation()
        {
            id = allNations.Count,
            startYear = inGameTime,
            capital = tile,
            pos = tile.position
        };
        newNation.SetOriginalPos(tile.position);
        newNation.color = MapUtils.GetRandomColor(Settings.colorScheme);
        newNation.name = MySingletonPersistent<RandomNamesV2>.Instance.GenerateAnyNationName(out var culture, false);
        newNation.flag = newNation.name.Equals("Jokupelle") ? MySingleton<FlagGenerator>.Instance.GetJokuPelleFlag() : MySingleton<FlagGenerator>.Instance.GetRandomFlag();
        
        tile.NewNationOnTile(newNation);
        // Claims tiles with |dx|+|dy| < range, mirroring each offset into four quadrants and
        // skipping zero offsets so axis tiles are not claimed twice; range 2 gives the centre plus
        // its four orthogonal neighbours.
        for (int i = 0; i < range; i++)
        {
            for (int j = 0; j < range - i; j++)
            {
                Map.grid.GetValue(tile.x + i, tile.y + j)?.NewNationOnTile(newNation);
                if (i != 0)
                {
                    Map.grid.GetValue(tile.x - i, tile.y + j)?.NewNationOnTile(newNation);
                }
                if (j != 0)
                {
                    Map.grid.GetValue(tile.x + i, tile.y - j)?.NewNationOnTile(newNation);
                    if (i != 0)
                    {
                        Map.grid.GetValue(tile.x - i, tile.y - j)?.NewNationOnTile(newNation);
                    }
                }
            }
        }

        // Runs after all tiles are placed so each tile evaluates the finished border.
        foreach (var t in newNation.tiles)
        {
            t.UpdateSafetyAndAlertEnemies();
        }

        activeNations.Add(newNation);

        allNations.Add(newNation);

        EconomyManager.Instance.UpdateIncomeValues();
        BonusManager.Instance.CheckNationBonuses(newNation);
        Map.Instance.UpdateWholeMap();
        SpawnNationObjects(newNation);

        // A capital without a city gets one claimed by the new nation, named from its culture only
        // when random city names are enabled.
        if(tile.city == null)
        {
            SpawnCityObject(newNation.capital, Settings.randomCityNames ? MySingletonPersistent<RandomNamesV2>.Instance.GenerateName(culture, false) : "", newNation.id);
        }

        return newNation;
    }

    /// <summary>
    /// Lets the first eligible city of nation revolt, then recurses to try another, so one call can
    /// split off a chain of revolts.
    /// </summary>
    bool TryRevolt(Nation nation, bool force = false, int loops = 1)
    {
        if(!MySingletonPersistent<WorldAISettings>.Instance.aiSettings.revolts && !force)
        {
            return false;
        }

        foreach (var city in nation.cities)
        {
            // Eligible cities are true cities where either revolts may create new nations or the
            // city's rightful owner is a dead nation to revive.
            if (city.isCity() && (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.revoltNewNations || (city.rightfulOwner != null && city.rightfulOwner.destroyed)))
            {
                // Force ignores progress for the first revolt only; the recursive call passes
                // force false, so further revolts need 100 progress.
                if (force || city.RevoltProgress >= 100) 
                {
                    Nation newNation = CreateRevoltNation(city);
                    city.RevoltProgress = 0;
                    if (Random.Range(0, 2) == 1)
                    {
                        TryWar(nation, newNation);
                    }
                    if (nation.IsAllied())
                    {
                        nation.alliance.Unity -= 3f;
                    }
                    foreach (var c in nation.cities)
                    {
                        // Each revolt lowers the remaining cities' progress by 3, which can stop
                        // the chain.
                        c.RevoltProgress -= 3;
                    }

                    // Iron-man achievement on the tenth revolt of a single chain.
                    if (loops >= 10 && achievementData.ironMan)
                    {
                        SteamStatsManager.Instance?.UnlockAchievement(SteamStatsManager.achievementNames.TenRevolts);
                    }

                    loops++;
                    TryRevolt(nation, false, loops);

                    // Returns right after the recursion, so the foreach does not resume after a
                    // revolt may have changed nation.cities.
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Setup-time revival of a dead rightful owner on one city tile, with fixed 50 stored money and
    /// combat efficiency 5; only that tile is given.
    /// </summary>
    public void ReviveNationInSetup(City city)
    {
        var owner = city.rightfulOwner;
        if(owner == null || !owner.destroyed)
        {
            Logger.Error("Tried to revive without a nation or the nation isnt dead", Logger.Category.General);
            return;
        }

        owner.capital = city.tile;
        owner.pos = city.tile.position;
        owner.SetOriginalPos(city.tile.position);
        owner.startYear = inGameTime;
        owner.destroyed = false;
        activeNations.Add(owner);
        owner.StoredBns = 50;
        owner.combatEfficiency = 5;

        city.tile.RevoltOnTile(owner);
        EconomyManager.Instance.UpdateIncomeValues();
        city.tile.UpdateRevoltSafety();
        Map.Instance.UpdateNationTilesOnMap(owner);
        SpawnNationObjects(owner);
    }

    /// <summary>
    /// Splits a non-capital, non-core city off its owner, either reviving the city's dead rightful
    /// owner or creating a new nation, then grows its territory and funds it from the origin.
    /// </summary>
    public Nation CreateRevoltNation(City city, bool makePuppet = false)
    {
        if(city == null)
        {
            Logger.Error("Tried to create revolt but city is null", Logger.Category.General, new Exception("Create revolt city is null"));
            return null;
        }
        if (city.tile.isTheCapital())
        {
            return null;
        }

        Nation originNation = city.owner;

        if(city.isCore())
        {
            Logger.Error("Tried to revolt on a core", Logger.Category.General);
            return null;
        }

        Nation newNation;
        if(city.rightfulOwner != null && city.rightfulOwner.destroyed)
        {
            // Revival keeps the old id, name, flag and lives, and resets the position, start time
            // and killer.
            newNation = city.rightfulOwner;
            newNation.capital = city.tile;
            newNation.pos = city.tile.position;
            newNation.SetOriginalPos(city.tile.position);
            newNation.startYear = inGameTime;
            newNation.destroyed = false;
            newNation.killerId = 0;

            if(newNation.lives.Count >= 3 && achievementData.ironMan)
            {
                SteamStatsManager.Instance?.UnlockAchievement(SteamStatsManager.achievementNames.ThreeLives);
            }
        }
        else
        {
            newNation = new Nation()
            {
                id = allNations.Count,
                color = MapUtils.GetRandomColor(Settings.colorScheme),
                name = city.name.Length > 0 ? city.name : MySingletonPersistent<RandomNamesV2>.Instance.GenerateAnyNationName(out var culture, false),
                capital = city.tile,
                pos = city.tile.position,
                startYear = inGameTime
            };
            newNation.flag = newNation.name.Equals("Jokupelle") ? MySingleton<FlagGenerator>.Instance.GetJokuPelleFlag() : MySingleton<FlagGenerator>.Instance.GetRandomFlag();
            newNation.SetOriginalPos(city.tile.position);
            allNations.Add(newNation);

            // An unclaimed city gets its former owner as rightful owner, so the origin can later
            // return through it.
            if(city.rightfulOwner == null)
            {
                city.SetRightfulOwner(originNation);
            }
            
            EconomyManager.Instance.UpdateIncomeValues();
        }

        activeNations.Add(newNation);

        // Area is read before any tile moves, for the gold ratio below.
        int oldArea = originNation.area;
        city.tile.RevoltOnTile(newNation);
        city.RevoltProgress = 0;

        if(MySingletonPersistent<WorldAISettings>.Instance.aiSettings.revoltGeneration == AISettings.RevoltGenerationType.Classic)
        {
            DiamondExpand(newNation, originNation, city.tile);
        }
        else
        {
            VoronoiExpand(newNation, originNation, city);
        }

        if (makePuppet)
        {
            foreach (var t in newNation.tiles)
            {
                t.UpdateRevoltSafety();
            }
        }
        else
        {
            // Extra ragged growth: starting from unsafe rebel tiles, each round every frontier
            // tile tries one random neighbour; an origin tile without a city is taken and becomes
            // frontier, and a rebel-owned neighbour keeps the tile as frontier with 50% chance, so
            // growth fades over up to 7 rounds.
            List<LandTile> lastExpands = new List<LandTile>();
            foreach (var t in newNation.tiles)
            {
                if (!t.isSafe())
                    lastExpands.Add(t);
            }
            List<LandTile> allExpands = new List<LandTile>(lastExpands);
            for (int i = 1; i < 8; i++)
            {
                List<LandTile> newLastExpands = new List<LandTile>();
                for (int j = lastExpands.Count - 1; j >= 0; j--)
                {
                    LandTile n = lastExpands[j].GetRandomNeighbour();
                    if (n.owner == originNation && n.city == null)
                    {
                        n.RevoltOnTile(newNation);
                        allExpands.Add(n);
                        newLastExpands.Add(n);
                    }
                    else if (n.owner == newNation && Random.Range(0, 2) == 0)
                    {
                        newLastExpands.Add(lastExpands[j]);
                    }
                }

                lastExpands = newLastExpands;
            }
            
            foreach(var t in allExpands)
            {
                t.UpdateRevoltSafety();
            }
        }




        if (makePuppet)
        {
            EstablishPuppet(originNation, newNation);
        }
        else
        {
            Map.Instance.UpdateNationTilesOnMap(newNation);
            PopupCommands.Instance.RevoltText(originNation, newNation);
            PopupCommands.Instance.RevoltSprite(newNation);
        }

        // Gold is max(50, round(PositiveBonuses × min(newArea / oldArea, 0.4))); with 500 bonuses,
        // old area 200 and new 30 the ratio is 0.15, giving 75, and a new area of 120 is capped at
        // 0.4, giving 200.
        int gold = Mathf.Max(50, Mathf.RoundToInt(originNation.PositiveBonuses * Mathf.Min((float)newNation.area / oldArea, 0.4f)));
        newNation.StoredBns = gold;
        originNation.StoredBns -= gold;
        Debug.Log("revolt " + newNation.name +" from " + originNation.name + " with gold gained " + gold);
        
        BonusManager.Instance.CheckNationBonuses(newNation);
        BonusManager.Instance.AddTemporaryBonus<Temporary_NewNation>(newNation);
        BonusManager.Instance.AddTemporaryBonus<Temporary_RevoltSpawned>(originNation);

        // Link used by GetWarTarget to prefer attacking one's own rebels, and kept in the origin's
        // revoltIds.
        newNation.originId = originNation.id;
        originNation.revoltIds.Add(newNation.id);

        SpawnNationObjects(newNation);
        NationDiplomacy.Instance.CheckDiplomacyUpdate(originNation);

        return newNation;
    }

    /// <summary>
    /// Gives the revolt every origin tile that no other origin city is clearly closer to; Manhattan
    /// distance is used when the setting says so, or on a 50% roll in Random mode.
    /// </summary>
    private void VoronoiExpand(Nation revolt, Nation origin, City originCity)
    {
        var useManhattanDistance = MySingletonPersistent<WorldAISettings>.Instance.aiSettings.revoltGeneration == AISettings.RevoltGenerationType.Manhattan
            || (MySingletonPersistent<WorldAISettings>.Instance.aiSettings.revoltGeneration == AISettings.RevoltGenerationType.Random && Random.Range(0, 2) < 1);

        // Copy, so changes to origin.tiles during RevoltOnTile cannot disturb the loop.
        var tiles = new List<LandTile>(origin.tiles);
        foreach (LandTile t in tiles)
        {
            if (t.isOwnable)
                if (IsNearRevoltCity(t, origin, originCity, useManhattanDistance))
                {
                    t.RevoltOnTile(revolt);
                }
        }
    }

    /// <summary>
    /// True unless some city of the origin lies under 0.9 times the revolt city's distance; with
    /// Manhattan and a revolt city 10 away, a city 8 away blocks the tile (8 &lt; 9) but one 9.5
    /// away does not.
    /// </summary>
    bool IsNearRevoltCity(LandTile t, Nation originNation, City originCity, bool useManhattan)
    {
        var distance = useManhattan ? ManhattanDistance(originCity.tile, t) : EuclideanDistance(originCity.tile, t);
        
        for(int i = 0; i < originNation.cities.Count; i++)
        {
            if ((useManhattan ? ManhattanDistance(originNation.cities[i].tile, t) : EuclideanDistance(originNation.cities[i].tile, t)) < distance * 0.9f)
            {
                return false;
            }
        }

        return true;
    }

    float ManhattanDistance(LandTile a, LandTile b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    /// <summary>
    /// Returns the squared distance, so in IsNearRevoltCity the 0.9 factor applies to squares,
    /// roughly 0.95 of plain distance.
    /// </summary>
    float EuclideanDistance(LandTile a, LandTile b)
    {
        return Mathf.Pow(a.x - b.x, 2) + Mathf.Pow(a.y - b.y, 2);
    }

    /// <summary>
    /// Classic revolt shape: a diamond of radius equal to the distance, in cells, to the origin's
    /// nearest city, taking only origin-owned non-capital tiles.
    /// </summary>
    private void DiamondExpand(Nation myNation, Nation origin, LandTile centerTile)
    {
        float smallest = 9999;
        foreach (var city in origin.cities)
        {
            float d = Vector2.Distance(Map.grid.GetWorldPosition(centerTile), Map.grid.GetWorldPosition(city.tile));
            if (d < smallest)
            {
                smallest = d;
            }
        }
        // For example, a nearest city 5 cells away gives radius 5, covering tiles with |dx|+|dy| <
        // 5.
        int radius = Mathf.FloorToInt(smallest / Map.grid.cellSize);

        for (int i = 0; i < radius; i++)
        {
            for (int j = 0; j < radius - i; j++)
            {
                var t = Map.grid.GetValue(centerTile.x + i, centerTile.y + j);

                if (t?.owner == origin && !t.isTheCapital())
                {
                    t.RevoltOnTile(myNation);
                }

                if (i != 0)
                {
                    var t2 = Map.grid.GetValue(centerTile.x - i, centerTile.y + j);
                    if (t2?.owner == origin && !t2.isTheCapital())
                    {
                        t2.RevoltOnTile(myNation);
                    }
                }
                if (j != 0)
                {
                    var t3 = Map.grid.GetValue(centerTile.x + i, centerTile.y - j);
                    if (t3?.owner == origin && !t3.isTheCapital())
                    {
                        t3.RevoltOnTile(myNation);
                    }
                    if (i != 0)
                    {
                        var t4 = Map.grid.GetValue(centerTile.x - i, centerTile.y - j);
                        if (t4?.owner == origin && !t4.isTheCapital())
                        {
                            t4.RevoltOnTile(myNation);
                        }
                    }
                }
                
            }
        }
    }


    /// <summary>
    /// Each living nation needs a NationLogic object and a big name label; called after the
    /// nation's tiles and data are set.
    /// </summary>
    public void SpawnNationObjects(Nation n)
    {
        GameObject nationLogic = Instantiate(nationPrefab, nationLogicParent);
        NationLogic nL = nationLogic.GetComponent<NationLogic>();
        nL.Initialize(n);

        var textObj = Instantiate(namePrefab, nationNameCanvas);
        var bigName = textObj.GetComponent<BigNationName>();
        bigName.Initialize(n);
    }

    internal void SpawnAllianceName(Alliance alliance)
    {
        var textObj = Instantiate(allianceNamePrefab, nationNameCanvas);
        var bigName = textObj.GetComponent<BigAllianceName>();
        bigName.Initialize(alliance);
    }

    /// <summary>
    /// rightfulOwnerId 0 leaves the city unclaimed; any other value indexes allNations directly.
    /// </summary>
    public void SpawnCityObject(LandTile t, string name, int rightfulOwnerId = 0, int revoltProgress = 0)
    {
        City newCity = new City(t, rightfulOwnerId > 0 ? allNations[rightfulOwnerId] : null, name, revoltProgress);
        GameObject cityLogic = Instantiate(cityPrefab, cityCanvas);
        CityLogic cL = cityLogic.GetComponent<CityLogic>();
        cL.Initialize(newCity);
    }

    internal void SpawnBattlePopup(LandTile landTile, Nation attacker, Nation owner)
    {
        GameObject battleObj = Instantiate(battlePrefab, cityCanvas);
        BattleLogic bL = battleObj.GetComponent<BattleLogic>();
        bL.Initialize(landTile, attacker, owner);
    }

    /// <summary>
    /// Loads achievement state from the save, or records a fresh start: the smallest starting
    /// nations, the starter count and iron-man mode.
    /// </summary>
    internal void GetAchievementStats(bool useSavefileData, bool randomSim = false)
    {
        if (useSavefileData)
        {
            achievementData = MySingletonPersistent<PersistentDataManager>.Instance.GetDataCollection().gameData.achData.DeepCopy();
            return;
        }


        if (!randomSim)
        {
            var smallest = int.MaxValue;
            foreach (Nation n in activeNations)
            {
                // Ties with the smallest area are added only while the list is under 10% of active
                // nations; with 60 nations at most 6 ids are kept, and a strictly smaller nation
                // restarts the list.
                if (n.area == smallest && achievementData.smallIds.Count < activeNations.Count * .1f)
                {
                    achievementData.smallIds.Add(n.id);
                }
                else if (n.area < smallest)
                {
                    achievementData.smallIds = new List<int>() { n.id };
                    smallest = n.area;
                }
            }
        }
        else
        {
            achievementData.smallIds.Clear();
        }


        // A fresh start always sets iron-man and the starter count; a save load returns earlier
        // and keeps the saved values.
        achievementData.starters = activeNations.Count;
        achievementData.ironMan = true;
    }
}
