/*
 * Fills a UI row for a nation. It picks a rank icon from the nation's peak area, tints the row
 * with the nation's color at half alpha, and shows its name. By default it also wires the button
 * to focus the camera on that nation and select it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KingdomRow : MonoBehaviour
{
    [SerializeField] bool showSkull = false;
    [SerializeField] Sprite empireSprite;
    [SerializeField] Sprite kingdomSprite;
    [SerializeField] Sprite princeSprite;
    [SerializeField] Sprite skullSprite;

    public void Init(Nation nation, bool defaultPress = true)
    {
        Image crown = transform.GetChild(1).GetComponent<Image>();
        // The icon is chosen from the top down. With showSkull set, a destroyed nation gets the
        // skull first. Otherwise a maxArea at or above empireRank gives the empire sprite, at or
        // above kingdomRank the kingdom sprite, and anything smaller the prince sprite.
        if(showSkull && nation.destroyed)
        {
            crown.sprite = skullSprite;
        }
        else if(nation.maxArea >= Session.Instance.empireRank)
        {
            crown.sprite = empireSprite;
        }
        else if (nation.maxArea >= Session.Instance.kingdomRank)
        {
            crown.sprite = kingdomSprite;
        }
        else
        {
            crown.sprite = princeSprite;
        }

        GetComponent<Image>().color = new Color(nation.color.r, nation.color.g, nation.color.b, 0.5f);
        GetComponentInChildren<TextMeshProUGUI>().text = nation.name;

        if (defaultPress)
        {
            // Existing listeners are removed first, so re-initializing a row does not stack
            // several click handlers.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() =>
            {
                UISounds.Instance.PlaySmallButtonClick();
                Inputs.Instance.FocusNationCamera(nation);
                Session.Instance.SetSelectedNation(nation);
            });
        }
    }
}
