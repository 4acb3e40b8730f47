/*
 * Builds the app's paths under Unity's persistent data folder, and creates the two folders each
 * time their paths are read.
 */
using System.IO;
using UnityEngine;

// Folders end with a separator: callers append file names.
public static class AppPathsConfig
{
    public static string SavesPath
    {
        get { return Folder("Saves"); }
    }

    public static string DownloadsPath
    {
        get { return Folder("Downloads"); }
    }

    public static string ImageCountersPath
    {
        get { return Path.Combine(Application.persistentDataPath, "imageCounters.dat"); }
    }

    private static string Folder(string name)
    {
        // CreateDirectory does nothing when the folder exists; Saves gives, for example,
        // <persistent>/Saves/ with the trailing separator.
        return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, name)).FullName + Path.DirectorySeparatorChar;
    }
}
