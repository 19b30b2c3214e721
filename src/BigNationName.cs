/*
 * Map label for one nation's name, placed over the largest connected block of its land through the
 * same least-squares fit as the alliance label. Update destroys it once the nation is destroyed
 * and, while large names can be shown, refreshes the text and recomputes placement when the city
 * count changes or the area drifts past a threshold. UpdateTextPosition records the outcome in the
 * nation's largeName flag, and Settings.ShowLargeNationName decides whether the text is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigNationName : MonoBehaviour
{
    [SerializeField] AnimationCurve curve;
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] FontSwitcher fontSwitcher;
    Nation nation;

    /// <summary>
    /// Values from the last placement; Update compares against them to decide when to reposition.
    /// </summary>
    int cachedCityCount, cachedAreaCount;
    private Color textColor = Color.black;

    public void Initialize(Nation n)
    {
        name = "BigName " + n.name;
        nation = n;
        text.textWrappingMode = n.name.Contains(" ") || n.name.Contains("-") ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
        text.text = n.name;
        UpdateTextPosition();
        textColor = text.color;

        Inputs.onZoom += OnZoom;
    }
    private void OnDestroy()
    {
        Inputs.onZoom -= OnZoom;
    }
    private void OnZoom(float value, Vector2 limits)
    {
        textColor.a = curve.Evaluate((value - limits.x) / (limits.y - limits.x));
        if (text.rectTransform.localScale.x < 2)
            textColor.a = Mathf.Max(0.4f, textColor.a);
        text.color = textColor;
    }

    void Update()
    {
        if (nation.destroyed)
        {
            Destroy(gameObject);
            return;
        }

        if (Settings.LargeNamesCanBeShown())
        {
            if (nation.name != text.text)
            {
                text.textWrappingMode = nation.name.Contains(" ") || nation.name.Contains("-") ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
                text.text = nation.name;
            }
            if (cachedCityCount != nation.cities.Count)
            {
                cachedCityCount = nation.cities.Count;
                UpdateTextPosition();
            }
            // Area hysteresis: above 300, growth beyond 200 or shrinkage beyond 150 triggers a
            // refresh, otherwise 100 or 50. Example: cached 250 with area 500 gives 450 < 500, so
            // it refreshes and caches 500.
            if (cachedAreaCount + (nation.area > 300 ? 200 : 100) < nation.area ||
                cachedAreaCount - (nation.area > 300 ? 150 : 50) > nation.area)
            {
                cachedAreaCount = nation.area;
                UpdateTextPosition();
            }
        }

        if(text.enabled)
        {
            if (!Settings.ShowLargeNationName(nation))
                text.enabled = false;
        }
        else
        {
            if(Settings.ShowLargeNationName(nation))
            {
                text.enabled = true;
                UpdateTextPosition();
            }
        }
    }

    void UpdateTextPosition()
    {
        // Nothing happens until cachedCityCount is at least 1, so the call from Initialize, made
        // while it is still 0, places nothing; the first placement comes from Update once the city
        // count is cached.
        if (cachedCityCount < 1)
            return;

        List<Vector2Int> points = Map.grid.steppedPoints.Where(tile => tile.owner == nation && tile.isLand)
                                                       .Select(tile => tile.position)
                                                       .ToList();

        if (points.Count > 0)
        {
            points = GetBiggestChunk(points);

            // No points or fewer than two in the biggest chunk clear largeName; otherwise it is
            // set true.
            if (points.Count < 2)
            {
                nation.largeName = false;
                return;
            }

            float x = 0;
            float y = 0;
            float xy = 0;
            float xx = 0;
            foreach (Vector2Int v in points)
            {
                x += v.x;
                y += v.y;
                xy += v.x * v.y;
                xx += v.x * v.x;
            }
            // Vertical at 90 degrees when every x is equal, otherwise the angle of the fitted
            // line.
            float slope = (points.Count * xy - x * y) / (points.Count * xx - x * x);
            bool noSlope = float.IsNaN(slope);

            nation.largeName = true;
            text.rectTransform.position = Map.grid.GetWorldPosition((int)x / points.Count, (int)y / points.Count, true);
            text.rectTransform.eulerAngles = noSlope ? new Vector3(0,0,90) : new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan(slope));
            text.rectTransform.localScale = Vector3.one * Mathf.Min(10, Mathf.Max(1.4f, points.Count * 0.15f));
            fontSwitcher.UpdateType(FontSwitcher.FontType.LargeMapText);
        }
        else
            nation.largeName = false;
    }

    /// <summary>
    /// Points 10 apart on one axis count as neighbours; the largest group wins, the earliest on
    /// ties.
    /// </summary>
    List<Vector2Int> GetBiggestChunk(List<Vector2Int> points)
    {
        List<List<Vector2Int>> chunks = new List<List<Vector2Int>>();

        List<Vector2Int> pList = new List<Vector2Int>(points);
        while (pList.Count > 0)
        {
            List<Vector2Int> stack = new List<Vector2Int>() { pList[0] };
            List<Vector2Int> chunk = new List<Vector2Int>();
            while (stack.Count > 0)
            {
                Vector2Int v = stack[0];
                stack.RemoveAt(0);

                if (pList.Contains(v))
                {
                    chunk.Add(v);
                    pList.Remove(v);
                    stack.Add(new Vector2Int(v.x + 10, v.y));
                    stack.Add(new Vector2Int(v.x - 10, v.y));
                    stack.Add(new Vector2Int(v.x, v.y - 10));
                    stack.Add(new Vector2Int(v.x, v.y + 10));
                }
            }

            chunks.Add(chunk);
        }

        int biggestIndex = 0;
        for (int i = 0; i < chunks.Count; i++)
        {
            if (chunks[i].Count > chunks[biggestIndex].Count)
                biggestIndex = i;
        }

        return chunks[biggestIndex];
    }
}
