using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Terrain colours and numbers, random nation colours, previews of saved worlds and what lies
/// under the mouse.
/// </summary>
public static class MapUtils
{
    public enum ClickTarget
    {
        Map,
        UI,
        NoTarget
    }

    /// <summary>
    /// Previews smaller than this many pixels on their long side are scaled up by whole pixels.
    /// </summary>
    private const int PREVIEW_MIN_SIZE = 512;

    private static readonly Terrain[] TERRAINS =
    {
        Terrain.Water,
        Terrain.Land,
        Terrain.Forest,
        Terrain.Hill,
        Terrain.Grassland,
        Terrain.Desert,
        Terrain.Tundra,
        Terrain.Mountain,
        Terrain.Crossing
    };

    #region Terrain

    /// <summary>
    /// Map-image colour to terrain: the nearest file colour whose channels all lie within
    /// COLOR_THRESHOLD_HALF. A colour near none of them is water.
    /// </summary>
    public static Terrain GetLandType(Color color)
    {
        Terrain result = Terrain.Water;
        float bestDistance = float.MaxValue;
        foreach (Terrain terrain in TERRAINS)
        {
            Color fileColor = GetTerrainImageColor(terrain);
            float dr = Mathf.Abs(color.r - fileColor.r);
            float dg = Mathf.Abs(color.g - fileColor.g);
            float db = Mathf.Abs(color.b - fileColor.b);
            if (dr > Constants.COLOR_THRESHOLD_HALF || dg > Constants.COLOR_THRESHOLD_HALF || db > Constants.COLOR_THRESHOLD_HALF)
                continue;

            float distance = dr + dg + db;
            if (distance < bestDistance)
            {
                bestDistance = distance;
                result = terrain;
            }
        }
        return result;
    }

    public static Color GetTerrainImageColor(Terrain terrain)
    {
        switch (terrain)
        {
            case Terrain.Land:
                return Constants.FILE_COLOR_LAND;
            case Terrain.Forest:
                return Constants.FILE_COLOR_FOREST;
            case Terrain.Hill:
                return Constants.FILE_COLOR_HILL;
            case Terrain.Grassland:
                return Constants.FILE_COLOR_GRASSLAND;
            case Terrain.Desert:
                return Constants.FILE_COLOR_DESERT;
            case Terrain.Tundra:
                return Constants.FILE_COLOR_TUNDRA;
            case Terrain.Mountain:
                return Constants.FILE_COLOR_MOUNTAIN;
            case Terrain.Crossing:
                return Constants.FILE_COLOR_CROSSING;
            default:
                return Constants.FILE_COLOR_WATER;
        }
    }

    /// <summary>
    /// Painter colours; water is the sea colour of the map.
    /// </summary>
    public static Color GetBeautifulTerrainColor(Terrain terrain)
    {
        switch (terrain)
        {
            case Terrain.Land:
                return Constants.BT_LAND_COLOR;
            case Terrain.Forest:
                return Constants.BT_FOREST_COLOR;
            case Terrain.Hill:
                return Constants.BT_HILL_COLOR;
            case Terrain.Grassland:
                return Constants.BT_GRASSLAND_COLOR;
            case Terrain.Desert:
                return Constants.BT_DESERT_COLOR;
            case Terrain.Tundra:
                return Constants.BT_TUNDRA_COLOR;
            case Terrain.Mountain:
                return Constants.BT_MOUNTAIN_COLOR;
            case Terrain.Crossing:
                return Constants.BT_CROSSING_COLOR_PAINTER;
            default:
                return Constants.MAP_COLOR_WATER;
        }
    }

