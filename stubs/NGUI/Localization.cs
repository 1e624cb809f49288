// Stand-in for NGUI's Localization: the key/value table of each language, read once from the CSV text asset
// Resources/Localization (header "KEY,Language1,Language2…"; quoted fields may hold commas, "" and new lines; \n means a new line).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    private static string[] languages;
    private static Dictionary<string, string[]> table;
    private static int column;

    /// <summary>The languages the table holds, in its column order.</summary>
    public static string[] knownLanguages { get { Load(); return (string[])languages.Clone(); } }

    /// <summary>The current language; the first one by default. Setting one the table lacks is ignored.</summary>
    public static string language
    {
        get { Load(); return languages.Length > 0 ? languages[column] : string.Empty; }
        set
        {
            Load();
            int i = System.Array.IndexOf(languages, value);
            if (i >= 0) column = i;
        }
    }

    /// <summary>The key's value in the current language (in the first language when that cell is empty),
    /// or the key itself when the table lacks it.</summary>
    public static string Get(string key, bool warnIfMissing = true)
    {
        Load();
        if (key == null || !table.TryGetValue(key, out string[] values)) return key;
        if (!string.IsNullOrEmpty(values[column])) return values[column];
        return !string.IsNullOrEmpty(values[0]) ? values[0] : key;
    }

    private static void Load()
    {
        if (table != null) return;
        languages = new string[0];
        table = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null)
        {
            Debug.LogWarning("Localization: no Resources/Localization table");
            return;
        }
        List<List<string>> rows = ParseCsv(asset.text);
        if (rows.Count == 0 || rows[0].Count < 2) return;
        languages = rows[0].GetRange(1, rows[0].Count - 1).ConvertAll(s => s.Trim()).ToArray();
        for (int r = 1; r < rows.Count; r++)
        {
            List<string> row = rows[r];
            if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
            string[] values = new string[languages.Length];
            for (int c = 0; c < values.Length && c + 1 < row.Count; c++) values[c] = row[c + 1].Replace("\\n", "\n");
            table[row[0]] = values;
        }
    }

    private static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch != '"') field.Append(ch);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
            }
            else if (ch == '"') quoted = true;
            else if (ch == ',') { row.Add(field.ToString()); field.Clear(); }
            else if (ch == '\n' || ch == '\r')
            {
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(field.ToString());
                field.Clear();
                if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
                row = new List<string>();
            }
            else field.Append(ch);
        }
        row.Add(field.ToString());
        if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
        return rows;
    }
}
