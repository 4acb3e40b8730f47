/*
 * Thin static layer over Unity PlayerPrefs that adds booleans stored as strings and newline-joined
 * string lists on top of direct string and int access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PlayerPrefsWrapper
{
    /// <summary>
    /// Lists are stored as one string, with this separator after every item including the last.
    /// </summary>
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
        // True only for "1"; a missing key yields PlayerPrefs' empty default and so reads as
        // false.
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
        string value = GetString(key);
        // RemoveEmptyEntries drops blank items and the trailing separator. For example
        // ["a","","b"] is stored as a\n\nb\n and read back as ["a","b"], and an item that contains
        // a newline comes back split in two.
        return string.IsNullOrEmpty(value) ? new List<string>() : value.Split(new[] { s_listSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    public static void SetStringList(string key, List<string> list)
    {
        // A null list leaves the stored value unchanged, while an empty list stores an empty
        // string that reads back as an empty list.
        if (list == null)
            return;

        StringBuilder builder = new StringBuilder();

        foreach (string item in list)
        {
            builder.Append(item).Append(s_listSeparator);
        }

        SetString(key, builder.ToString());
    }

    public static void Clear()
    {
        // Removes every PlayerPrefs key of the application, not only those written through this
        // class.
        PlayerPrefs.DeleteAll();
    }
}
