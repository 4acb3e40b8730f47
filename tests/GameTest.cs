using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty engine with its own data folder.
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable(Application.DataPathVariable, DataPath);
        EngineLoop.Reset();
        // As in a new process, the menu's shared state starts empty.
        MainMenu.LastPage = MainMenuPage.None;
        MainMenu.CatID = -1;
        MainMenu.CurrentImagesInfo.Clear();
        MainMenu.CurrentImagesInfoCategory.Clear();
        MainMenu.CurrentImageInfo = null;
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
