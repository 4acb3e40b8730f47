using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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

    // A finger drags the tile's list, as a user would, until the tile's centre shows in each list that it lies in.
    protected static GameObject InView(GameObject tile)
    {
        for (int i = 0; i < 10 && !Shown(tile); i++)
        {
            Vector2 list = PointerInput.ScreenPoint(tile.GetComponentInParent<ScrollRect>().gameObject);
            PointerInput.Drag(list, new Vector2(0f, Mathf.Sign(list.y - PointerInput.ScreenPoint(tile).y) * 300f), 10);
            EngineLoop.RunFrames(30);
        }
        return tile;
    }

    private static bool Shown(GameObject tile)
    {
        Vector2 centre = PointerInput.ScreenPoint(tile);
        return tile.GetComponentsInParent<ScrollRect>(false).All(list => list.viewport.rect.Contains((Vector2)list.viewport.InverseTransformPoint(centre)));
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
