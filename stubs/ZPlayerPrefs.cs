// Stand-in for the ZPlayerPrefs package, which encrypts what it keeps: here it keeps it plainly
// in PlayerPrefs.
using UnityEngine;

public static class ZPlayerPrefs
{
    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int GetInt(string key, int defaultValue, bool isDecrypt)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
