// Stands in for Unity's engine: PlayerPrefs, kept as key=value lines in PlayerPrefs.txt in the working
// directory, read on first use and written back on every change.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class PlayerPrefs
{
    const string Path = "PlayerPrefs.txt";
    static Dictionary<string, string> values;

    static Dictionary<string, string> Values
    {
        get
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                foreach (string line in File.Exists(Path) ? File.ReadAllLines(Path) : new string[0])
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                    {
                        values[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                }
            }
            return values;
        }
    }

    /// <summary>
    /// Ints are stored as text, so a number saved with SetString reads back here, whereas Unity
    /// keeps ints and strings apart.
    /// </summary>
    public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int n) ? n : 0;

    public static void SetInt(string key, int value) => SetString(key, value.ToString());

    public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";

    public static void SetString(string key, string value)
    {
        Values[key] = value;
        Save();
    }

    public static void DeleteAll()
    {
        Values.Clear();
        Save();
    }

    static void Save() => File.WriteAllLines(Path, values.Select(p => p.Key + "=" + p.Value));
}
