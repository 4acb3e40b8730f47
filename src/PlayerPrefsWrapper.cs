using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PlayerPrefsWrapper
{
    private static string s_listSeparator = "\n";

    public static bool Exists(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetString(key) == "1";
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetString(key, value ? "1" : "0");
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static List<string> GetStringList(string key)
    {
        string str = GetString(key);
        return string.IsNullOrEmpty(str) ? new List<string>() : str.Split(new[] { s_listSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    public static void SetStringList(string key, List<string> list)
    {
        if (list == null)
            return;

        StringBuilder strings = new StringBuilder();

        foreach (string str in list)
        {
            strings.Append(str).Append(s_listSeparator);
        }

        SetString(key, strings.ToString());
    }

    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
    }
}
