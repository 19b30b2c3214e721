/*
 * UI tile that shows one BonusHit. Initialize picks a background by bonus kind and fills in the
 * icon, point cost, level and tooltip. For temporary hits, Update drains a radial timer from the
 * shared in-game clock and destroys the tile once the bonus has run out.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BonusBlock : MonoBehaviour
{
    [SerializeField] private Image background;
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI bonusLevel;
    [SerializeField] private TextMeshProUGUI cost;
    [SerializeField] private Image timer;
    [SerializeField] private TooltipTrigger tooltip;

    [Header("Backgrounds")]
    [SerializeField] private Sprite staticBonus;
    [SerializeField] private Sprite dynamicBonus;
    [SerializeField] private Sprite specialBonus;

    private bool useTimer;
    private BonusHit hit;
    public void Initialize(BonusHit bonusHit)
    {
        hit = bonusHit;
        // Static bonuses get one sprite and spendatures another; anything else, such as
        // temporaries, falls to the dynamic sprite.
        background.sprite = bonusHit.bonus is StaticBonusBase ? staticBonus : bonusHit.bonus is SpendatureBase ? specialBonus : dynamicBonus;
        icon.sprite = bonusHit.bonus.icon;
        icon.color = bonusHit.bonus.iconColor;
        cost.text = bonusHit.points.ToString();
        // Zero points show red, the same as losses.
        cost.color = bonusHit.points > 0 ? Color.green : Color.red;
        useTimer = bonusHit.isTemporary;
        timer.enabled = bonusHit.isTemporary;
        // Fill is the share of the duration still left: start 100, duration 20 and now 105 give 1
        // - 5/20 = 0.75.
        timer.fillAmount = 1f - (Events.Instance.inGameTime - bonusHit.startTime) / bonusHit.duration;
        tooltip.content_key = bonusHit.bonus.locName;
        // The level label appears only for positive levels, so bonuses that report level 0 show no
        // number.
        bonusLevel.enabled = bonusHit.level > 0;
        bonusLevel.text = bonusHit.level.ToString();
    }

    void Update()
    {
        if (useTimer)
        {
            float newFill = 1f - (Events.Instance.inGameTime - hit.startTime) / hit.duration;
            timer.fillAmount = newFill;
            if (newFill < 0) Destroy(gameObject);
        }
    }
}
