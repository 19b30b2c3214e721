/*
 * Shows one history entry as a row: month label, type icon and the item's localized template with
 * each {n} placeholder filled in. Int parameters become bold nation names in the nation's colour
 * with the font manager's outline material, and other values become bold text. The same
 * substituted values are collected into searchableText. Filter matches that text against the
 * search box and checks the item type against the hidden-type list, and the result shows or hides
 * the row. Hovering the text underlines it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HistoryLogRow : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] TextMeshProUGUI monthText;
    [SerializeField] Image icon;
    [SerializeField] TextMeshProUGUI mainText;
    HistoryLogItem item;
    /// <summary>
    /// Only parameter values are collected, not the template wording, so a search matches nation
    /// names and other inserted values.
    /// </summary>
    string searchableText = "";

    public void Initialize(HistoryLogItem logItem, Sprite sprite)
    {
        item = logItem;
        mainText.GetComponent<FontSwitcher>().PreEnableUpdate();
        monthText.text = item.GetMonthText();
        icon.sprite = sprite;
        string text = item.GetText();
        string finalText = "";
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '{')
            {
                // Reads one digit as the parameter index; adding 2 to i, plus the loop increment,
                // moves past the digit and the '}'.
                int paramIndex = int.Parse(text[i + 1].ToString());
                object param = item.parameters[paramIndex];
                if (param is int)
                {
                    Nation nation = Events.allNations[(int)param];

                    string hex = nation.GetHexColor();
                    finalText += $"<b><color={hex}><material=\"{MySingleton<FontManager>.Instance.GetOutlineMaterialName()}\">{nation.name}</material></color></b>";
                    searchableText += nation.name + " ";
                }
                else
                {
                    finalText += $"<b>{param}</b>";
                    searchableText += $"{param} ";
                }
                i += 2;
            }
            else
            {
                finalText += text[i];
            }
        }
        mainText.text = finalText;
        // Forces layout so preferredWidth reflects the new text. Text wider than 136 units gets
        // its row height set to 12.
        mainText.ForceMeshUpdate();
        if (mainText.preferredWidth > 136)
        {
            var rect = this.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, 12);
        }
    }

    public bool Filter(string textFilter, System.Collections.Generic.List<HistoryLogItem.HistoryLogType> typeFilter)
    {
        // Matching is case-insensitive on trimmed input. Blank input matches every row.
        bool textMatch = string.IsNullOrEmpty(textFilter.Trim()) || searchableText.Contains(textFilter.Trim(), System.StringComparison.OrdinalIgnoreCase);
        // typeFilter lists hidden types, so a row passes only when its type is absent.
        bool typeMatch = !typeFilter.Contains(item.type);

        if (textMatch && typeMatch)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }

        // Returns the visibility just set, so the manager can switch on this row's year header.
        return gameObject.activeSelf;
    }

    public int GetYear()
    {
        return item.GetMonthScaleYear();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Underlines only when the pointer enters over the text itself. Leaving resets it in every
        // case.
        if (eventData.pointerEnter == mainText.gameObject)
        {
            mainText.fontStyle = FontStyles.Underline;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mainText.fontStyle = FontStyles.Normal;
    }
}
