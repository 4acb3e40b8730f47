/*
 * Wraps each stored setting as a static property that is read and written through
 * PlayerPrefsWrapper, some with defaults or with values made on first read. Four values (the
 * first-launch date, the two opened-bonus lists and NoAds) are also written to a dictionary file
 * under the saves folder on every set. SetPrefsFromSettings copies that dictionary back into the
 * prefs. The dictionary is cached and reloaded only when the saves path changes, and it is rebuilt
 * from the prefs when the file is missing. Filter changes and unlocked-image changes raise events.
 */
using System;
using System.Collections.Generic;
using Serialization;
using UnityEngine;

// The persisted settings, kept in PlayerPrefs through PlayerPrefsWrapper. The values that travel to
// the cloud are mirrored in LocalSettings, stored in SavesPath/settings.sav.
public static class AppData
{
    private const string SettingsFile = "settings.sav";
    private const string DateOnFirstLauchKey = "dateOnFirstLauch";
    private const string OpenedBonusesKey = "openedBonuses";
    private const string OpenedBonusPicturesKey = "openedBonusPictures";
    private const string NoAdsKey = "hasSaleSubcription";

    /// <summary>
    /// Cache of the settings file and the path it was loaded from; a different SavesPath forces a
    /// reload.
    /// </summary>
    private static Dictionary<string, string> s_localSettings;
    private static string s_localSettingsPath;
    /// <summary>
    /// Computed once per run: the first read also stores the current version, so later reads in the
    /// same run keep returning the first answer.
    /// </summary>
    private static bool? s_firstLaunchInNewVersion;

    /// <summary>
    /// Raised by SetFilter only when a filter's stored value really changes.
    /// </summary>
    public static event Action ChangePopupState;
    public static event Action UnlockedImagesChanged;

    public static bool HideCompleted
    {
        get { return PlayerPrefsWrapper.GetBool("hideCompleted"); }
        set { SetFilter("hideCompleted", value); }
    }

    public static bool Hide3D
    {
        get { return PlayerPrefsWrapper.GetBool("hide3D"); }
        set { SetFilter("hide3D", value); }
    }

    /// <summary>
    /// The getter hands back a list; changing it stores nothing until the list is assigned back,
    /// which raises UnlockedImagesChanged.
    /// </summary>
    public static List<string> UnlockedImages
    {
        get { return PlayerPrefsWrapper.GetStringList("unlockedImages"); }
        set
        {
            PlayerPrefsWrapper.SetStringList("unlockedImages", value);
            UnlockedImagesChanged.SafeInvoke();
        }
    }

    // Entries are "pack", or "pack#" for a pack opened through a single picture.
    public static List<string> OpenedBonuses
    {
        get { return PlayerPrefsWrapper.GetStringList(OpenedBonusesKey); }
        set { SetSyncedList(OpenedBonusesKey, value); }
    }

    public static List<string> OpenedBonusPictures
    {
        get { return PlayerPrefsWrapper.GetStringList(OpenedBonusPicturesKey); }
        set { SetSyncedList(OpenedBonusPicturesKey, value); }
    }

    // yyyyMMdd, 0 until set.
    public static int DateOnFirstLauch
    {
        get { return PlayerPrefsWrapper.GetInt(DateOnFirstLauchKey); }
        set
        {
            // Each set writes both the prefs and the settings file.
            PlayerPrefsWrapper.SetInt(DateOnFirstLauchKey, value);
            SetSetting(DateOnFirstLauchKey, value.ToString());
        }
    }

    public static bool NoAds
    {
        get { return PlayerPrefsWrapper.GetBool(NoAdsKey); }
        set
        {
            PlayerPrefsWrapper.SetBool(NoAdsKey, value);
            SetSetting(NoAdsKey, value ? "1" : "0");
        }
    }

    public static DateTime FirstLaunch
    {
        get
        {
            // The first read stores the current UTC ticks, so the value is fixed at the moment of
            // that first read.
            if (!PlayerPrefsWrapper.Exists("firstLaunch"))
            {
                PlayerPrefsWrapper.SetString("firstLaunch", DateTime.UtcNow.Ticks.ToString());
            }
            return new DateTime(long.Parse(PlayerPrefsWrapper.GetString("firstLaunch")), DateTimeKind.Utc);
        }
    }

