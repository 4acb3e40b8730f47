/*
 * Drives the main menu by tapping its scene objects, to check the My Works and Create tabs:
 * listing saved works, continuing, restarting and deleting them, and turning a picked photo into a
 * coloured work. Each test first writes saves to disk, then starts the game by adding a
 * MainManager and running frames. It then taps, long taps or posts native callbacks, running
 * frames after each so the UI settles. Grid cells are found by their bound index, and each test
 * ends by asserting that its own steps logged no errors.
 */
using System.IO;
using System.Linq;
using Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MyWorksPhotosTests : GameTest
{
    private const string Pages = "Canvas/MainMenu/Pages/";
    private const string MyWorks = Pages + "MyWorksPage/Views/MyWorksView";
    private const string InProgress = Pages + "MyWorksPage/Views/InProgressView";
    private const string Photos = Pages + "PhotosPage";

    /// <summary>
    /// A 4×4 all-red PNG, used as the thumbnail of seeded works and as the file of seeded photos.
    /// </summary>
    private static byte[] Png()
    {
        var texture = new Texture2D(4, 4);
        texture.SetPixels(Enumerable.Repeat(Color.red, 16).ToArray());
        return texture.EncodeToPNG();
    }

    // A saved work as the colouring screen leaves it, recorded in the works list before the start.
    private static void Seed(string id, ImageInfo info, bool completed)
    {
        // The work's data goes to its own file at GetPathToSave(id), while the list keys its entry
        // by the image's id, so one image holds a list of saves.
        var data = new SavedWorkData(id);
        data.Init(info, Png(), 1, completed);
        Serializer.SaveToFile(SavedWorksList.GetPathToSave(id), data);
        var list = new SavedWorksList();
        list.Dict[info.Id] = new System.Collections.Generic.List<SavedWorkInfo>
        {
            new SavedWorkInfo(id, System.DateTime.Now, completed, info.IsPhoto, 0, false)
        };
        // Written before StartGame, so the menu built at the start finds the work.
        list.Save(false);
    }

    private static void SeedPhoto(string id)
    {
        Directory.CreateDirectory(AppPathsConfig.DownloadsPath);
        // A photo is an .ast file in the downloads folder named by its id, plus a PhotoList entry.
        // Delete tests check that both go.
        File.WriteAllBytes(AppPathsConfig.DownloadsPath + id + ".ast", Png());
        var list = new SavedWorksList();
        list.PhotoList.Add(new PhotoInfo(id, PhotoSource.Album));
        list.SavePhotos(false);
    }

    private static void StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
        // The start's own errors belong to other jobs; each test checks the errors of its steps.
        Debug.Errors.Clear();
    }

    private static void Tap(string path)
    {
        Tap(GameObject.Find(path));
    }

    private static void Tap(GameObject target)
    {
        // Tap goes straight to the object; Finger below goes through the screen hit test instead.
        PointerInput.Tap(target);
        EngineLoop.RunFrames(30);
    }

    // A finger at a point X Y pixels from the object's centre: the hit test gives it to the front object there.
    private static void Finger(GameObject target, float x = 0f, float y = 0f)
    {
        PointerInput.Tap(PointerInput.ScreenPoint(target) + new Vector2(x, y));
        EngineLoop.RunFrames(30);
    }

    private static void Send(string name, string method, string arg)
    {
        // Post queues the message as a native callback would arrive, and the frames then run it.
        EngineLoop.Post(() => GameObject.Find(name).SendMessage(method, arg));
        EngineLoop.RunFrames(30);
    }

    // The bound cells of a grid, by their index.
    private static Component[] Cells(string view)
    {
        // Cells with a negative index are left out, and the rest are ordered so that [0] is the
        // grid's first item.
        return GameObject.Find(view).GetComponentsInChildren<CustomGridChild>().Where(c => c.Index >= 0)
            .OrderBy(c => c.Index).ToArray();
    }

    private static GameObject Button(string view, int index)
    {
        // The tappable part of a cell is its Image child.
        return Cells(view)[index].transform.Find("Image").gameObject;
    }

    [Fact]
    public void J10_MyWorks_AllAndInProgress_TapContinues()
    {
        // Two works, one completed: All must show both with the tick only on "done", and In
        // Progress only "open".
        Seed("done", DataManager.Instance.GetImageInfo("20251201_fox"), true);
        Seed("open", DataManager.Instance.GetImageInfo("20251117_rose"), false);
        StartGame();

        Tap("Canvas/MainMenu/TabBar/MyWorksTab");
        var ticks = Cells(MyWorks).ToDictionary(c => c.GetComponent<MyWorksViewElement>().ViewableInfo.Id,
            c => c.transform.Find("CompletedTick").gameObject.activeSelf);
        Assert.Equal(2, ticks.Count);
        Assert.True(ticks["done"] && !ticks["open"]);
        Assert.All(Cells(MyWorks), c => Assert.True(c.GetComponent<MyWorksViewElement>().Loaded));
        Assert.False(GameObject.Find(MyWorks + "/NoWorksBlock"));

        Tap(Pages + "MyWorksPage/Header/InProgressButton");
        Assert.Equal("open", Cells(InProgress).Single().GetComponent<MyWorksViewElement>().ViewableInfo.Id);
        // Continuing a work leaves the menu and records the work's id in MainMenu.WorkId.
        PointerInput.Tap(Button(InProgress, 0));
        EngineLoop.RunFrames(30);

        Assert.False(GameObject.Find("Canvas/MainMenu"));
        Assert.Equal("open", MainMenu.WorkId);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void J11_CreateNew_PickedPhotoIsSavedAndColoured()
    {
        StartGame();
        // These taps go through the hit test, so each button must be the front object at its
        // centre.
        Finger(GameObject.Find("Canvas/MainMenu/TabBar/CreateTab"));
        // Cell 0 of the photos grid is not a photo; seeded photos start at cell 1, as the later
        // tests use it.
        Finger(Button(Photos, 0));
        Finger(GameObject.Find("Canvas/CreationWindow/AlbumButton"));
        // The album button asks the picker for the gallery; the picked file then comes back as the
        // picker's OnImagePicked message.
        Assert.Equal("gallery", ElicitIce.ImagePicker.Request);

        // Four colours, one a quarter (red top left, green top right, blue bottom left, yellow bottom right).
        var photoTexture = new Texture2D(4, 4);
        // SetPixels fills rows from the bottom, so i = 9 is in the upper half (i ≥ 8) and column 1
        // (9 % 4 < 2), giving red.
        photoTexture.SetPixels(Enumerable.Range(0, 16).Select(i => i < 8 ? (i % 4 < 2 ? Color.blue : Color.yellow)
            : (i % 4 < 2 ? Color.red : Color.green)).ToArray());
        string picture = Path.Combine(DataPath, "picked.png");
        File.WriteAllBytes(picture, photoTexture.EncodeToPNG());
        Send("ImagePicker", "OnImagePicked", picture);

        // The pick is saved as one album photo with its file in downloads, and the app goes
        // straight to colouring, with both the creation window and the menu gone.
        PhotoInfo photo = MainManager.Instance.SavedWorksList.GetPhotos().Single();
        Assert.Equal(PhotoSource.Album, photo.Source);
        Assert.True(File.Exists(AppPathsConfig.DownloadsPath + photo.Id + ".ast"));
        Assert.False(GameObject.Find("Canvas/CreationWindow"));
        Assert.False(GameObject.Find("Canvas/MainMenu"));

        // Finished colour by colour: the lasso, then a finger on a point of the colour.
        Finger(GameObject.Find("Canvas/TutorialWindow/CloseButton"));
        GameObject lasso = GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"), picked = GameObject.Find("Canvas/Workbook/ColoringSpace/Picture");
        // Offsets of ±250 pixels from the picture's centre land one in each quarter, so four lasso
        // fills cover the four colours; the win screen must not show before the last.
        foreach (int x in new[] { -250, 250 })
        {
            foreach (int y in new[] { -250, 250 })
            {
                Assert.False(GameObject.Find("Canvas/Workbook/WinScreen/SkipButton"));
                Finger(lasso);
                Finger(picked, x, y);
            }
        }
        // RunUntil waits for the win screen after the fourth fill.
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/Workbook/WinScreen/SkipButton") != null));
        Assert.Empty(Debug.Errors);
    }

    // Long tap, then the sheet's choice (and the dialog's confirm for a delete).
    private static void LongTapAndChoose(string view, int index, ActionSheetResult choice)
    {
        // A one-second long tap opens the big preview; the sheet's answer comes back as a native
        // message carrying the choice's int value.
        PointerInput.LongTap(Button(view, index), 1f);
        EngineLoop.RunFrames(5);
        Assert.True(GameObject.Find(view + "/BigPreview"));
        Send("ActionSheetWrapper", "OnActionSheetResult", ((int)choice).ToString());
        if (choice == ActionSheetResult.Delete)
        {
            // "1" confirms the delete dialog.
            Send("DialogToolWrapper", "OnDialogResult", "1");
        }
    }

    [Fact]
    public void MyWorks_DeleteWork_LeavesTheListAndShowsNoWorks()
    {
        Seed("open", DataManager.Instance.GetImageInfo("20251117_rose"), false);
        StartGame();
        Tap("Canvas/MainMenu/TabBar/MyWorksTab");

        // Deleting the only work empties the grid, shows the no-works block and removes the work's
        // file.
        LongTapAndChoose(MyWorks, 0, ActionSheetResult.Delete);

        Assert.Empty(Cells(MyWorks));
        Assert.True(GameObject.Find(MyWorks + "/NoWorksBlock"));
        Assert.False(File.Exists(SavedWorksList.GetPathToSave("open")));
        Assert.Empty(Debug.Errors);
    }

    // MyWorksSubPageView.DeleteAction's photo branch refreshed only the Create tab.
    [Fact]
    public void MyWorks_DeletePhotoWork_LeavesMyWorksAndCreateTab()
    {
        // The work is seeded on an ImageInfo with the photo's id, which makes it a work of photo
        // p1.
        SeedPhoto("p1");
        Seed("pw", new ImageInfo("p1", "album"), false);
        StartGame();
        Tap("Canvas/MainMenu/TabBar/MyWorksTab");

        LongTapAndChoose(MyWorks, 0, ActionSheetResult.Delete);

        Assert.Empty(Cells(MyWorks));
        Tap("Canvas/MainMenu/TabBar/CreateTab");
        // The photo itself stays: the Create tab still has one cell after its work is deleted.
        Assert.Single(Cells(Photos));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Photos_SavedPhoto_RestartStartsFreshAndDropsTheSave()
    {
        SeedPhoto("p1");
        Seed("pw", new ImageInfo("p1", "album"), false);
        StartGame();
        Tap("Canvas/MainMenu/TabBar/CreateTab");
        // Cell 1 is the seeded photo, with its saved thumbnail loaded.
        Assert.True(Cells(Photos)[1].GetComponent<PhotosViewElement>().Loaded);

        // Restart leaves the menu for colouring and drops the photo's saved work, while the photo
        // itself stays.
        LongTapAndChoose(Photos, 1, ActionSheetResult.Restart);

        Assert.False(GameObject.Find("Canvas/MainMenu"));
        Assert.Null(MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted("p1"));
        Assert.Single(MainManager.Instance.SavedWorksList.GetPhotos());
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Photos_SavedPhoto_TapContinuesTheSave()
    {
        SeedPhoto("p1");
        Seed("pw", new ImageInfo("p1", "album"), false);
        StartGame();
        Tap("Canvas/MainMenu/TabBar/CreateTab");

        // A plain tap on a photo with a save continues that save, so WorkId is the work's id,
        // "pw", not the photo's.
        PointerInput.Tap(Button(Photos, 1));
        EngineLoop.RunFrames(30);

        Assert.Equal("pw", MainMenu.WorkId);
        Assert.False(GameObject.Find("Canvas/MainMenu"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Photos_UnsavedPhoto_SheetHasNoRestart_DeleteRemovesIt()
    {
        SeedPhoto("p1");
        StartGame();
        Tap("Canvas/MainMenu/TabBar/CreateTab");

        LongTapAndChoose(Photos, 1, ActionSheetResult.Delete);

        // The fourth argument of the last showActionSheet call holds the offered choices; with no
        // save on the photo, Restart is not among them.
        int sheet = AndroidJavaObject.Calls.LastIndexOf("com.my.ActionSheetWrapper.showActionSheet");
        Assert.DoesNotContain((int)ActionSheetResult.Restart, (int[])AndroidJavaObject.CallArguments[sheet][3]);
        // Only cell 0, the non-photo cell, is left, and the photo's file is gone.
        Assert.Single(Cells(Photos));
        Assert.False(File.Exists(AppPathsConfig.DownloadsPath + "p1.ast"));
        Assert.Empty(Debug.Errors);
    }
    // Back from the colouring screen the menu is fresh: My Works lists each work once, its tiles open again, the
    // long-tapped library tile's preview is gone, a photo deleted on the Create tab leaves My Works, and the library
    // tiles load when the Library tab opens after a return to another page.
    [Fact]
    public void J10_BackFromColouring_MyWorksListsEachWork_TilesOpenAgain_NoPreviewLeft()
    {
        SeedPhoto("p1");
        Seed("pw", new ImageInfo("p1", "album"), false);
        StartGame();
        string library = Pages + "LibraryPage/Scroll/Viewport/Content/Views/NewView";
        // Tile finds the bound library element for an image id and passes its Image through
        // InView.
        GameObject Tile(string id) => InView(GameObject.Find(library).GetComponentsInChildren<NewViewElement>()
            .Single(e => e.Index >= 0 && e.ViewableInfo.Id == id).transform.Find("Image").gameObject);
        // The first image is won with one lasso tap, and its win screen and share window are
        // closed.
        Tap(Tile("20250324_spiral"));
        Tap("Canvas/TutorialWindow/CloseButton");
        Tap("Canvas/Workbook/TopPanel/lasso_button");
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/Workbook/WinScreen/SkipButton") != null);
        Tap("Canvas/Workbook/WinScreen/SkipButton");
        Tap("Canvas/ShareWindow/CloseButton");
        // The second image gets one tap of colour and is left with the back button, so it has a
        // save in progress.
        Tap(Tile("20251020_castle"));
        Tap("Canvas/Workbook/ColoringSpace/Picture");
        Tap("Canvas/Workbook/TopPanel/BackButton");

        // The long tap offers Continue, which reopens the castle's save; after going back, its big
        // preview must be gone.
        PointerInput.LongTap(Tile("20251020_castle"), 1f);
        Send("ActionSheetWrapper", "OnActionSheetResult", ((int)ActionSheetResult.Continue).ToString());
        Tap("Canvas/Workbook/TopPanel/BackButton");
        Assert.False(GameObject.Find(library + "/BigPreview"));

        Tap("Canvas/MainMenu/TabBar/MyWorksTab");
        string[] Images() => Cells(MyWorks).Select(c => MainManager.Instance.SavedWorksList
            .LoadById(c.GetComponent<MyWorksViewElement>().ViewableInfo.Id).ImageInfo.Id).ToArray();
        // Three works, one each: the two from this session and the seeded photo work. They are
        // sorted because the grid order is not checked.
        Assert.Equal(new[] { "20250324_spiral", "20251020_castle", "p1" }, Images().OrderBy(id => id));
        // The first tile must open twice, each time after a return from colouring.
        Tap(Button(MyWorks, 0));
        Tap("Canvas/Workbook/TopPanel/BackButton");
        Tap(Button(MyWorks, 0));
        Assert.False(GameObject.Find("Canvas/MainMenu"));
        Tap("Canvas/Workbook/TopPanel/BackButton");

        Tap("Canvas/MainMenu/TabBar/CreateTab");
        // Cell 1 of Create is photo p1; deleting it must take its work out of My Works too.
        LongTapAndChoose(Photos, 1, ActionSheetResult.Delete);
        Tap("Canvas/MainMenu/TabBar/MyWorksTab");
        Assert.DoesNotContain("p1", Images());
        // After the other pages, the library tile must still open colouring.
        Tap("Canvas/MainMenu/TabBar/LibraryTab");
        Tap(Tile("20251020_castle"));
        Assert.False(GameObject.Find("Canvas/MainMenu"));
        Assert.Empty(Debug.Errors);
    }
}
