// Stand-in for Unity's PlayerPrefs (UnityEngine): keys and values kept in
// <persistentDataPath>/PlayerPrefs.json, read on first use and written on every change and Save.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// File layout: {"key": 1, "key2": 0.5, "key3": "text"} where an int is written as a JSON
    /// integer, a float always with a decimal point or exponent, and a string as a JSON string.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        public static bool HasKey(string key)
        {
            // The lock lets these calls come from any thread; Unity's PlayerPrefs may only be
            // called from the main thread.
            lock (gate)
            {
                return Values().ContainsKey(key);
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
            {
                object v;
                return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate)
            {
                object v;
                return Values().TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                object v;
                return Values().TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static void Save()
        {
            lock (gate)
            {
                Values();
                Write();
            }
        }

        private static void Set(string key, object value)
        {
            lock (gate)
            {
                Values()[key] = value;
                // Unlike Unity, which writes changed prefs to disk only on Save or when the
                // application quits, every Set here rewrites the whole file at once.
                Write();
            }
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        }

        // Loads the file when first used, or again when persistentDataPath has moved.
        private static Dictionary<string, object> Values()
        {
            string file = FilePath();
            if (values != null && loadedFrom == file)
            {
                return values;
            }

            values = new Dictionary<string, object>();
            loadedFrom = file;
            if (!File.Exists(file))
            {
                return values;
            }

            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        if (p.Value.ValueKind == JsonValueKind.String)
                        {
                            values[p.Name] = p.Value.GetString();
                        }
                        else if (p.Value.ValueKind == JsonValueKind.Number)
                        {
                            string raw = p.Value.GetRawText();
                            int i;
                            if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                            {
                                values[p.Name] = i;
                            }
                            else
                            {
                                values[p.Name] = (float)p.Value.GetDouble();
                            }
                        }
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: " + file + " is not readable, starting empty: " + e.Message);
            }
            return values;
        }

        private static void Write()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> pair in values)
                    {
                        if (pair.Value is int)
                        {
                            w.WriteNumber(pair.Key, (int)pair.Value);
                        }
                        else if (pair.Value is float)
                        {
                            // "R" keeps the exact float; a decimal point marks it as a float.
                            // JSON has no NaN or infinity; those are kept as 0.
                            float f = (float)pair.Value;
                            string text = float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0";
                            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
                            {
                                text += ".0";
                            }
                            w.WritePropertyName(pair.Key);
                            w.WriteRawValue(text);
                        }
                        else
                        {
                            w.WriteString(pair.Key, (string)pair.Value);
                        }
                    }
                    w.WriteEndObject();
                }
                string tmp = loadedFrom + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, loadedFrom, true);
            }
        }
    }
}
