/*
 * Map label that shows an alliance's name over the largest connected block of its members' land.
 * Initialize sets the text and subscribes to zoom, OnZoom fades the label through an animation
 * curve, and Update destroys the label once the alliance has fewer than two members, refreshes
 * text and placement, and toggles visibility. UpdateTextPosition gathers the map's stepped points
 * owned by members, keeps the biggest connected chunk from GetBiggestChunk, and centres, scales
 * and rotates the text along a least-squares line through that chunk.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigAllianceName : MonoBehaviour
{
    [SerializeField] AnimationCurve curve;
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] FontSwitcher fontSwitcher;
    Alliance alliance;

    private float updateTimer = 10;
    int cachedCityCount;
    private bool allianceTooSmall = true;
    private Color textColor = Color.black;

    public void Initialize(Alliance a)
    {
        name = "AllianceName " + a.name;
        alliance = a;
        // Names with a space or hyphen may wrap, while single words stay on one line.
        text.textWrappingMode = a.name.Contains(" ") || a.name.Contains("-") ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
        text.text = a.name;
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
        // Zoom is normalised between limits.x and limits.y before the curve lookup; labels scaled
        // under 2 never fall below 0.4 alpha.
        textColor.a = curve.Evaluate((value - limits.x) / (limits.y - limits.x));
        if (text.rectTransform.localScale.x < 2)
            textColor.a = Mathf.Max(0.4f, textColor.a);
        text.color = textColor;
    }

    void Update()
    {
        if(alliance.ids.Count < 2)
        {
            Destroy(gameObject);
            return;
        }

        if (CanShowAllianceName())
        {
            if (alliance.name != text.text)
            {
                text.textWrappingMode = alliance.name.Contains(" ") || alliance.name.Contains("-") ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
                text.text = alliance.name;
            }
            if (cachedCityCount != alliance.ids.Count)
            {
                cachedCityCount = alliance.ids.Count;
                UpdateTextPosition();
            }

            // Even without membership changes, placement is recomputed every 10 seconds while the
            // name can be shown.
            updateTimer -= Time.deltaTime;
            if (updateTimer < 0)
            {
                UpdateTextPosition();
                updateTimer = 10;
            }
        }

        // The text is hidden while the alliance is too small or the view and settings forbid it,
        // and placement is recomputed when it is shown again.
        if (text.enabled)
        {
            if (allianceTooSmall || !CanShowAllianceName())
                text.enabled = false;
        }
        else
        {
            if (!allianceTooSmall && CanShowAllianceName())
            {
                text.enabled = true;
                UpdateTextPosition();
            }
        }
    }

    bool CanShowAllianceName()
    {
        // Alliance view always allows the name; otherwise the alliance must be unified, nation
        // names enabled and the small name style not chosen.
        return Map.Instance.isAllianceView() || (alliance.unified && Settings.displayNationNames && !(Settings.displayNameLook == Settings.NationDisplay.Small));
    }

    void UpdateTextPosition()
    {
        List<Vector2Int> points = Map.grid.steppedPoints.Where(tile => alliance.HasNation(tile.owner) && tile.isLand)
                                                       .Select(tile => tile.position)
                                                       .ToList();

        if (points.Count > 0)
        {
            points = GetBiggestChunk(points);

            if (points.Count < 2)
            {
                allianceTooSmall = true;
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
            // Least-squares slope of y on x; when every x is equal both terms are 0, the 0/0 gives
            // NaN and the label turns vertical.
            float slope = (points.Count * xy - x * y) / (points.Count * xx - x * x);
            bool noSlope = float.IsNaN(slope);

            allianceTooSmall = false;
            // Position is the integer mean of the chunk, and scale is 0.15 per point clamped to
            // 1.4..10, so 40 points give 6.
            text.rectTransform.position = Map.grid.GetWorldPosition((int)x / points.Count, (int)y / points.Count, true);
            text.rectTransform.localScale = Vector3.one * Mathf.Min(10, Mathf.Max(1.4f, points.Count * 0.15f));
            text.rectTransform.eulerAngles = noSlope ? new Vector3(0, 0, 90) : new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan(slope));
            fontSwitcher.UpdateType(FontSwitcher.FontType.LargeMapText);
        }
        else
            allianceTooSmall = true;
    }

    /// <summary>
    /// Splits points into connected groups, treating points 10 apart on one axis as neighbours, and
    /// returns the largest, keeping the earliest on ties. Both callers pass a non-empty list.
    /// </summary>
    List<Vector2Int> GetBiggestChunk(List<Vector2Int> points)
    {
        List<List<Vector2Int>> chunks = new List<List<Vector2Int>>();

        List<Vector2Int> pList = new List<Vector2Int>(points);
        while(pList.Count > 0)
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
        for(int i = 0; i < chunks.Count; i++)
        {
            if (chunks[i].Count > chunks[biggestIndex].Count)
                biggestIndex = i;
        }

        return chunks[biggestIndex];
    }
}