    public static bool IsFirstLaunchInNewVersion
    {
        get
        {
            if (s_firstLaunchInNewVersion == null)
            {
                s_firstLaunchInNewVersion = PlayerPrefsWrapper.GetString("lastVersion") != Application.version;
                PlayerPrefsWrapper.SetString("lastVersion", Application.version);
            }
            return s_firstLaunchInNewVersion.Value;
        }
    }

    // A per-install id for the shared colouring.
    public static string MultiplayerStaticId
    {
        get
        {
            if (!PlayerPrefsWrapper.Exists("multiplayerStaticId"))
            {
                // A new GUID in "N" form, 32 hex digits without hyphens, stored on first read and
                // kept after that.
                PlayerPrefsWrapper.SetString("multiplayerStaticId", Guid.NewGuid().ToString("N"));
            }
            return PlayerPrefsWrapper.GetString("multiplayerStaticId");
        }
    }

    public static int SessionId
    {
        get { return PlayerPrefsWrapper.GetInt("sessionId"); }
        set { PlayerPrefsWrapper.SetInt("sessionId", value); }
    }

    public static int SessionIdException
    {
        get { return PlayerPrefsWrapper.GetInt("sessionIdException"); }
        set { PlayerPrefsWrapper.SetInt("sessionIdException", value); }
    }

    public static int IntersCount
    {
        get { return PlayerPrefsWrapper.GetInt("intersCount"); }
        set { PlayerPrefsWrapper.SetInt("intersCount", value); }
    }

    public static int ZenDeskCount
    {
        get { return PlayerPrefsWrapper.GetInt("zenDeskCount"); }
        set { PlayerPrefsWrapper.SetInt("zenDeskCount", value); }
    }

    public static int PrevZenDeskCount
    {
        get { return PlayerPrefsWrapper.GetInt("prevZenDeskCount"); }
        set { PlayerPrefsWrapper.SetInt("prevZenDeskCount", value); }
    }

    public static string PersistentDataPath
    {
        get { return PlayerPrefsWrapper.GetString("persistentDataPath"); }
        set { PlayerPrefsWrapper.SetString("persistentDataPath", value); }
    }

    public static bool ChangePersistentDataPath
    {
        get { return PlayerPrefsWrapper.GetBool("changePersistentDataPath"); }
        set { PlayerPrefsWrapper.SetBool("changePersistentDataPath", value); }
    }

    // The last changed save file not yet uploaded; empty when none.
    public static string ChangeSavedWorkId
    {
        get { return PlayerPrefsWrapper.GetString("changeSavedWorkId"); }
        set { PlayerPrefsWrapper.SetString("changeSavedWorkId", value); }
    }

    public static bool IsDictionaryRewrited
    {
        get { return PlayerPrefsWrapper.GetBool("isDictionaryRewrited"); }
        set { PlayerPrefsWrapper.SetBool("isDictionaryRewrited", value); }
    }

    public static bool GPServiceEnable
    {
        get { return PlayerPrefsWrapper.GetBool("gpServiceEnable"); }
        set { PlayerPrefsWrapper.SetBool("gpServiceEnable", value); }
    }

    public static bool GPServiceAuth
    {
        get { return PlayerPrefsWrapper.GetBool("gpServiceAuth"); }
        set { PlayerPrefsWrapper.SetBool("gpServiceAuth", value); }
    }

    public static bool HintRemoveShowed
    {
        get { return PlayerPrefsWrapper.GetBool("hintRemoveShowed"); }
        set { PlayerPrefsWrapper.SetBool("hintRemoveShowed", value); }
    }

    public static bool FirstLibrary
    {
        get { return PlayerPrefsWrapper.GetBool("firstLibrary"); }
        set { PlayerPrefsWrapper.SetBool("firstLibrary", value); }
    }

    public static bool NeedToInsertLocalImages
    {
        // A missing key reads as true through the local GetBool, as it does for SoundsEnabled and
        // LoupeEnabled.
        get { return GetBool("needToInsertLocalImages", true); }
    }

    public static bool UpdateTo4_3
    {
        get { return PlayerPrefsWrapper.GetBool("updateTo4_3"); }
    }

    public static bool IsOldUser
    {
        get { return PlayerPrefsWrapper.GetBool("isOldUser"); }
    }

    public static bool SoundsEnabled
    {
        get { return GetBool("soundsEnabled", true); }
    }

    public static bool LoupeEnabled
    {
        get { return GetBool("loupeEnabled", true); }
    }

    // Set when the tutorial has been opened on this device.
    public static bool TutorialShown
    {
        get { return PlayerPrefsWrapper.GetBool("tutorialShown"); }
        set { PlayerPrefsWrapper.SetBool("tutorialShown", value); }
    }