    /// <summary>
    /// Income value of a cell; land that can't be owned is worth nothing.
    /// </summary>
    public static int GetLandValue(Terrain terrain)
    {
        switch (terrain)
        {
            case Terrain.Land:
                return Constants.BASE_LAND_VALUE;
            case Terrain.Forest:
                return Constants.FOREST_LAND_VALUE;
            case Terrain.Grassland:
                return Constants.GRASSLAND_LAND_VALUE;
            case Terrain.Hill:
                return Constants.HILL_LAND_VALUE;
            case Terrain.Desert:
                return Constants.DESERT_LAND_VALUE;
            case Terrain.Tundra:
                return Constants.TUNDRA_LAND_VALUE;
            case Terrain.Crossing:
                return Constants.CROSSING_LAND_VALUE;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Failed enemy attacks a held cell takes before it can fall; rough ground holds out longest.
    /// </summary>
    public static int GetTerrainHealth(Terrain terrain)
    {
        switch (terrain)
        {
            case Terrain.Land:
            case Terrain.Grassland:
            case Terrain.Desert:
                return 1;
            case Terrain.Forest:
            case Terrain.Tundra:
                return 2;
            case Terrain.Hill:
            case Terrain.Crossing:
                return 3;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Attempts it takes to settle a cell that never had an owner; open land is taken at once.
    /// </summary>
    public static int getTerrainTraversal(Terrain terrain)
    {
        switch (terrain)
        {
            case Terrain.Forest:
                return 1;
            case Terrain.Hill:
            case Terrain.Desert:
            case Terrain.Tundra:
                return 2;
            case Terrain.Crossing:
                return 3;
            default:
                return 0;
        }
    }

    #endregion

    /// <summary>
    /// Light schemes give pale colours, dark schemes deeper ones; both stay clear of the
    /// near-black range that would need white text.
    /// </summary>
    public static Color GetRandomColor(ColorScheme scheme)
    {
        float hue = Random.Range(0f, 1f);
        if (scheme == ColorScheme.Light)
        {
            return Color.HSVToRGB(hue, Random.Range(0.25f, 0.6f), Random.Range(0.8f, 1f));
        }
        return Color.HSVToRGB(hue, Random.Range(0.45f, 0.9f), Random.Range(0.4f, 0.8f));
    }

    /// <summary>
    /// Preview of a save or scenario: nation colours on owned cells, painter terrain colours
    /// elsewhere. scale is how many image pixels each cell takes.
    /// </summary>
    public static Texture2D MapImageFromData(GameData data, out int scale)
    {
        int width = data.width;
        int height = data.height;
        scale = Mathf.Max(1, Mathf.CeilToInt(PREVIEW_MIN_SIZE / (float)Mathf.Max(1, Mathf.Max(width, height))));

        Dictionary<int, Color> nationColors = new Dictionary<int, Color>();
        foreach (NationBase nation in data.nations)
        {
            nationColors[nation.id] = nation.color;
        }

        bool useNewDataFormat = data.IsVersionOrNewerThan("4.0.0");
        Color[] cells = new Color[width * height];
        int terrainIndex = 0, terrainProcessed = 0;
        int ownerIndex = 0, ownerProcessed = 0;
        for (int i = 0; i < cells.Length; i++)
        {
            Terrain terrain;
            int ownerId;
            if (useNewDataFormat)
            {
                // Same run-length walk as Map.CreateMapFromGameData, row by row from the bottom.
                if (++terrainProcessed > data.terrain2.amounts[terrainIndex])
                {
                    terrainIndex++;
                    terrainProcessed = 1;
                }
                if (++ownerProcessed > data.owner2.amounts[ownerIndex])
                {
                    ownerIndex++;
                    ownerProcessed = 1;
                }
                terrain = data.terrain2.values[terrainIndex];
                ownerId = data.owner2.values[ownerIndex];
            }
            else
            {
                terrain = data.terrain[i];
                ownerId = data.owner[i];
            }

            cells[i] = GetPreviewColor(terrain, ownerId > 0 && nationColors.TryGetValue(ownerId, out Color nationColor) ? nationColor : (Color?)null);
        }

        Texture2D texture = new Texture2D(width * scale, height * scale)
        {
            filterMode = FilterMode.Point
        };
        Color[] pixels = new Color[width * scale * height * scale];
        for (int y = 0; y < height * scale; y++)
        {
            for (int x = 0; x < width * scale; x++)
            {
                pixels[y * width * scale + x] = cells[(y / scale) * width + x / scale];
            }
        }
        texture.SetPixels(pixels);
        texture.Apply();
        return texture;
    }

    private static Color GetPreviewColor(Terrain terrain, Color? nationColor)
    {
        switch (terrain)
        {
            case Terrain.Water:
                return Constants.MAP_COLOR_WATER;
            case Terrain.Crossing:
                // Crossings show the water through them, as on the map.
                Color over = nationColor ?? Constants.MAP_COLOR_CROSSING;
                return Color.Lerp(Constants.MAP_COLOR_WATER, new Color(over.r, over.g, over.b), Constants.MAP_COLOR_CROSSING.a);
        }

        if (nationColor.HasValue)
        {
            Color c = nationColor.Value;
            return new Color(c.r, c.g, c.b);
        }
        return GetBeautifulTerrainColor(terrain);
    }

    /// <summary>
    /// UI under the pointer wins; otherwise the map if the pointer's world point lies on the scene's
    /// grid (the game map or the editor's terrain). mousePos is that world point either way.
    /// </summary>
    public static ClickTarget GetClickTarget(Camera camera, out Vector3 mousePos)
    {
        mousePos = Utils.GetMouseWorldPositionWithZ(Utils.GetMousePosition(), camera);
        mousePos.z = 0;

        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
        {
            return ClickTarget.UI;
        }

        int x, y;
        if (Map.HasInstance() && Map.grid != null)
        {
            Map.grid.GetXY(mousePos, out x, out y);
            return Map.grid.IsOutsideGrid(x, y) ? ClickTarget.NoTarget : ClickTarget.Map;
        }
        if (TerrainEditor.HasInstance() && TerrainEditor.grid != null)
        {
            TerrainEditor.grid.GetXY(mousePos, out x, out y);
            return TerrainEditor.grid.IsOutsideGrid(x, y) ? ClickTarget.NoTarget : ClickTarget.Map;
        }
        return ClickTarget.NoTarget;
    }
}
