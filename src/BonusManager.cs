/*
 * Drives the nation income cycle through UpdateLoop, which must run every frame because it counts
 * down with Time.deltaTime. Every five seconds it recomputes each active nation's bonuses. Every
 * fifteen seconds it gives random temporaries to a sample of nations. A recompute banks the
 * previous cycle's static and spending points into StoredBns, rebuilds the static bonuses, keeps
 * unexpired temporaries, lets spendatures draw on the running total, and then raises
 * nationBonusesUpdated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BonusManager : MySingleton<BonusManager>
{
    const float CHECK_BONUSES_INTERVAL = 5f;
    const float GIVE_RANDOM_BONUS_INTERVAL = 15f;
    public float bonusTimer = CHECK_BONUSES_INTERVAL;
    /// <summary>
    /// Both timers start at the five-second interval, so the first random round comes after five
    /// seconds and later rounds every fifteen.
    /// </summary>
    float randomBonusTimer = CHECK_BONUSES_INTERVAL;


    public event System.Action<Nation> nationBonusesUpdated;
    public List<StaticBonusBase> StaticBonuses;
    public List<SpendatureBase> OptionalSpendatures;
    public List<TempBonusBase> EventBasedTemporaries;
    public List<TempBonusBase> RandomBasedTemporaries;

    public void NationBonusesUpdated(Nation n)
    {
        nationBonusesUpdated?.Invoke(n);
    }

    public void UpdateLoop()
    {
        // Timers reset to the full interval and drop the overshoot, so each cycle runs slightly
        // longer than its nominal length.
        bonusTimer -= Time.deltaTime;
        randomBonusTimer -= Time.deltaTime;
        if (bonusTimer < 0)
        {
            bonusTimer = CHECK_BONUSES_INTERVAL;
            CheckBonusForAll();
        }

        if (randomBonusTimer < 0)
        {
            randomBonusTimer = GIVE_RANDOM_BONUS_INTERVAL;
            GiveRandomBonus();
        }
    }

    void GiveRandomBonus()
    {
        // The sample is a tenth of the active nations but never fewer than ten: 250 nations give
        // 25, and 50 nations give 10.
        int nationsDebuffed = Mathf.Min(Mathf.Max(Events.activeNations.Count / 10, 10));
        var nations = Utils.GetXRandoms(Events.activeNations, nationsDebuffed);
        foreach (var n in nations)
        {
            //Random regional conditions.
            foreach (var temp in Utils.Randomize(RandomBasedTemporaries))
            {
                // Because the list is shuffled, the first qualifying temporary wins, and the break
                // gives each sampled nation at most one per round.
                if (temp.RequirementMent(n))
                {
                    
                    BonusHit hit = new BonusHit() { bonus = temp, points = temp.Points(n, out int level), startTime = Events.Instance.inGameTime, duration = temp.Duration(n), isTemporary = true };
                    hit.level = level;
                    // Matching is by exact type: a non-stackable bonus replaces the existing entry
                    // and so restarts its timer, while a stackable one adds another copy.
                    int existingtIndex = n.temporaryBonuses.FindIndex(hit => hit.bonus.GetType() == temp.GetType());
                    if (existingtIndex < 0 || temp.CanBeStacked)
                    {
                        n.temporaryBonuses.Add(hit);

                    }
                    else
                    {
                        n.temporaryBonuses[existingtIndex] = hit;
                    }

                    NationBonusesUpdated(n);
                    break;
                }

            }
        }
    }

    public void CheckBonusForAll()
    {
        foreach (var n in Events.activeNations)
        {
            CheckNationBonuses(n);
        }
    }

    public void CheckNationBonuses(Nation n)
    {
        int points = 0;
        // Banks the previous cycle's static and spending points before the list is cleared, so
        // those points arrive one check late; surviving temporaries are banked in the loop below.
        n.StoredBns += GatherNonTempBonusPoints(n);

        n.staticBonuses.Clear();
        List<BonusHit> tempesList = new List<BonusHit>();

        //Static
        foreach (var bonus in StaticBonuses)
        {
            if (bonus.RequirementMent(n))
            {
                BonusHit hit = new BonusHit() { bonus = bonus, points = bonus.Points(n, out int level) };
                hit.level = level;
                n.staticBonuses.Add(hit);
                points += hit.points;
            }
        }

        for (int i = 0; i < n.temporaryBonuses.Count; i++)
        {
            var b = n.temporaryBonuses[i];
            // Expired temporaries are dropped by rebuilding the list; an entry ending exactly now
            // counts as expired.
            if (b.GetEndTime() > Events.Instance.inGameTime)
            {
                tempesList.Add(n.temporaryBonuses[i]);
                n.StoredBns += n.temporaryBonuses[i].points;
                points += n.temporaryBonuses[i].points;
            }

        }

        n.temporaryBonuses = tempesList;
        //SpendaBonus
        foreach (var spend in OptionalSpendatures.OrderByDescending(spend => spend.ShouldPrioritize(n)))
        {
            // Sorting a bool in descending order runs spendatures with ShouldPrioritize true
            // first. Each spendature sees the running total, and its negative result shrinks what
            // is left for the next: 11 with a cost of 6 leaves 5.
            if (spend.RequirementMent(n))
            {
                BonusHit hit = new BonusHit() { bonus = spend, points = spend.PointsSpent(n, points, out int level) };
                hit.level = level;
                // Zero-point spends are not listed, so they show no tile and add nothing to the
                // next banked total.
                if (hit.points != 0) n.staticBonuses.Add(hit);
                points += hit.points;
            }
        }
        n.incomeHistory.Add(points);
        // Keeps only the last seven incomes.
        if (n.incomeHistory.Count > 7) n.incomeHistory.RemoveAt(0);
        NationBonusesUpdated(n);
    }

    public void AddTemporaryBonus<T>(Nation n, params object[] parameters) where T : class
    {
        // Takes the first event-based entry assignable to T, but the lookup below matches exactly
        // T. Stacking is ignored here, so an existing entry is replaced.
        TempBonusBase bns = EventBasedTemporaries.Find(bonus => bonus is T);
        if (bns != null)
        {
            BonusHit hit = new BonusHit() { bonus = bns, points = bns.Points(n, out int level, parameters), startTime = Events.Instance.inGameTime, duration = bns.Duration(n), isTemporary = true };
            hit.level = level;

            int existingtIndex = n.temporaryBonuses.FindIndex(hit => hit.bonus.GetType() == typeof(T));
            if (existingtIndex < 0)
            {
                n.temporaryBonuses.Add(hit);
            }
            else
            {
                n.temporaryBonuses[existingtIndex] = hit;
            }
            NationBonusesUpdated(n);
        }
        else
        {
            Debug.LogError($"No bonus found!");
        }


    }



    bool AlreadyHasTempBonus<T>(Nation n) where T : class
    {
        return n.temporaryBonuses.Any(temp => temp.bonus is T);
    }

    int GatherNonTempBonusPoints(Nation n)
    {
        int points = 0;
        // The static list also holds the spendature hits added during the last check.
        foreach (var statbns in n.staticBonuses) points += statbns.points;
        points += n.customBns;
        return points;
    }

    public static string GetBonusId(BonusHit bns)
    {
        // These are three-letter save ids; any other bonus, static ones included, maps to an empty
        // string. This table must list the same pairs as GetBonusTypeFromId.
        return bns.bonus switch
        {
            Temporary_CityStateTourism => "cst",
            Temporary_EconomicBoom => "ecb",
            Temporary_EconomicSlump => "ecs",
            Temporary_HarshWinters => "hwn",
            Temporary_LoneWolf => "lwf",
            Temporary_MovedCapital => "mcp",
            Temporary_NewNation => "nna",
            Temporary_PanicUnderStress => "pus",
            Temporary_PuppetProblems => "ppr",
            Temporary_RevoltSpawned => "rvs",
            Temporary_ThrivingUnderStress => "tus",
            Temporary_WarMachine => "wmc",
            Temporary_WarReparationsLoser => "wrl",
            Temporary_WarReparationsWinner => "wrw",
            _ => "",
        };
    }

    public static System.Type GetBonusTypeFromId(string id)
    {
        var map = new Dictionary<string, System.Type>
    {
        { "cst", typeof(Temporary_CityStateTourism) },
        { "ecb", typeof(Temporary_EconomicBoom) },
        { "ecs", typeof(Temporary_EconomicSlump) },
        { "hwn", typeof(Temporary_HarshWinters) },
        { "lwf", typeof(Temporary_LoneWolf) },
        { "mcp", typeof(Temporary_MovedCapital) },
        { "nna", typeof(Temporary_NewNation) },
        { "pus", typeof(Temporary_PanicUnderStress) },
        { "ppr", typeof(Temporary_PuppetProblems) },
        { "rvs", typeof(Temporary_RevoltSpawned) },
        { "tus", typeof(Temporary_ThrivingUnderStress) },
        { "wmc", typeof(Temporary_WarMachine) },
        { "wrl", typeof(Temporary_WarReparationsLoser) },
        { "wrw", typeof(Temporary_WarReparationsWinner) }
    };

        System.Type type = null;
        // A null or unknown id yields null and logs a warning.
        if (id != null) map.TryGetValue(id, out type);
        if (type == null) Debug.LogWarning("Unknown bonus id: " + id);
        return type;
    }

    /// <summary>
    /// Event-based entries are searched before random ones, and the result is null when neither
    /// list holds that exact type.
    /// </summary>
    TempBonusBase GetBonus(System.Type type) => EventBasedTemporaries.Concat(RandomBasedTemporaries).FirstOrDefault(bonus => bonus.GetType() == type);



    /// <summary>
    /// Rebuilds a saved temporary; bonus stays null when the id is unknown or no listed asset has
    /// that type.
    /// </summary>
    internal BonusHit GetTempBonus(TempBonusSave b) => new BonusHit
    {
        bonus = GetBonus(GetBonusTypeFromId(b.id)),
        isTemporary = true,
        points = b.p,
        level = b.lvl,
        startTime = b.st,
        duration = b.d
    };
}
