/*
 * Reads and writes game files under three root folders: a save lives at <folder>/Save.aoc, a
 * scenario at <name>/<name>.aoc, and a map is a PNG image. Loads go through LoadFile to parse JSON
 * into GameData, then wrap it in a DataCollection with its folder, name and last write time. They
 * return null when a file is missing, unreadable or unusable, and callers skip it. Save writes the
 * JSON plus, when flags exist, a flags.png canvas and, for scenarios, a flagNames.txt listing.
 * Delete removes the whole folder, and TransferScenarioFileToFolder turns a loose scenario file
 * into the folder layout.
 */
using System;
using System.IO;
using UnityEngine;

public class FileDataHandler
{
    /// <summary>
    /// Root folders; names taken from collections are combined under these to build every path.
    /// </summary>
    string dataSavePath = "";
    string dataScenarioPath = "";
    string dataMapPath = "";

    public FileDataHandler(string dataSavePath, string dataScenarioPath, string dataMapPath)
    {
        this.dataSavePath = dataSavePath;
        this.dataScenarioPath = dataScenarioPath;
        this.dataMapPath = dataMapPath;
    }

    public bool DoesCustomFileExist(string filename, bool isScenario)
    {
        // Mirrors the layout Save writes, so a name checked here is the same file Save would
        // overwrite.
        var fullPath = isScenario ? Path.Combine(dataScenarioPath, filename, filename + ".aoc") : Path.Combine(dataSavePath, filename, "Save.aoc");
        return File.Exists(fullPath);
    }
    
    public bool DoesCustomMapExist(string filename)
    {
        return File.Exists(Path.Combine(dataMapPath, filename + ".png"));
    }

    public DataCollection LoadMap(string filePath)
    {
        // LoadImage resizes the 1x1 placeholder texture to the image's real size, so the checks
        // below see true dimensions.
        byte[] fileData = File.ReadAllBytes(filePath);
        var mapTexture = new Texture2D(1, 1);
        mapTexture.LoadImage(fileData);
        // Maps over 4,000,000 pixels, such as 2001x2000, or under 50 pixels on either side are
        // rejected and their texture destroyed. The caller gets null and skips the file.
        if (mapTexture.width * mapTexture.height > 4000000 || mapTexture.width < 50 || mapTexture.height < 50) { UnityEngine.Object.Destroy(mapTexture); return null; }
        // Point filtering keeps pixel colors unblended when the map texture is scaled.
        mapTexture.filterMode = FilterMode.Point;

        DataCollection collection = new DataCollection(mapTexture, Path.GetFileNameWithoutExtension(filePath), DataSource.Custom);

        FileInfo fileInfo = new FileInfo(filePath);
        collection.lastEdited = fileInfo.LastWriteTime;
        return collection;
    }

    public DataCollection LoadSave(string folderPath)
    {
        string filePath = Path.Combine(folderPath, "Save.aoc");
        var gameData = LoadFile(filePath);
        if (gameData == null) { return null; }

        // A save's display name and filename are both its folder name.
        DataCollection collection = new DataCollection(gameData, Path.GetFileName(folderPath), DataSource.Custom, DataType.Save) { folderPath = folderPath };

        FileInfo fileInfo = new FileInfo(filePath);
        collection.filename = Path.GetFileName(folderPath);
        collection.lastEdited = fileInfo.LastWriteTime;

        return collection;
    }

    public DataCollection LoadScenario(string folderPath)
    {
        // Only the first .aoc file returned for the folder is read; any others are ignored.
        string[] filePaths = Directory.GetFiles(folderPath, "*.aoc");
        if (filePaths.Length < 1) { return null; }

        string filePath = filePaths[0];
        var gameData = LoadFile(filePath);
        if (gameData == null) { return null; }

        DataCollection collection = new DataCollection(gameData, Path.GetFileName(folderPath), DataSource.Custom, DataType.Scenario) { folderPath = folderPath };

        FileInfo fileInfo = new FileInfo(filePath);
        // Unlike saves, a scenario's filename is the .aoc file name without extension, which may
        // differ from its folder name.
        collection.filename = Path.GetFileNameWithoutExtension(filePath);
        collection.lastEdited = fileInfo.LastWriteTime;

        return collection;
    }

    public Texture2D LoadFlagCanvasTexture(DataCollection collection)
    {
        // Premade collections carry their flag texture in memory; custom ones read flags.png from
        // their folder and get null if it is absent.
        if (collection.dataSource == DataSource.Premade) { return collection.defaultFlagCanvas; }

        string path = Path.Combine(collection.folderPath, "flags.png");

        if (!File.Exists(path)) { return null; }

        byte[] fileData = File.ReadAllBytes(path);
        var tex = new Texture2D(1, 1);
        tex.LoadImage(fileData);

        return tex;
    }

