using System.Linq;
using UnityEngine;

/// <summary>
/// The AI of one nation, on the object that Events.SpawnNationObjects makes for it. Every frame the
/// nation's border tiles attack, at a pace set by its combat efficiency; on the nation's turn
/// (nationMove, handed out by EventGiver) it decides on wars, allies, donations, cores and its
/// liege. A destroyed nation's logic removes itself, and a revived nation gets a new one.
/// </summary>
public class NationLogic : MonoBehaviour
{
    // Seconds between two attacks of the border tiles, from the best to the worst combat efficiency.
    private const float MIN_ATTACK_DELAY = 0.05f;
    private const float MAX_ATTACK_DELAY = 0.2f;
    // Keeps a fast game speed from stacking up attacks in one frame.
    private const int MAX_ATTACKS_PER_FRAME = 4;

    private const int DONATION_RESERVE = 200;
    private const int CORE_BASE_PRICE = 100;
    private const int PUPPET_INTEGRATION_FULL = 100;

    private Nation nation;
    private float lifeStartYear;
    private float attackTimer;

    public void Initialize(Nation n)
    {
        name = "NationLogic " + n.name;
        nation = n;
        lifeStartYear = n.startYear;
        attackTimer = GetAttackDelay();

        nation.nationMove += NationMove;
    }

    private void OnDestroy()
    {
        if (nation != null)
        {
            nation.nationMove -= NationMove;
        }
    }

    /// <summary>
    /// A revived nation starts a new life with a new start year and a new logic object.
    /// </summary>
    private bool NationIsGone()
    {
        return nation.destroyed || nation.startYear != lifeStartYear;
    }

    private void Update()
    {
        if (nation == null)
        {
            return;
        }
        if (NationIsGone())
        {
            Destroy(gameObject);
            return;
        }
        if (!Session.Instance.activeStateOn || Session.Instance.gamePaused || nation.aiDisabled)
        {
            return;
        }

        attackTimer -= Time.deltaTime;
        for (int i = 0; i < MAX_ATTACKS_PER_FRAME && attackTimer <= 0; i++)
        {
            if (Settings.performanceBoost)
            {
                nation.NationAttack_PerfBoost();
            }
            else
            {
                nation.NationAttack_Normal();
            }
            attackTimer += GetAttackDelay();
        }
        attackTimer = Mathf.Max(attackTimer, 0);

        UpdatePuppetIntegration();
    }

    /// <summary>
    /// A broke nation fights at half pace.
    /// </summary>
    private float GetAttackDelay()
    {
        float delay = Mathf.Lerp(MIN_ATTACK_DELAY, MAX_ATTACK_DELAY, nation.getCE01());
        return nation.StoredBns > 0 ? delay : delay * 2f;
    }

    #region Turn

    private void NationMove()
    {
        if (NationIsGone() || nation.aiDisabled)
        {
            return;
        }

        AISettings ai = WorldAISettings.Instance.aiSettings;

        RelieveStress();
        if (nation.IsPuppet() && ai.puppetRevolts && TryPuppetRevolt())
        {
            return;
        }
        TryStartWar();
        TryFindAlly(ai);
        if (ai.donations)
        {
            TryDonate();
        }
        if (ai.corePurchases)
        {
            TryBuyCore();
        }
        UpdateAllianceUnity();
    }

    private void RelieveStress()
    {
        if (nation.stress > 0 && !nation.IsAtWar() && Random.Range(0, 3) == 0)
        {
            nation.stress--;
        }
    }

    /// <summary>
    /// TryWar itself keeps to the world's war option, truces and alliances; an ally picked here
    /// only adds to the stress within the alliance.
    /// </summary>
    private void TryStartWar()
    {
        // A broke nation starts no war, and one already at war seldom starts a second one.
        if (nation.StoredBns < 1 || nation.wars.Count > 1 || (nation.IsAtWar() && Random.Range(0, 3) != 0))
        {
            return;
        }

        Nation target = Events.Instance.GetWarTarget(nation);
        if (target == null)
        {
            return;
        }

        // Rebels are always fought; a much bigger neighbour is only attacked now and then.
        if (target.originId != nation.id && target.area > nation.area * 2 && Random.Range(0, 4) != 0)
        {
            return;
        }

        Events.Instance.TryWar(nation, target);
    }

