// Stand-in for the NJG localization plug-in (global namespace): a table of keys with one column
// per language, read on first use from Assets/Resources/Localization.txt (Application.dataPath).
// The file is CSV: the first row is "KEY,<language>,<language>..." (language names as Unity's
// SystemLanguage names them, e.g. Chinese, English, Korean), then one "key,text,text..." row per
// key; fields may be quoted ("" for a quote) and "\n" in a text stands for a line break.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class NJGLocalization
{
    private static Dictionary<string, string[]> table;
    private static string current;
    private static int column;

    /// <summary>
    /// Every row of the table by key; the "KEY" row holds the language names.
    /// </summary>
    public static Dictionary<string, string[]> dictionary
    {
        get
        {
            Load();
            return table;
        }
        set
        {
            table = value ?? new Dictionary<string, string[]>();
            Select(current);
        }
    }

    /// <summary>
    /// The language texts come from. A name the table lacks falls back to its first column.
    /// </summary>
    public static string language
    {
        get
        {
            Load();
            return current;
        }
        set
        {
            Load();
            Select(value);
        }
    }

    /// <summary>
    /// The text for key in the current language; the key itself when there is none.
    /// </summary>
    public static string Get(string key)
    {
        Load();
        string[] row;
        if (key == null || !table.TryGetValue(key, out row))
            return key;
        if (column < row.Length && !string.IsNullOrEmpty(row[column]))
            return row[column];
        return key;
    }

    /// <summary>
    /// Get wrapped in NGUI's bold markup.
    /// </summary>
    public static string GetBold(string key)
    {
        return "[b]" + Get(key) + "[/b]";
    }

    private static void Select(string lang)
    {
        string[] names;
        column = 0;
        if (table != null && table.TryGetValue("KEY", out names))
        {
            int i = lang == null ? -1 : System.Array.IndexOf(names, lang);
            if (i >= 0)
                column = i;
            if (lang == null && names.Length > 0)
                lang = names[0];
        }
        current = lang;
    }

    private static void Load()
    {
        if (table != null)
            return;
        table = new Dictionary<string, string[]>();
        string path = Application.dataPath + "/Resources/Localization.txt";
        if (File.Exists(path))
        {
            foreach (List<string> fields in ReadCsv(File.ReadAllText(path, Encoding.UTF8)))
            {
                string key = fields[0].Trim();
                if (key.Length == 0)
                    continue;
                string[] values = new string[fields.Count - 1];
                for (int i = 1; i < fields.Count; i++)
                    values[i - 1] = fields[i].Replace("\\n", "\n");
                table[key] = values;
            }
        }
        Select(current);
    }

    private static IEnumerable<List<string>> ReadCsv(string text)
    {
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
        for (; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                row.Add(field.ToString());
                field.Length = 0;
                if (row.Count > 1 || row[0].Length > 0)
                    yield return row;
                row = new List<string>();
            }
            else
            {
                field.Append(c);
            }
        }
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            yield return row;
        }
    }
}

/// <summary>
/// Stand-in for NJG's label localizer: on enable it puts the text for key on the UILabel of its
/// object.
/// </summary>
public class UINJGLocalize : MonoBehaviour
{
    public string key;

    private void OnEnable()
    {
        if (string.IsNullOrEmpty(key))
            return;
        UILabel label = GetComponent<UILabel>();
        if (label != null)
            label.text = NJGLocalization.Get(key);
    }
}