    public static bool GPCheater
    {
        get { return PlayerPrefsWrapper.GetBool("gpCheater"); }
    }

    public static bool GPCheaterServer
    {
        get { return PlayerPrefsWrapper.GetBool("gpCheaterServer"); }
    }

    public static Dictionary<string, string> LocalSettings
    {
        get
        {
            // The path is rebuilt on each read, and AppPathsConfig creates the saves folder when
            // needed.
            string path = AppPathsConfig.SavesPath + SettingsFile;
            if (s_localSettings == null || s_localSettingsPath != path)
            {
                s_localSettingsPath = path;
                // A missing file, or a load that yields null, falls back to values built from the
                // current prefs: the date, both lists joined with newlines, and NoAds as 1 or 0.
                // That fallback is not written to disk until something saves.
                s_localSettings = System.IO.File.Exists(path) ? Serializer.LoadFromFile<Dictionary<string, string>>(path) : null;
                if (s_localSettings == null)
                {
                    s_localSettings = new Dictionary<string, string>();
                    s_localSettings[DateOnFirstLauchKey] = DateOnFirstLauch.ToString();
                    s_localSettings[OpenedBonusesKey] = string.Join("\n", OpenedBonuses);
                    s_localSettings[OpenedBonusPicturesKey] = string.Join("\n", OpenedBonusPictures);
                    s_localSettings[NoAdsKey] = NoAds ? "1" : "0";
                }
            }
            return s_localSettings;
        }
        set
        {
            // Replaces the cache and saves it at once at the current saves path.
            s_localSettings = value;
            s_localSettingsPath = AppPathsConfig.SavesPath + SettingsFile;
            SaveLocalSettings();
        }
    }

    // Takes the values of LocalSettings (e.g. a cloud copy) into the prefs.
    public static void SetPrefsFromSettings()
    {
        // Each value is copied only when its key is present; a date that doesn't parse is skipped,
        // and NoAds is true only for "1". The prefs are written directly rather than through the
        // setters, so nothing is written back into the dictionary.
        Dictionary<string, string> settings = LocalSettings;
        string value;
        int date;
        if (settings.TryGetValue(DateOnFirstLauchKey, out value) && int.TryParse(value, out date))
        {
            PlayerPrefsWrapper.SetInt(DateOnFirstLauchKey, date);
        }
        if (settings.TryGetValue(OpenedBonusesKey, out value))
        {
            PlayerPrefsWrapper.SetString(OpenedBonusesKey, value);
        }
        if (settings.TryGetValue(OpenedBonusPicturesKey, out value))
        {
            PlayerPrefsWrapper.SetString(OpenedBonusPicturesKey, value);
        }
        if (settings.TryGetValue(NoAdsKey, out value))
        {
            PlayerPrefsWrapper.SetBool(NoAdsKey, value == "1");
        }
        // The dictionary is saved even when nothing changed, so a rebuilt fallback lands on disk
        // here.
        SaveLocalSettings();
    }

    private static void SetFilter(string key, bool value)
    {
        // The old value is compared before writing, so setting the same value raises nothing.
        bool changed = PlayerPrefsWrapper.GetBool(key) != value;
        PlayerPrefsWrapper.SetBool(key, value);
        if (changed)
        {
            ChangePopupState.SafeInvoke();
        }
    }

    private static void SetSyncedList(string key, List<string> value)
    {
        PlayerPrefsWrapper.SetStringList(key, value);
        // The file gets the list as re-read from the prefs, so it holds what was actually stored,
        // joined with newlines.
        SetSetting(key, string.Join("\n", PlayerPrefsWrapper.GetStringList(key)));
    }

    private static void SetSetting(string key, string value)
    {
        // Going through LocalSettings loads or builds the cache first, so SaveLocalSettings has
        // both a path and a dictionary.
        LocalSettings[key] = value;
        SaveLocalSettings();
    }

    private static void SaveLocalSettings()
    {
        // Uses the cached path and dictionary; each caller here reaches LocalSettings first, so
        // both are set.
        Serializer.SaveToFile(s_localSettingsPath, s_localSettings);
    }

    private static bool GetBool(string key, bool defaultValue)
    {
        // The default applies only when the key is absent; a stored false stays false.
        return PlayerPrefsWrapper.Exists(key) ? PlayerPrefsWrapper.GetBool(key) : defaultValue;
    }
}