    /// <summary>
    /// Nations look for allies mostly when war is close to them.
    /// </summary>
    private void TryFindAlly(AISettings ai)
    {
        if (nation.IsAllied() ? !ai.joinAlliances : !(ai.createAlliances || ai.joinAlliances))
        {
            return;
        }
        if (!nation.CanSeekAlliance() || Events.activeNations.Count < 2)
        {
            return;
        }
        if (!nation.IsAtWar() && !nation.NeighbourInWar() && Random.Range(0, 4) != 0)
        {
            return;
        }

        Events.Instance.TryAlliance(nation, out _);
    }

    /// <summary>
    /// A nation at peace with gold to spare supports the poorest ally at war.
    /// </summary>
    private void TryDonate()
    {
        if (!nation.IsAllied() || nation.IsAtWar() || nation.StoredBns < DONATION_RESERVE)
        {
            return;
        }

        Nation ally = nation.alliance.ids
            .Select(id => Events.GetN(id))
            .Where(n => n != nation && !n.destroyed && n.IsAtWar())
            .OrderBy(n => n.StoredBns)
            .FirstOrDefault();
        if (ally != null)
        {
            Events.Instance.DoDonation(nation, ally, false);
        }
    }

    /// <summary>
    /// At peace a nation buys a held city as its core, and so ends the city's revolts. A city that
    /// a living nation claims costs twice as much.
    /// </summary>
    private void TryBuyCore()
    {
        if (nation.IsAtWar())
        {
            return;
        }

        City city = nation.cities.Find(c => c.isCity());
        if (city == null)
        {
            return;
        }

        int price = CORE_BASE_PRICE + city.tile.landValue * 10;
        if (city.rightfulOwner != null && !city.rightfulOwner.destroyed)
        {
            price *= 2;
        }
        // Half of the treasury is kept back.
        if (nation.StoredBns < price * 2)
        {
            return;
        }

        nation.StoredBns -= price;
        city.SetRightfulOwner(nation);
        PopupCommands.Instance.CorePurchaseText(city.tile.x, city.tile.y, nation, price);
    }

    /// <summary>
    /// Fighting beside allies binds an alliance together and a disloyal member wears it down. The
    /// thresholds are checked by NationDiplomacy.
    /// </summary>
    private void UpdateAllianceUnity()
    {
        if (!nation.IsAllied())
        {
            return;
        }

        bool fightsBesideAlly = nation.alliance.ids.Any(id => id != nation.id && nation.IsAlliedAndInWarWith(Events.GetN(id)));
        nation.unityChange = (fightsBesideAlly ? 2f : 0.5f) - nation.stress * 0.5f;
        nation.alliance.Unity = Mathf.Clamp(nation.alliance.Unity + nation.unityChange, 0f, 100f);
        NationDiplomacy.Instance.CheckDiplomacyUpdate(nation);
    }

    #endregion

    #region Puppet

    /// <summary>
    /// A puppet rises against its liege when the liege is busy at war or the puppet has grown
    /// close to its size.
    /// </summary>
    private bool TryPuppetRevolt()
    {
        Nation liege = nation.GetLiege();
        bool chance = (liege.IsAtWar() && nation.area * 2 > liege.area) || nation.area > liege.area * 0.75f;
        if (!chance || nation.IsWarEnemyOf(liege) || Random.Range(0, 3) != 0)
        {
            return false;
        }

        // Only a manual war may turn a puppet on its liege.
        Events.Instance.TryWar(nation, liege, true);
        return nation.IsWarEnemyOf(liege);
    }

    /// <summary>
    /// A puppet at peace is integrated step by step: every time its integration timer runs out
    /// the integration grows, and when full the liege seizes the land of one of the puppet's
    /// cities, or the whole puppet once only its capital is left.
    /// </summary>
    private void UpdatePuppetIntegration()
    {
        if (!nation.IsPuppet() || nation.IsAtWar() || !WorldAISettings.Instance.aiSettings.puppetIntegration)
        {
            return;
        }

        nation.integrationTimer -= Time.deltaTime;
        if (nation.integrationTimer > 0)
        {
            return;
        }
        nation.integrationTimer = nation.integrationTimerMax;
        nation.puppetIntegration += Random.Range(15, 26);
        if (nation.puppetIntegration < PUPPET_INTEGRATION_FULL)
        {
            return;
        }
        nation.puppetIntegration = 0;

        Nation liege = nation.GetLiege();
        City city = nation.cities.Where(c => !c.tile.isTheCapital()).OrderBy(c => Random.value).FirstOrDefault();
        if (city != null)
        {
            Events.Instance.SeizeTerritory(liege, nation, city);
        }
        else
        {
            Events.Instance.ManualAnnex(liege, nation);
        }
    }

    #endregion
}
