/*
 * Persistent singleton holding the data collection chosen for play and a FileDataHandler built in
 * Awake. Flags are read from one canvas texture laid out in columns of FLAGS_IN_FILE_COLUMN flags,
 * then sliced into separate textures stored on the collection. SaveGame calls SaveData on the Map,
 * Events and HistoryLogManager singletons, replaces gameData with DeepCopy's result and passes the
 * collection to the handler, reporting the outcome in an alert.
 */
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;

public class PersistentDataManager : MySingletonPersistent<PersistentDataManager>
{
    DataCollection dataCollection;
    FileDataHandler dataHandler;

    public override void Awake()
    {
        base.Awake();

        dataHandler = new FileDataHandler(Constants.SAVE_PATH, Constants.SCENARIO_PATH, Constants.MAP_PATH);
    }
    #region Flags

    public void LoadFlagsForCollection(DataCollection collection)
    {
        // Map collections and games older than 4.0.0 have no flag canvas, so flags stay unset.
        if (collection.dataType == DataType.Map || !collection.gameData.IsVersionOrNewerThan("4.0.0"))
        {
            return;
        }

        Texture2D loadedFlagsTexture = dataHandler.LoadFlagCanvasTexture(collection);
        // A missing texture leaves collection.flags as it was.
        if (loadedFlagsTexture != null)
        {
            ParseFlags(collection, loadedFlagsTexture);
        }
    }

    public void ParseFlags(DataCollection collection, Texture2D flagCanvas)
    {
        // Only nations with flagId above 0 count toward the number of slots.
        int nationCount = collection.gameData.nations.Where(nation => nation.flagId > 0).Count();

        // The canvas must match exactly: as many columns as needed, each FLAGS_IN_FILE_COLUMN
        // flags tall, or shorter when there are fewer nations. If FLAGS_IN_FILE_COLUMN were 10, 25
        // nations would need 3 flags wide by 10 tall. A mismatch returns and leaves
        // collection.flags untouched.
        if (flagCanvas.width != Mathf.CeilToInt((float)nationCount / Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_WIDTH || flagCanvas.height != (nationCount < Constants.FLAGS_IN_FILE_COLUMN ? nationCount : Constants.FLAGS_IN_FILE_COLUMN) * Constants.FLAG_HEIGHT)
        {
            return;
        }

        collection.flags = new System.Collections.Generic.List<Texture2D>();

        for (int i = 0; i < nationCount; i++)
        {
            // Index i runs down each column first, and GetPixels counts y from the bottom edge;
            // with a column of 10, index 13 reads column 1, row 3 from the bottom.
            int startX = i / Constants.FLAGS_IN_FILE_COLUMN * Constants.FLAG_WIDTH;
            int startY = i % Constants.FLAGS_IN_FILE_COLUMN * Constants.FLAG_HEIGHT;
            Color[] pixels = flagCanvas.GetPixels(startX, startY, Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);

            Texture2D flag = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT)
            {
                filterMode = FilterMode.Point
            };
            flag.SetPixels(pixels);
            flag.Apply();

            collection.flags.Add(flag);
        }
    }
    #endregion

    public void SetCollectionToBePlayed(DataCollection collection)
    {
        dataCollection = collection;
    }

    public void ClearAnyData()
    {
        dataCollection = null;
    }

    public bool IsThereAnyData()
    {
        return dataCollection != null;
    }

    public DataCollection GetDataCollection()
    {
        if (dataCollection == null)
        {
            // Logs but still returns null, so callers must check IsThereAnyData or handle null.
            Debug.LogError("No currently loaded data available");
        }

        return dataCollection;
    }
    
    public void SetFilename(string filename)
    {
        if (dataCollection == null)
        {
            Debug.LogError("You have no saveData created/loaded");
            return;
        }

        dataCollection.filename = filename;
    }
    
    public void SaveGame(bool isScenario)
    {
        // A filename must first be set through SetFilename; whitespace-only names count as
        // missing.
        if (dataCollection == null || string.IsNullOrWhiteSpace(dataCollection.filename))
        {
            Debug.LogError("No data was found. A new game needs to be started before data can be saved.");
            return;
        }

        if (dataCollection.gameData == null)
        {
            dataCollection.gameData = new GameData();
        }
        // The copy below runs after all three calls, so it holds what they wrote.
        MySingleton<Map>.Instance.SaveData(dataCollection.gameData);
        MySingleton<Events>.Instance.SaveData(dataCollection);
        MySingleton<HistoryLogManager>.Instance.SaveData(dataCollection.gameData, isScenario);

        //these should be copies, not references.
        dataCollection.gameData = dataCollection.gameData.DeepCopy();

        if (dataHandler.Save(dataCollection, isScenario))
        {
            MySingleton<ModalAlertPanel>.Instance.Show(LocalizationSystem.Localize("save_successful"), LocalizationSystem.Localize("file_saved", dataCollection.filename), false, 2);
        }
        else
        {
            MySingleton<ModalAlertPanel>.Instance.Show(LocalizationSystem.Localize("save_failed"), LocalizationSystem.Localize("error_occured"), true, 2);
        }
    }

    public bool DoesCustomFileExist(string filename, bool isScenario)
    {
        return dataHandler.DoesCustomFileExist(filename, isScenario);
    }

    public bool DoesCustomMapExist(string filename)
    {
        return dataHandler.DoesCustomMapExist(filename);
    }
}
