/*
 * Holds the game's tuning values, colors, storage paths and terrain groupings as static readonly
 * fields that other code reads directly. Several map colors reuse the input-file grays instead of
 * defining their own values. The flag size fields fix the cell layout that
 * DataCollection.GetFlagBigTexture packs flags into.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Constants
{
    /// <summary>
    /// When true, DataCollection.ApplyLocalizationToDataCollection runs for every data source and
    /// turns names that have no localization into lowercase keys with underscores instead of
    /// localizing them. When false, only Premade data is localized.
    /// </summary>
    public static readonly bool SCENARIO_NAMES_TO_KEYS = false;

    public static readonly float MAP_CELL_SIZE = 0.2f;
    public static readonly Color UI_TRANSPARENT_BLACK_1 = new Color32(0, 0, 0, 50);
    public static readonly Color UI_TRANSPARENT_BLACK_2 = new Color32(0, 0, 0, 100);
    public static readonly int DEFAULT_ALLIANCE_SIZE = 4;
    public static readonly float MONTHS_PER_SECOND = 2;
    public static readonly float DAYS_PER_SECOND = 7;

    public static readonly string FULL_VERSION_PRODUCT_ID = "full_version";

    /// <summary>
    /// Holds the nine characters backslash, slash, colon, asterisk, question mark, double quote,
    /// less-than, greater-than and pipe, which Windows does not allow in file names.
    /// </summary>
    public static readonly string PATH_CHARS = "\\/:*?\"<>|";
    public static readonly string NUMBER_CHARS = "0123456789";

    /// <summary>
    /// Format string with three placeholders: the arguments 512, 256 and 131072 give two newlines
    /// followed by Size: 512x256 (131072px).
    /// </summary>
    public static readonly string WORKSHOPITEM_SIZE_TEXT = "\n\nSize: {0}x{1} ({2}px)";
    public static readonly string WORKSHOPITEM_SCENARIO_TEXT = "\nNations: {0}";

    public static readonly int MIN_LAND_COUNT_IN_MAP = 2500;

    /// <summary>
    /// 640 by 360 is a 16:9 ratio.
    /// </summary>
    public static readonly Vector2 UI_REFERENCE_RESOLUTION = new Vector2(640f, 360f);

    public static readonly float ALLIANCE_BREAK_POINT = 7.5f;
    public static readonly float UNION_BREAK_POINT = 40;
    public static readonly float UNION_THREASHOLD = 60;
    public static readonly float UNIFICATION_THREASHOLD = 90;

    /// <summary>
    /// These paths are evaluated together during type initialization, which happens no later than
    /// the first access to any Constants field, so that access also reads
    /// Application.persistentDataPath.
    /// </summary>
    public static readonly string SAVE_PATH = Path.Combine(Application.persistentDataPath, "Saves");
    public static readonly string SCENARIO_PATH = Path.Combine(Application.persistentDataPath, "Custom Scenarios");
    public static readonly string MAP_PATH = Path.Combine(Application.persistentDataPath, "Custom Maps");
    public static readonly string FLAGGROUP_PATH = Path.Combine(Application.persistentDataPath, "Flag Packs");
    public static readonly string WORKSHOP_DELIVERY_PATH = Path.Combine(Application.persistentDataPath, "_workshop_delivery_");
    public static readonly string WORKSHOP_DELIVERY_PATH_OLD = Path.Combine(Application.persistentDataPath, "_workshop_deliver_donotdelete_");
    public static readonly string FLAGPACK_NAMES_FILENAME = "flagPackNames.txt";

    /// <summary>
    /// Land values fall from 10 for base land to 0 for crossings, and mountain and water have no
    /// entry here.
    /// </summary>
    public static readonly int BASE_LAND_VALUE = 10;
    public static readonly int FOREST_LAND_VALUE = 8;
    public static readonly int GRASSLAND_LAND_VALUE = 6;
    public static readonly int HILL_LAND_VALUE = 3;
    public static readonly int DESERT_LAND_VALUE = 1;
    public static readonly int TUNDRA_LAND_VALUE = 2;
    public static readonly int CROSSING_LAND_VALUE = 0;

    public static readonly Color GOLD_TEXT_COLOR = new Color32(254, 179, 54, 255);
    /// <summary>
    /// On Unity's 0 to 1 channel scale these come to about 0.098 and 0.047.
    /// </summary>
    public static readonly float COLOR_THRESHOLD_HALF = 25.0f / 255.0f;
    public static readonly float COLOR_THRESHOLD_QUARTER = 12.0f / 255.0f;

    // Input file pixel colors
    public static readonly Color FILE_COLOR_LAND = Color.black;
    /// <summary>
    /// The input grays have equal red, green and blue channels and climb from black (0) through 31,
    /// 51, 76 and so on up to 230, then white (255), so each terrain in a file differs only by
    /// brightness.
    /// </summary>
    public static readonly Color FILE_COLOR_FOREST = new Color32(31, 31, 31, 255);
    public static readonly Color FILE_COLOR_HILL = new Color32(51, 51, 51, 255);
    public static readonly Color FILE_COLOR_GRASSLAND = new Color32(76, 76, 76, 255);
    public static readonly Color FILE_COLOR_DESERT = new Color32(102, 102, 102, 255);
    public static readonly Color FILE_COLOR_TUNDRA = new Color32(128, 128, 128, 255);
    public static readonly Color FILE_COLOR_MOUNTAIN = new Color32(153, 153, 153, 255);
    public static readonly Color FILE_COLOR_unused = new Color32(179, 179, 179, 255);
    public static readonly Color FILE_COLOR_CROSSING = new Color32(204, 204, 204, 255);
    public static readonly Color FILE_COLOR_unused2 = new Color32(230, 230, 230, 255);
    public static readonly Color FILE_COLOR_WATER = Color.white;

    // File pixels to overwrite with map pixels
    public static readonly Color MAP_COLOR_LAND = Color.white;
    /// <summary>
    /// Several map colors alias input-file grays: grassland takes 230, desert 204, forest 179, hill
    /// 153 and mountain 102. Changing one of those FILE_COLOR values therefore also changes the
    /// matching map color.
    /// </summary>
    public static readonly Color MAP_COLOR_GRASSLAND = FILE_COLOR_unused2;
    public static readonly Color MAP_COLOR_DESERT = FILE_COLOR_CROSSING;
    public static readonly Color MAP_COLOR_FOREST = FILE_COLOR_unused;
    public static readonly Color MAP_COLOR_HILL = FILE_COLOR_MOUNTAIN;
    public static readonly Color MAP_COLOR_TUNDRA = new Color32(240, 240, 240, 255);
    public static readonly Color MAP_COLOR_MOUNTAIN = FILE_COLOR_DESERT;
    public static readonly Color MAP_COLOR_CROSSING = new Color(1, 1, 1, 0.4f);
    public static readonly Color MAP_COLOR_WATER = new Color32(25, 53, 135, 255);
    public static readonly Color MAP_COLOR_WATER_LIGHT = new Color32(55, 108, 210, 255);

    // Battle result colors
    public static readonly Color BT_LAND_COLOR = new Color32(45, 113, 31, 255);
    public static readonly Color BT_FOREST_COLOR = new Color32(17, 82, 60, 255);
    public static readonly Color BT_HILL_COLOR = new Color32(113, 96, 56, 255);
    public static readonly Color BT_GRASSLAND_COLOR = new Color32(109, 127, 45, 255);
    public static readonly Color BT_DESERT_COLOR = new Color32(171, 165, 128, 255);
    public static readonly Color BT_TUNDRA_COLOR = new Color32(169, 205, 231, 255);
    public static readonly Color BT_MOUNTAIN_COLOR = new Color32(200, 200, 200, 255);
    public static readonly Color BT_CROSSING_COLOR_PAINTER = new Color32(117, 133, 179, 255);

    // Flag colors
    public static readonly Color HOME_C = new Color32(45, 113, 31, 255);
    public static readonly Color HOME_B = new Color32(23, 67, 14, 255);
    public static readonly Color ALLY_C = new Color32(94, 193, 99, 255);
    public static readonly Color ALLY_B = new Color32(56, 142, 60, 255);
    public static readonly Color FRIEND_C = new Color32(117, 187, 223, 255);
    public static readonly Color FRIEND_B = new Color32(55, 75, 163, 255);
    public static readonly Color ENEMY_C = new Color32(220, 82, 82, 255);
    public static readonly Color ENEMY_B = new Color32(159, 52, 52, 255);
    public static readonly Color NEUTRAL_C = new Color32(190, 190, 190, 255);
    public static readonly Color NEUTRAL_B = new Color32(127, 127, 127, 255);
    public static readonly Color NEUTRAL_B2 = new Color32(160, 160, 160, 255);
    public static readonly Color REVOLT_C = new Color32(230, 175, 115, 255);
    public static readonly Color REVOLT_B = new Color32(186, 129, 67, 255);
    public static readonly Color ORIGIN_C = new Color32(161, 102, 39, 255);
    public static readonly Color ORIGIN_B = new Color32(115, 72, 26, 255);
    public static readonly Color LIEGE_C = new Color32(128, 66, 154, 255);
    public static readonly Color LIEGE_B = new Color32(79, 37, 97, 255);
    public static readonly Color PUPPET_C = new Color32(204, 144, 230, 255);
    public static readonly Color PUPPET_B = new Color32(127, 74, 150, 255);

    /// <summary>
    /// Six land terrains, while Water and Crossing are grouped apart in LANDTYPES_WATER.
    /// </summary>
    public static readonly List<Terrain> LANDTYPES_TERRAIN = new List<Terrain>()
    {
        Terrain.Hill,
        Terrain.Mountain,
        Terrain.Desert,
        Terrain.Forest,
        Terrain.Tundra,
        Terrain.Grassland
    };
    public static readonly List<Terrain> LANDTYPES_WATER = new List<Terrain>()
    {
        Terrain.Water,
        Terrain.Crossing
    };
    /// <summary>
    /// The water group plus Mountain.
    /// </summary>
    public static readonly List<Terrain> LANDTYPES_EDITOR_NON_LAND = new List<Terrain>()
    {
        Terrain.Water,
        Terrain.Crossing,
        Terrain.Mountain
    };
    /// <summary>
    /// Unlike the two lists above, Crossing is absent here while Mountain is present.
    /// </summary>
    public static readonly List<Terrain> LANDTYPES_UNCLAIMABLE = new List<Terrain>()
    {
        Terrain.Water,
        Terrain.Mountain
    };

    /// <summary>
    /// One flag is 36 by 24 pixels, 864 in all, and GetFlagBigTexture stacks up to
    /// FLAGS_IN_FILE_COLUMN flags per column before starting the next one.
    /// </summary>
    public static readonly int FLAG_WIDTH = 36;
    public static readonly int FLAG_HEIGHT = 24;
    public static readonly int FLAGS_IN_FILE_COLUMN = 10;

    public static readonly Color EMPTY_FLAG_COLOR = new Color32(255, 185, 184, 255);
}