    public GameData LoadFile(string filePath)
    {
        GameData loadedData = null;

        if (File.Exists(filePath))
        {
            // Any exception while reading, parsing or adjusting the data is logged, and the method
            // returns null instead of throwing.
            try
            {
                string dataToLoad = "";
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        dataToLoad = reader.ReadToEnd();
                    }
                }

                loadedData = JsonUtility.FromJson<GameData>(dataToLoad);

                loadedData.ApplyDifferencesFromOlderVersions();
            }
            catch (Exception e)
            {
                Logger.Warning($"Error occured when trying to load data from file: {filePath}\n{e}", Logger.Category.FileReading);

                Debug.LogException(e);
            }
        }

        return loadedData;
    }

    public bool Save(DataCollection collection, bool scenario)
    {
        // The filename names the folder and, for scenarios, the file too, so a blank one is
        // refused before anything is written.
        if (string.IsNullOrWhiteSpace(collection.filename))
        {
            Debug.LogException(new Exception($"I/O: Tried to save without a profileId"));
            return false;
        }
        string fullPath;
        if (scenario)
        {
            fullPath = Path.Combine(dataScenarioPath, collection.filename, collection.filename + ".aoc");
        }
        else
        {
            fullPath = Path.Combine(dataSavePath, collection.filename, "Save.aoc");
        }

        try
        {
            // The folder is created first so the FileStream below can open inside a new save or
            // scenario folder.
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

            string dataToStore = JsonUtility.ToJson(collection.gameData);

            // FileMode.Create truncates an existing file, so saving under the same name overwrites
            // the previous data.
            using (FileStream stream = new FileStream(fullPath, FileMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(dataToStore);
                }
            }

            // The flag canvas and name list are written only when the collection has flags.
            if (collection.flags.Count > 0)
            {
                byte[] bytes = collection.GetFlagBigTexture().EncodeToPNG();
                File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(fullPath), "flags.png"), bytes);

                if (scenario)
                {
                    string flagNamesTxt = "This file includes all nations with flags. They follow the same order as the saved flag canvas, in columns of 10, from bottom to top.\n" +
                        "This file is useful for editing flags in outside programs.\n" +
                        "This file is not required for the scenario to work! You don't need to share this if sharing files manually.\n\n";

                    for (int i = 0; i < collection.flagNames.Count; i++)
                    {
                        flagNamesTxt += $"{i + 1}. {collection.flagNames[i]}\n";
                        // A blank line follows every full column; with a column size of 10, i = 9
                        // adds the break after entry 10, then after entry 20.
                        if ((i + 1) % Constants.FLAGS_IN_FILE_COLUMN == 0)
                        {
                            flagNamesTxt += "\n";
                        }
                    }

                    using FileStream stream = new FileStream(Path.Combine(Path.GetDirectoryName(fullPath), "flagNames.txt"), FileMode.Create);
                    using StreamWriter writer = new StreamWriter(stream);
                    writer.Write(flagNamesTxt);
                }
            }

            Debug.Log("I/O: File saved to " + fullPath);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("I/O: Error occured when trying to save data to file: " + fullPath);
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Delete files. Allow scenario deletion.
    /// </summary>
    public bool Delete(DataCollection collection, bool scenario)
    {
        // Only a null filename is rejected here, unlike Save, which also refuses blank ones.
        if (collection.filename == null) { return false; }
        string filePath = "";

        try
        {
            if (scenario)
            {
                filePath = Path.Combine(dataScenarioPath, collection.filename, collection.filename + ".aoc");

                // The main .aoc file must exist before the containing folder is deleted
                // recursively, which also removes flags.png and flagNames.txt.
                if (File.Exists(filePath))
                {
                    Directory.Delete(Path.GetDirectoryName(filePath), true);
                    return true;
                }
                else
                {
                    Debug.LogException(new Exception("I/O: Found no scenario to delete"));
                    return false;
                }
            }
            else
            {
                // Saves are located by the fixed Save.aoc name inside a folder named after the
                // collection.
                filePath = Path.Combine(dataSavePath, collection.filename, "Save.aoc");
                
                if (File.Exists(filePath))
                {
                    Directory.Delete(Path.GetDirectoryName(filePath), true);
                    return true;
                }
                else
                {
                    Debug.LogException(new Exception("I/O: Found no savefile to delete"));
                    return false;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("I/O: Failed to delete save/scenario file: " + filePath);
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Move scenario from a *.aoc file to a folder.
    /// </summary>
    internal void TransferScenarioFileToFolder(string oldFilePath)
    {
        // TrimEnd removes trailing dots left after the extension is stripped, e.g. "map..aoc"
        // gives "map." and then "map".
        string newFolderName = Path.GetFileNameWithoutExtension(oldFilePath).TrimEnd('.');
        string newFolderPath = Path.Combine(dataScenarioPath, newFolderName);
        string newFilePath = Path.Combine(newFolderPath, newFolderName + ".aoc");

        // If a folder of that name already exists, the loose file is deleted rather than moved, so
        // the folder's content is kept.
        if (!Directory.Exists(newFolderPath))
        {
            Directory.CreateDirectory(newFolderPath);
            File.Move(oldFilePath, newFilePath);
        }
        else
        {
            File.Delete(oldFilePath);
        }
    }
}
