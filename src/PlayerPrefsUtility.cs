using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps a whole list in PlayerPrefs under exactly the given key, as JSON text.
/// </summary>
public static class PlayerPrefsUtility
{
    /// <summary>
    /// A missing or unreadable key gives an empty list.
    /// </summary>
    public static List<T> LoadList<T>(string key)
    {
        string json = PlayerPrefs.GetString(key, "");
        if (string.IsNullOrEmpty(json))
        {
            return new List<T>();
        }
        try
        {
            return JsonSerializer.Deserialize<List<T>>(json) ?? new List<T>();
        }
        catch (JsonException)
        {
            return new List<T>();
        }
    }

    public static void SaveList<T>(string key, List<T> list)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(list ?? new List<T>()));
        PlayerPrefs.Save();
    }
}
