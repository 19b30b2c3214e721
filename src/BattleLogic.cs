using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marker of a major battle, placed by Events.SpawnBattlePopup when a nation that War flagged with
/// battleAwaiting reaches a contested tile. The battle is decided at once: the winner holds the
/// advantage around the tile (Nation.battlesWon, read by HasAdvantage) until the marker removes
/// itself.
/// </summary>
public class BattleLogic : MonoBehaviour
{
    // In-game seconds that the won advantage lasts.
    private const float BATTLE_LENGTH = 6f;
    // Same range as Nation.HasAdvantage.
    private const int ADVANTAGE_RANGE = 10;

    [SerializeField] private Image icon;

    private LandTile tile;
    private Nation winner;
    private float timer;

    /// <summary>
    /// Runs before the tile's conquest is settled, so a winning attacker takes the tile and a
    /// winning owner keeps it.
    /// </summary>
    public void Initialize(LandTile t, Nation attacker, Nation owner)
    {
        name = "Battle " + attacker.name + " - " + owner.name;
        tile = t;
        transform.position = Map.grid.GetWorldPosition(t, true);

        winner = GetPower(attacker, t) >= GetPower(owner, t) ? attacker : owner;
        Nation loser = winner == attacker ? owner : attacker;

        // A lost battle also loses the advantage from earlier battles nearby.
        loser.battlesWon.RemoveAll(won => (won.position - t.position).sqrMagnitude <= ADVANTAGE_RANGE * ADVANTAGE_RANGE);
        winner.battlesWon.Add(t);

        icon.color = winner.color;
        timer = BATTLE_LENGTH;
    }

    /// <summary>
    /// Combat efficiency counts the most; a war chest, earlier victories nearby and a city on the
    /// tile help.
    /// </summary>
    private static float GetPower(Nation n, LandTile t)
    {
        float power = (1f - n.getCE01()) + Random.Range(0f, 1f);
        if (n.StoredBns > 0)
        {
            power += 0.25f;
        }
        if (n.HasAdvantage(t))
        {
            power += 0.5f;
        }
        if (t.owner == n && t.city != null)
        {
            power += 0.25f;
        }
        return power;
    }

    private void Update()
    {
        if (Session.Instance.gamePaused)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        winner?.battlesWon.Remove(tile);
    }
}
