using UnityEngine;

/// <summary>
/// Flags kept across runs in PlayerPrefs ("True"/"False").
/// </summary>
public static class SaveData
{
    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue ? "True" : "False") == "True";
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetString(key, value ? "True" : "False");
        PlayerPrefs.Save();
    }
}
