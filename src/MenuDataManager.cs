/*
 * Gathers the maps, saves and scenarios shown in menus into dictionaries keyed by file or folder
 * path, using FileDataHandler for disk access. Awake must run first: it builds the handler, reads
 * the compatible versions from the versionData resource, and creates the collections and the three
 * root folders. Maps load on the calling thread and are returned as one list. Saves and scenarios
 * load on a background task and are handed out through static events, newest first or in natural
 * name order. A cancellation token, cancelled on quit, stops the background loops between files.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class MenuDataManager : MySingleton<MenuDataManager>
{
    private FileDataHandler loader;

    private Dictionary<string, DataCollection> saves;

    private List<DataCollection> defaultMaps;
    private Dictionary<string, DataCollection> customMaps;
    private Dictionary<string, DataCollection> workshopMaps;

    private List<DataCollection> defaultScenarios;
    private Dictionary<string, DataCollection> customScenarios;
    private Dictionary<string, DataCollection> workshopScenarios;

    /// <summary>
    /// Static, so listeners can subscribe without holding the instance; each load raises them with
    /// a freshly built list.
    /// </summary>
    public static event Action<List<DataCollection>> onSavesLoaded;
    public static event Action<List<DataCollection>> onScenariosLoaded;

    /// <summary>
    /// Version strings from the workingVersions entry; saves and scenarios whose version is not
    /// listed are skipped when loading.
    /// </summary>
    private string[] combatableVersions;

    private CancellationTokenSource cancellationTokenSource;
    private CancellationToken cancellationToken;
    
    public override void Awake()
    {
        base.Awake();

        loader = new FileDataHandler(Constants.SAVE_PATH, Constants.SCENARIO_PATH, Constants.MAP_PATH);

        Dictionary<string, string[]> versionData = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(Resources.Load<TextAsset>("versionData").text);

        versionData.TryGetValue("workingVersions", out combatableVersions);

        defaultMaps = new List<DataCollection>();
        customMaps = new Dictionary<string, DataCollection>();
        workshopMaps = new Dictionary<string, DataCollection>();
        saves = new Dictionary<string, DataCollection>();
        defaultScenarios = new List<DataCollection>();
        customScenarios = new Dictionary<string, DataCollection>();
        workshopScenarios = new Dictionary<string, DataCollection>();

        if (!Directory.Exists(Constants.MAP_PATH)) { Directory.CreateDirectory(Constants.MAP_PATH); }
        if (!Directory.Exists(Constants.SAVE_PATH)) { Directory.CreateDirectory(Constants.SAVE_PATH); }
        if (!Directory.Exists(Constants.SCENARIO_PATH)) { Directory.CreateDirectory(Constants.SCENARIO_PATH); }

        cancellationTokenSource = new CancellationTokenSource();
        cancellationToken = cancellationTokenSource.Token;
    }

    private void OnApplicationQuit()
    {
        cancellationTokenSource?.Cancel();
    }

    public List<DataCollection> LoadAllMaps()
    {
        LoadDefaultMaps();
        LoadCustomMaps();
        LoadWorkshopMaps();

        // Default maps keep their resource order and custom maps are not sorted, while workshop
        // maps are sorted by natural name so "map 9" comes before "map 10".
        return defaultMaps.Concat(customMaps.Values).Concat(workshopMaps.Values.OrderBy(data => data.filename, new NaturalStringComparer())).ToList();
    }

    public void LoadAllSaves()
    {
        // LoadSaves runs on a thread-pool task; the first callback raises onSavesLoaded with saves
        // ordered by last write time, newest first, and the second logs the failure.
        Task.Run(LoadSaves, cancellationToken)
                .Await(() => onSavesLoaded?.Invoke(saves.Values.OrderByDescending(save => save.lastEdited).ToList()),
                    (e) => Logger.Error("Load saves was cancelled by game quitout", Logger.Category.FileReading, e));
    }

    public void LoadAllScenarios()
    {
        // Default scenarios load on the calling thread before the task starts, so the result list
        // can place them first.
        LoadDefaultScenarios();

        Task.Run(LoadScenarios, cancellationToken)
                .Await(() => onScenariosLoaded?.Invoke(defaultScenarios.Concat(customScenarios.Values.OrderBy(data => data.filename, new NaturalStringComparer())).Concat(workshopScenarios.Values.OrderBy(data => data.filename, new NaturalStringComparer())).ToList()),
                    (e) => Logger.Error("Load scenarios was cancelled by game quitout", Logger.Category.FileReading, e));
    }

    private void LoadScenarios()
    {
        // Loose scenario files are moved into folders before the scan so they are picked up in the
        // same pass.
        MoveSoloFilesToFolders();
        LoadCustomScenarios();
        LoadWorkshopScenarios();
    }

    private void LoadDefaultMaps()
    {
        // Built-in lists are loaded once and then reused. Custom and workshop dictionaries are
        // cleared and filled again on each call.
        if (defaultMaps.Count > 0) { return; }

        // Each asset's data is copied into a new Premade collection holding only its texture and
        // name.
        defaultMaps = Resources.LoadAll<SO_CommonDataObject>("DefaultMaps")
            .Select(so => new DataCollection(so.dataCollection.mapTexture, so.dataCollection.filename, DataSource.Premade))
            .ToList();
    }

    private void LoadCustomMaps()
    {
        customMaps.Clear();
        foreach (string path in Directory.GetFiles(Constants.MAP_PATH, "*.png"))
        {
            DataCollection collection = loader.LoadMap(path);
            // Maps rejected by the loader for their size come back null and are left out; keys are
            // full paths, so two files never collide.
            if (collection != null) { customMaps.Add(path, collection); }
        }
    }

    private void LoadWorkshopMaps()
    {
        workshopMaps.Clear();
        foreach (var path in SteamWorkshop.GetDownloadedItemPaths(DataType.Map))
        {
            DataCollection collection = loader.LoadMap(path);
            if (collection == null) { continue; }

            try
            {
                // The workshop item id is the name of the folder holding the PNG, e.g.
                // ".../123456/map.png" gives 123456; a non-numeric name is logged and the map is
                // still added without an id.
                collection.workshopItemId = Convert.ToUInt64(Path.GetFileName(Path.GetDirectoryName(path)));
            }
            catch (Exception e)
            {
                Logger.Error("failed to get directory name for workshop map", Logger.Category.FileReading, e);
            }

            collection.dataSource = DataSource.Workshop;
            workshopMaps.Add(path, collection);
        }
    }

    private void LoadDefaultScenarios()
    {
        if (defaultScenarios.Count > 0) { return; }

        var scenarioPackage = Resources.Load<SO_ScenarioPackage>("Scenarios/Default Scenario Package");

        foreach (var group in scenarioPackage.scenarioGroups)
        {
            foreach (var scenario in group.scenarios)
            {
                // Packaged scenarios are parsed from TextAsset JSON and pass through the same
                // post-load call as files read from disk.
                var gameData = JsonUtility.FromJson<GameData>(scenario.scenario.text);

                gameData.ApplyDifferencesFromOlderVersions();

                gameData.ApplyChineseLoc();
                
                DataCollection collection = new DataCollection(gameData, scenario.name, DataSource.Premade, DataType.Scenario);
                collection.group = group.groupName;

                if (scenario.flags != null)
                {
                    collection.defaultFlagCanvas = scenario.flags;
                }

                defaultScenarios.Add(collection);
            }
        }
    }

    private void LoadSaves()
    {
        saves.Clear();
        foreach (string path in Directory.GetDirectories(Constants.SAVE_PATH))
        {
            // Cancellation is checked once per folder, so a quit stops loading between files; the
            // thrown exception ends the task and reaches the error callback.
            cancellationToken.ThrowIfCancellationRequested();

            DataCollection collection = loader.LoadSave(path);
            // A save is listed only if it loaded and its version is one of the compatible
            // versions.
            if (collection != null && combatableVersions.Contains(collection.gameData.version)) { saves.Add(path, collection); }
        }
    }
    private void LoadCustomScenarios()
    {
        customScenarios.Clear();
        foreach (string path in Directory.GetDirectories(Constants.SCENARIO_PATH))
        {
            cancellationToken.ThrowIfCancellationRequested();

            DataCollection collection = loader.LoadScenario(path);
            if (collection != null && combatableVersions.Contains(collection.gameData.version)) { customScenarios.Add(path, collection); }
        }
    }
    private void LoadWorkshopScenarios()
    {
        workshopScenarios.Clear();
        foreach (string path in SteamWorkshop.GetDownloadedItemPaths(DataType.Scenario))
        {
            cancellationToken.ThrowIfCancellationRequested();

            DataCollection collection = loader.LoadScenario(path);
            if (collection == null) { continue; }
            if (!combatableVersions.Contains(collection.gameData.version)) { continue; }

            // Workshop scenario ids come from the last segment of the item path, e.g. ".../123456"
            // gives 123456.
            collection.workshopItemId = Convert.ToUInt64(Path.GetFileNameWithoutExtension(path));
            collection.dataSource = DataSource.Workshop;
            workshopScenarios.Add(path, collection);
        }
    }

    private void MoveSoloFilesToFolders()
    {
        foreach (string path in Directory.GetFiles(Constants.SCENARIO_PATH, "*.aoc"))
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // Each transfer is caught on its own, so one failing file is logged and the
                // remaining files are still moved.
                loader.TransferScenarioFileToFolder(path);
            }
            catch (Exception e)
            {
                Logger.Error("Scenario transfer to folder failed", Logger.Category.FileReading, e);
            }
        }
    }

    public bool DeleteSaveOrScenario(DataCollection collection, bool isScenario)
    {
        // Reports the result to the player through a localized alert that names the file, then
        // returns the same result to the caller.
        bool successful = loader.Delete(collection, isScenario);

        if (successful)
        {
            MySingleton<ModalAlertPanel>.Instance.Show(LocalizationSystem.Localize("deletion_successful"), LocalizationSystem.Localize("file_deleted", new object[] { collection.filename }), false, 2f);
        }
        else
        {
            MySingleton<ModalAlertPanel>.Instance.Show(LocalizationSystem.Localize("deletion_failed"), LocalizationSystem.Localize("file_deletion_failed", new object[] { collection.filename }), true, 2f);
        }

        return successful;
    }
}
