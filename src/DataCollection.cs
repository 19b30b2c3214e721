/*
 * Wraps one loaded map or scenario/save: a map keeps only its texture, while scenarios and saves
 * carry a GameData with nations, cities, alliances, wars and terrain and ownership grids. dataType
 * decides whether size and type text come from the texture or from the game data. GameData
 * upgrades loaded data by comparing its version string against fixed thresholds. Its DeepCopy
 * walks every nested list, so a copy can be changed without touching the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DataCollection
{
    public DataType dataType;
    public DataSource dataSource;
    public string filename;
    public string folderPath;
    public DateTime lastEdited;

    public ulong workshopItemId;

    public string group;

    [Header("Map data")]
    public Texture2D mapTexture;

    [Header("Scenario/Save data")]
    public GameData gameData;

    public Texture2D defaultFlagCanvas;

    public List<Texture2D> flags = new List<Texture2D>();
    public List<string> flagNames = new List<string>();

    /// <summary>
    /// Sets dataType to Map and leaves gameData null, so size queries go through the texture.
    /// </summary>
    public DataCollection(Texture2D mapTexture, string filename, DataSource dataSource)
    {
        this.dataType = DataType.Map;
        this.dataSource = dataSource;
        this.mapTexture = mapTexture;
        this.filename = filename;
    }

    /// <summary>
    /// dataType must not be Map here: GetSize follows dataType and would then read mapTexture,
    /// which this constructor leaves null.
    /// </summary>
    public DataCollection(GameData gameData, string filename, DataSource dataSource, DataType dataType)
    {
        this.dataType = dataType;
        this.dataSource = dataSource;
        this.gameData = gameData;
        this.filename = filename;
    }

    /// <summary>
    /// For Premade data with group g and filename f the result is Localize(g), a space, then
    /// Localize(f). Without a group it falls back to GetNameLocalized, which returns custom and
    /// workshop filenames unchanged.
    /// </summary>
    public string GetNameLocalizedWithGroup()
    {
        if (dataSource == DataSource.Premade && !string.IsNullOrEmpty(group))
        {
            return LocalizationSystem.Localize(group) + " " + GetNameLocalized();
        }
        return GetNameLocalized();
    }

    private string GetNameLocalized()
    {
        if (dataSource == DataSource.Premade)
        {
            return LocalizationSystem.Localize(filename);
        }
        return filename;
    }

    public Vector2Int GetSize()
    {
        if (dataType == DataType.Map)
        {
            return new Vector2Int(mapTexture.width, mapTexture.height);
        }

        return new Vector2Int(gameData.width, gameData.height);
    }

    public bool isMap()
    {
        return dataType == DataType.Map;
    }

    /// <summary>
    /// Any data type other than Map falls into the scenario branches; a source that is neither
    /// Premade nor Custom is treated as Workshop.
    /// </summary>
    public string GetTypeText()
    {
        if (isMap() && dataSource == DataSource.Premade)
        {
            return LocalizationSystem.Localize("menu_default_map");
        }
        else if (isMap() && dataSource == DataSource.Custom)
        {
            return LocalizationSystem.Localize("menu_custom_map");
        }
        else if (isMap() && dataSource == DataSource.Workshop)
        {
            return LocalizationSystem.Localize("menu_workshop_map");
        }
        else if (dataSource == DataSource.Premade)
        {
            return LocalizationSystem.Localize("menu_default_scenario");
        }
        else if (dataSource == DataSource.Custom)
        {
            return LocalizationSystem.Localize("menu_custom_scenario");
        }
        else
        {
            return LocalizationSystem.Localize("menu_workshop_scenario");
        }
    }

    /// <summary>
    /// Packs flags column by column, and width here counts flags per column, not pixels. With 23
    /// flags the texture is ceil(23 / 10) * 36 = 108 wide and min(23, 10) * 24 = 240 high, and flag
    /// 12 lands at x = 36, y = 48 from Unity's bottom-left origin. Every flag must be exactly 36 by
    /// 24, because SetPixels writes that fixed block from the flag's pixel array.
    /// </summary>
    internal Texture2D GetFlagBigTexture()
    {
        int width = Constants.FLAGS_IN_FILE_COLUMN;
        int height = Mathf.Min(flags.Count, Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_HEIGHT;

        Texture2D bigTexture = new Texture2D(Mathf.CeilToInt((float)flags.Count / width) * Constants.FLAG_WIDTH, height);

        for (int i = 0; i < flags.Count; i++)
        {
            Texture2D texture2D = flags[i];

            int x = (i / width) * Constants.FLAG_WIDTH;
            int y = (i % width) * Constants.FLAG_HEIGHT;

            bigTexture.SetPixels(x, y, Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT, texture2D.GetPixels());
        }

        bigTexture.Apply();

        return bigTexture;
    }

    /// <summary>
    /// Copies the pixels into a new texture with point filtering and clamped wrapping, whatever the
    /// source's settings are.
    /// </summary>
    private Texture2D CopyFlag(Texture2D flag)
    {
        Texture2D copy = new Texture2D(flag.width, flag.height);

        copy.filterMode = FilterMode.Point;
        copy.wrapMode = TextureWrapMode.Clamp;

        copy.SetPixels(flag.GetPixels());
        copy.Apply();

        return copy;
    }

    /// <summary>
    /// Runs only for Premade data unless SCENARIO_NAMES_TO_KEYS is set. It rewrites names in place,
    /// so afterwards filename and the nation, alliance and city names hold display text rather than
    /// the keys they were loaded with.
    /// </summary>
    public void ApplyLocalizationToDataCollection()
    {
        if (dataSource != DataSource.Premade && !Constants.SCENARIO_NAMES_TO_KEYS)
        {
            return;
        }

        if (dataType == DataType.Map)
        {
            filename = LocalizationSystem.Localize(filename);
        }
        else
        {
            filename = GetNameLocalizedWithGroup();

            foreach (NationBase nation in gameData.nations)
            {
                if (Constants.SCENARIO_NAMES_TO_KEYS)
                {
                    if (LocalizationSystem.Localize(nation.name) == nation.name)
                    {
                        // A name whose Localize result equals itself is treated as having no key
                        // and is turned into one: New Zealand becomes new_zealand. The same rule
                        // is applied to alliances and cities below.
                        string key = nation.name.ToLower().Replace(" ", "_");

                        nation.name = key;
                    }
                }
                else
                    nation.name = LocalizationSystem.Localize(nation.name);
            }

            foreach (Alliance alliance in gameData.alliances)
            {
                if (Constants.SCENARIO_NAMES_TO_KEYS)
                {
                    if (LocalizationSystem.Localize(alliance.name) == alliance.name)
                    {
                        string key = alliance.name.ToLower().Replace(" ", "_");
                        alliance.name = key;
                    }
                }
                else
                    alliance.name = LocalizationSystem.Localize(alliance.name);
            }

            foreach (SaveCity city in gameData.cities)
            {
                if (Constants.SCENARIO_NAMES_TO_KEYS)
                {
                    if (LocalizationSystem.Localize(city.n) == city.n)
                    {
                        string key = city.n.ToLower().Replace(" ", "_");
                        city.n = key;
                    }
                }
                else
                    city.n = LocalizationSystem.Localize(city.n);
            }
        }
    }
}

[System.Serializable]
public class GameData
{
    public string version;
    public int width;
    public int height;

    public int startingYear;
    public int startingMonth;

    public float currentGameTime;

    public AchievementData achData;

    public List<NationBase> nations;
    public List<SaveCity> cities;
    public List<Alliance> alliances;
    public List<War> wars;
    /// <summary>
    /// ApplyChineseLoc edits owner2 for data of version 4.0.0 and later, and the flat owner list
    /// below for older data.
    /// </summary>
    public CompactGrid<Terrain> terrain2;
    public CompactGrid<int> owner2;
    public CompactGrid<int> occupations;

    //old
    public List<Terrain> terrain;
    public List<int> owner;

    public List<HistoryLogItem> history;

    /// <summary>
    /// achData, terrain2, owner2 and occupations are copied without null checks and must be set.
    /// The other lists may be null and stay null in the copy.
    /// </summary>
    public GameData DeepCopy()
    {
        var copy = new GameData()
        {
            version = version,
            width = width,
            height = height,
            startingYear = startingYear,
            startingMonth = startingMonth,
            currentGameTime = currentGameTime,
            achData = achData.DeepCopy(),
            nations = nations?.Select(nation => nation.DeepCopy()).ToList(),
            cities = cities?.Select(city => city.DeepCopy()).ToList(),
            alliances = alliances?.Select(alliance => alliance.DeepCopy()).ToList(),
            wars = wars?.Select(war => war.DeepCopy()).ToList(),
            terrain = terrain?.ToList(),
            owner = owner?.ToList(),
            history = history?.Select(logItem => logItem.DeepCopy()).ToList(),
        };

        copy.terrain2 = terrain2.DeepCopy();
        copy.owner2 = owner2.DeepCopy();
        copy.occupations = occupations.DeepCopy();

        return copy;
    }

    /// <summary>
    /// Each version check is independent, so data older than 3.3.3 gets all three upgrades. Null
    /// city names become empty strings. startingYear is clamped, so 0 becomes 1 and 12000 becomes
    /// 9999.
    /// </summary>
    internal void ApplyDifferencesFromOlderVersions()
    {
        if (!IsVersionOrNewerThan("4.3.0"))
        {
            foreach (NationBase nation in nations)
            {
                nation.StoredBns = nation.gold;
                nation.tempBns = new List<TempBonusSave>();
            }
        }

        if (!IsVersionOrNewerThan("3.3.3"))
        {
            foreach (NationBase nation in nations)
            {
                nation.originalPos = nation.pos;
            }
        }

        if (!IsVersionOrNewerThan("3.4.3"))
        {
            achData.smallIds = new List<int>();
        }

        foreach (SaveCity city in cities)
        {
            if (string.IsNullOrEmpty(city.n))
            {
                city.n = "";
            }
        }

        startingYear = Mathf.Clamp(startingYear, 1, 9999);
    }

    /// <summary>
    /// From 3.1.1 on, the number of nations not destroyed is subtracted: 30 cities and 5 such
    /// nations give 25, while older data returns the raw 30.
    /// </summary>
    public int GetCityCount()
    {
        if (IsVersionOrNewerThan("3.1.1"))
        {
            return cities.Count - nations.Where(n => !n.destroyed).Count();
        }
        return cities.Count;
    }

    public int GetNationCount()
    {
        return nations.Where(n => !n.destroyed).Count();
    }

    public bool IsVersionOrNewerThan(string _version)
    {
        return VersionToInt(version) >= VersionToInt(_version);
    }

    /// <summary>
    /// Packs major.minor.patch into one integer: 4.3.0 becomes 3 * 100 + 4 * 10000 = 40300, and
    /// 3.4.3 becomes 30403. The string needs three dot-separated integers, or the index or
    /// int.Parse throws. Minor and patch must stay below 100 to keep the ordering, since 3.100.0
    /// would equal 4.0.0.
    /// </summary>
    public int VersionToInt(string version)
    {
        string[] split = version.Split(".");

        int major = int.Parse(split[0]);
        int minor = int.Parse(split[1]);
        int patch = int.Parse(split[2]);

        return patch + minor * 100 + major * 10_000;
    }

    /// <summary>
    /// Acts only when the language is Simplified Chinese and both nations named taiwan and china
    /// exist. It marks taiwan destroyed, rewrites every owner entry holding its id to china's id,
    /// and moves taiwan's maxArea onto china. In owner2 only the values change, and amounts are
    /// left as they are.
    /// </summary>
    internal void ApplyChineseLoc()
    {
        if (LocalizationSystem.GetCurrentLanguage() != LocalizationSystem.Language.SimplifiedChinese)
        {
            return;
        }

        NationBase taiwan = nations.Find(nation => nation.name == "taiwan");
        NationBase china = nations.Find(nation => nation.name == "china");

        if (taiwan != null && china != null)
        {
            taiwan.destroyed = true;

            if (IsVersionOrNewerThan("4.0.0"))
            {
                for (int i = 0; i < owner2.values.Count; i++)
                {
                    if (owner2.values[i] == taiwan.id)
                    {
                        owner2.values[i] = china.id;
                    }
                }
            }
            else
            {
                for (int i = 0; i < owner.Count; i++)
                {
                    if (owner[i] == taiwan.id)
                    {
                        owner[i] = china.id;
                    }
                }
            }

            china.maxArea += taiwan.maxArea;
            taiwan.maxArea = 0;
        }
    }

    /// <summary>
    /// Each Settings flag left off strips one kind of preset relation. Puppets clears liegeId and
    /// puppetIds. Wars clears the war list and sets every nation's gold to 50. Alliances clears the
    /// alliance list.
    /// </summary>
    internal void CleanPresetDiplomacy()
    {
        foreach (NationBase nation in nations)
        {
            if (!Settings.presetDiplomacyPuppets)
            {
                nation.liegeId = 0;
                nation.puppetIds.Clear();
            }
            if (!Settings.presetDiplomacyWars)
            {
                nation.gold = 50;
            }
        }
        if (!Settings.presetDiplomacyWars)
        {
            wars.Clear();
        }
        if (!Settings.presetDiplomacyAlliances)
        {
            alliances.Clear();
        }
    }
}

[System.Serializable]
public class SaveCity
{
    public int x;
    public int y;
    public int r;
    public int rp;
    public string n = "";

    /// <summary>
    /// Fills r from rightfulOwnerId, rp from revoltProgressInt and n from name, and n defaults to
    /// an empty string.
    /// </summary>
    public SaveCity(int x, int y, int rightfulOwnerId, string name, int revoltProgressInt)
    {
        this.x = x;
        this.y = y;
        r = rightfulOwnerId;
        n = name;
        rp = revoltProgressInt;
    }

    internal SaveCity DeepCopy()
    {
        return new SaveCity(x, y, r, n, rp);
    }
}

[System.Serializable]
public class AchievementData
{
    public bool ironMan;
    public List<int> smallIds;
    public int starters;

    public AchievementData DeepCopy()
    {
        return new AchievementData()
        {
            ironMan = ironMan,
            smallIds = smallIds?.ToList(),
            starters = starters,
        };
    }
}

[System.Serializable]
public class CompactGrid<T>
{
    public List<int> amounts;
    public List<T> values;

    /// <summary>
    /// The object initializer runs after the constructor, so null lists in the source replace the
    /// constructor's empty lists and stay null in the copy.
    /// </summary>
    public CompactGrid<T> DeepCopy()
    {
        return new CompactGrid<T>()
        {
            amounts = amounts?.ToList(),
            values = values?.ToList(),
        };
    }

    public CompactGrid()
    {
        amounts = new List<int>();
        values = new List<T>();
    }
}
