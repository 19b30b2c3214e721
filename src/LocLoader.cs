using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Reads two tab-separated text resources. Row 0 of loc_txt is the header, and column 0 of every
/// row is the key.
/// </summary>
public class LocLoader
{
    private char lineSeparator = '\n';
    private char fieldSeparator = '\t';

    private TextAsset csvFile;
    private TextAsset nationCsvFile;

    public void LoadCSV()
    {
        this.csvFile = Resources.Load<TextAsset>("loc_txt");
        this.nationCsvFile = Resources.Load<TextAsset>("nation_loc_txt");
    }

    public Dictionary<string, string> GetDictionaryValues(string attribteId)
    {
        var dictionary = new Dictionary<string, string>();
        var lines = this.csvFile.text.Split(lineSeparator);
        var nationLines = this.nationCsvFile.text.Split(lineSeparator);
        // Nation rows follow the main rows, and the nation file's first row is read as data. On a
        // duplicate key the first row seen wins.
        lines = lines.Concat(nationLines).ToArray();
        var header = lines[0].Split(fieldSeparator);
        var columnIndex = -1;
        for (int i = 0; i < header.Length; i++)
        {
            // Matching is by substring, and the first header cell containing the code is used.
            if (header[i].Contains(attribteId))
            {
                columnIndex = i;
                break;
            }
        }

        for (int i = 1; i < lines.Length; i++)
        {
            var fields = lines[i].Split(fieldSeparator);

            // Rows too short to reach the column are skipped.
            if (fields.Length > columnIndex)
            {
                var key = fields[0];

                if (!dictionary.ContainsKey(key))
                {
                    string value = GetTextFromField(fields[columnIndex]); //Select text
                    // Falls back to the second column.
                    if (string.IsNullOrEmpty(value)) value = GetTextFromField(fields[1]); //If missing or empty, try change to English language value
                    dictionary.Add(key, value);
                }
            }
        }

        return dictionary;
    }

    private string GetTextFromField(string field)
    {
        // Turns literal \n into line breaks. Trims trailing whitespace, which includes a \r from
        // CRLF line ends. Then drops the surrounding quotes and turns doubled quotes into one.
        var txt = field.Replace("\\n", "\n").TrimEnd();
        if (txt.Length > 0 && txt[0] == '"')
        {
            txt = txt.Substring(1, txt.Length - 2);
        }
        return txt.Replace("\"\"", "\"");
    }
}
