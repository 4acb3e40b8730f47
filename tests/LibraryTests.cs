/*
 * Exercises the main menu's library pages through simulated pointer input. It covers the pooled
 * New grid, the Popular and category tabs, and the settings switch that hides coloured and 3D
 * pictures. It also covers opening works, the locked-picture offer and the long-tap action sheet.
 * Helpers start the game, save works before the start, read a view's bound tiles in index order,
 * and post native replies to wrapper objects. Native sheets and dialogs are seen as method names
 * recorded in AndroidJavaObject.Calls, and their answers come back through SendMessage.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalroRex;
using Facebook.Unity;
using Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : GameTest
{
    private const string Library = "Canvas/MainMenu/Pages/LibraryPage/Scroll/Viewport/Content/";
    /// <summary>
    /// Java method names that show up in AndroidJavaObject.Calls when the action sheet or a dialog
    /// is shown.
    /// </summary>
    private const string Sheet = "com.my.ActionSheetWrapper.showActionSheet";
    private const string Dialog = "com.my.DialogToolWrapper.showDialog";

    private static void StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
        // Cleared after the start, so the Empty checks only see errors raised by the test's own
        // steps.
        Debug.Errors.Clear();
    }

    // A work of the picture, saved before the start.
    private static void Save(string saveId, string imageId, bool completed = false)
    {
        var data = new SavedWorkData(saveId);
        data.Init(DataManager.Instance.GetImageInfo(imageId), new Texture2D(4, 4).EncodeToPNG(), 1, completed);
        // Must run before StartGame: a new list adds the work on disk, and the game's own list
        // reads it at start.
        new SavedWorksList().Add(data);
    }

    private static List<LibrarySubPageViewElement> Tiles(string view)
    {
        // Pooled tiles with a negative Index are not bound and are dropped; the rest are sorted by
        // Index.
        return GameObject.Find(Library + "Views/" + view + "/Scroll/Viewport/Content").GetComponentsInChildren<LibrarySubPageViewElement>()
            .Where(t => t.Index >= 0).OrderBy(t => t.Index).ToList();
    }

    private static List<string> Ids(string view)
    {
        return Tiles(view).Select(t => t.ViewableInfo.Id).ToList();
    }

    private static GameObject Tile(string view, string id)
    {
        // Single: the id must appear exactly once among the bound tiles, or the lookup throws.
        return InView(Tiles(view).Single(t => t.ViewableInfo.Id == id).transform.Find("Image").gameObject);
    }

    private static void Tap(string path)
    {
        PointerInput.Tap(GameObject.Find(path));
        // Twenty frames after a tap let windows and pages finish opening.
        EngineLoop.RunFrames(20);
    }

    private static void Native(string name, string method, string arg)
    {
        // Posted onto the loop like a native reply, then ten frames for the handler to act.
        EngineLoop.Post(() => GameObject.Find(name).SendMessage(method, arg));
        EngineLoop.RunFrames(10);
    }

    private static int Events(string name)
    {
        return FB.LoggedEvents.Count(e => e.Name == name);
    }

    [Fact]
    public void J3_NewTab_PooledGrid_LocalPicturesFirst_ImpressionsSaved_FirstLibraryOnce()
    {
        StartGame();

        var embedded = DataManager.Instance.LocalImagesInfo.Images.Select(i => i.Id).ToList();
        // The embedded pictures fill the first places of the New list, in any order among
        // themselves.
        Assert.Equal(embedded.OrderBy(s => s), Ids("NewView").Take(embedded.Count).OrderBy(s => s));
        // The grid holds twenty children. After the scroll it still holds twenty while indices of
        // 20 and beyond are shown, so children are reused rather than added.
        Assert.Equal(20, GameObject.Find(Library + "Views/NewView/Scroll/Viewport/Content").transform.childCount);
        Assert.True(AppData.FirstLibrary);
        Assert.Equal(1, Events("first_library_displayed"));

        // A 1500-point upward drag over ten steps scrolls far enough for tiles past index 19 to be
        // bound.
        PointerInput.Drag(GameObject.Find(Library + "Views/NewView/Scroll"), new Vector2(0f, 1500f), 10);
        EngineLoop.RunFrames(30);
        Assert.True(Tiles("NewView").Max(t => t.Index) >= 20);
        Assert.Equal(20, GameObject.Find(Library + "Views/NewView/Scroll/Viewport/Content").transform.childCount);
        Assert.Empty(Debug.Errors);

        // Quitting saves the impression counters, and the first embedded picture was counted once.
        EngineLoop.SendApplicationQuit();
        var counters = Serializer.LoadFromFile<ImageCounters>(AppPathsConfig.ImageCountersPath);
        Assert.Equal(1, counters.GetImpressionsCount(embedded[0]));

        // After a restart, the first-library event is not logged again.
        EngineLoop.Reset();
        StartGame();
        Assert.Equal(0, Events("first_library_displayed"));
    }

    // The catalogue gains a picture and a forced read (DailyView's on a new day) finds it: the New tab shows its "new content"
    // button, whose tap shows the list from the top, the new picture first.
    [Fact]
    public void J3_ForcedReadFindsNewPicture_NewContentButtonShowsIt()
    {
        // The catalogue file is changed and restored in finally, so later tests read the original
        // even if a step throws.
        string path = Path.Combine(System.AppContext.BaseDirectory, "Data", "catalogue.json");
        string catalogue = File.ReadAllText(path);
        StartGame();
        try
        {
            // A new owl entry in category 1 is put first in the images array.
            File.WriteAllText(path, catalogue.Replace("\"images\": [", "\"images\": [{\"id\": \"20990101_owl\", \"category\": 1},"));
            // A forced read with no callback picks up the added entry.
            DataManager.Instance.GetImages(true, null);
            Tap(Library + "Views/NewView/NewContentButton");
        }
        finally
        {
            File.WriteAllText(path, catalogue);
        }

        Assert.Equal("20990101_owl", Ids("NewView")[0]);
    }

    [Fact]
    public void J4_PopularTab_OrdersByPopularity()
    {
        StartGame();
        Tap(Library + "Header/PopularButton");

        // Popularity of the bound tiles in order: the top is 500 and the values never rise.
        List<int> popularity = Tiles("PopularView").Select(t => t.ViewableInfo.Popularity).ToList();
        Assert.Equal(MainMenuPage.Popular, Object.FindObjectOfType<MainMenu>().MenuPage);
        Assert.Equal(500, popularity[0]);
        Assert.Equal(popularity.OrderByDescending(p => p), popularity);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void J4_PopularTab_AllPopularityZero_ShowsEmbeddedPictures()
    {
        // Runs before the start: with false the callback runs at once, so every popularity is zero
        // before the menu reads the list.
        DataManager.Instance.GetImages(false, list => list.Images.ForEach(i => i.Popularity = 0));
        StartGame();
        Tap(Library + "Header/PopularButton");

        // With nothing to rank, the Popular tab shows exactly the embedded pictures, in their
        // order.
        Assert.Equal(DataManager.Instance.LocalImagesInfo.Images.Select(i => i.Id), Ids("PopularView"));
    }

    [Fact]
    public void J5_CategoryTabs_TapShowsThatCategory()
    {
        // The category group is assigned before the start so the category tabs are shown.
        CalroRexNative.AssignGroup("EbGetCatGroup", "test_categories_displayed");
        StartGame();

        // Only tabs active in the hierarchy count; their ids must be 1 to 4 in any order.
        var tabs = Object.FindObjectsOfType<CategoryTab>().Where(t => t.gameObject.activeInHierarchy).ToList();
        Assert.Equal(new[] { 1, 2, 3, 4 }, tabs.Select(t => t.Id).OrderBy(i => i));
        PointerInput.Tap(tabs.Single(t => t.Id == 2).transform.Find("Button").gameObject);
        EngineLoop.RunFrames(20);

        Assert.Equal(2, MainMenu.CatID);
        Assert.Equal(MainMenuPage.Category, Object.FindObjectOfType<MainMenu>().MenuPage);
        Assert.All(Tiles("CategoryView"), t => Assert.Equal(2, t.ViewableInfo.Category));
        Assert.True(GameObject.Find(Library + "Views/CategoryView").activeInHierarchy);
        // Only the tapped tab is marked as clicked.
        Assert.Equal(new[] { true }, tabs.Where(t => t.IsClicked).Select(t => t.Id == 2));
        // The tapped tab's graphic shows its pressed state.
        Assert.Equal(new[] { 2 }, tabs.Where(t => t.transform.Find("Button").GetComponent<Image>().color != Color.white).Select(t => t.Id));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void J6_SettingsSwitch_HidesColoredPictures_Hide3D_HintToastOnce()
    {
        // A completed work of the fox picture, so hiding coloured pictures has something to
        // remove.
        Save("fox1", "20251201_fox", true);
        StartGame();
        // The long-tap hint toast appears on the first start.
        Assert.Equal("Long tap a picture to delete it", GameObject.Find("Canvas/Toast/Text").GetComponent<Text>().text);
        Assert.Contains("20251201_fox", Ids("NewView"));

        Tap("Canvas/MainMenu/SettingsButton");
        // The switch sets HideCompleted and refreshes the New list at once.
        Tap("Canvas/HintWindow/Switcher");
        Assert.True(AppData.HideCompleted);
        Assert.DoesNotContain("20251201_fox", Ids("NewView"));
        Tap("Canvas/HintWindow/CloseButton");
        // One second for the window's close to finish before it is gone.
        EngineLoop.RunSeconds(1f);
        Assert.Null(GameObject.Find("Canvas/HintWindow"));

        // Set directly rather than through the UI; ten frames let the list drop 3D pictures.
        AppData.Hide3D = true;
        EngineLoop.RunFrames(10);
        Assert.DoesNotContain(Tiles("NewView"), t => t.ViewableInfo.Is3D);
        Assert.Empty(Debug.Errors);
        // Popular, never opened yet, follows the switch too.
        Tap(Library + "Header/PopularButton");
        Assert.DoesNotContain("20251201_fox", Ids("PopularView"));

        // After a restart, the toast stays hidden and the hide setting still applies.
        EngineLoop.Reset();
        StartGame();
        Assert.Null(GameObject.Find("Canvas/Toast"));
        Assert.DoesNotContain("20251201_fox", Ids("NewView"));
    }

    [Fact]
    public void J7_TapOpensWork_LockedOpensOffer_LongTapSheetActs()
    {
        // An unfinished work of the fox picture, so tapping its tile resumes that work.
        Save("fox1", "20251201_fox");
        StartGame();
        MainMenu menu = Object.FindObjectOfType<MainMenu>();

        // A picture with no work opens a new one: the menu is hidden and CurrentImageInfo is set.
        PointerInput.Tap(Tile("NewView", "20250324_spiral"));
        EngineLoop.RunFrames(5);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal("20250324_spiral", MainMenu.CurrentImageInfo.Id);
        Tap("Canvas/TutorialWindow/CloseButton");
        Tap("Canvas/Workbook/TopPanel/BackButton");

        PointerInput.Tap(Tile("NewView", "20251201_fox"));
        EngineLoop.RunFrames(5);
        // The fox tile opens its saved work, so WorkId is that save's id.
        Assert.Equal("fox1", MainMenu.WorkId);
        Tap("Canvas/Workbook/TopPanel/BackButton");

        // The harbor picture is locked, so tapping it opens an in-app offer window.
        PointerInput.Tap(Tile("NewView", "20250113_harbor"));
        EngineLoop.RunFrames(20);
        Assert.True(WindowManager.Instance.IsAnyInappWindow());
        // Subscribing without payment leaves the window open and the picture still locked.
        Tap("Canvas/AbTestWindow/SubscribeButton");
        Assert.NotNull(GameObject.Find("Canvas/AbTestWindow"));
        Assert.DoesNotContain("20250113_harbor", AppData.UnlockedImages);
        Tap("Canvas/AbTestWindow/CloseButton");
        EngineLoop.RunSeconds(1f);

        // Held for one second, the long tap shows the big preview and the native action sheet.
        PointerInput.LongTap(Tile("NewView", "20251201_fox"), 1f);
        EngineLoop.RunFrames(5);
        Assert.True(GameObject.Find(Library + "Views/NewView/BigPreview").activeSelf);
        Assert.Contains(Sheet, AndroidJavaObject.Calls);
        // The reply sent here hides the preview and leads to a dialog, and the dialog's reply then
        // removes the saved work.
        Native("ActionSheetWrapper", "OnActionSheetResult", "4");
        Assert.False(GameObject.Find(Library + "Views/NewView").transform.Find("BigPreview").gameObject.activeSelf);
        Assert.Contains(Dialog, AndroidJavaObject.Calls);
        Native("DialogToolWrapper", "OnDialogResult", "1");
        Assert.False(MainManager.Instance.SavedWorksList.CheckById("fox1"));
        Assert.Empty(Debug.Errors);
    }

    // A list's viewport clips its tiles: one that a drag moved out of view no longer takes a finger over the header.
    [Fact]
    public void DraggedListsTilesLeaveTheHeaderButtonItsTap()
    {
        StartGame();
        // Drags a view's list 700 points upward, then taps at the Popular button's screen point.
        // The tap goes through a real hit test rather than straight to the object.
        void DragAndTapPopular(string view)
        {
            PointerInput.Drag(PointerInput.ScreenPoint(GameObject.Find(Library + "Views/" + view + "/Scroll")), new Vector2(0f, 700f), 10);
            EngineLoop.RunFrames(30);
            PointerInput.Tap(PointerInput.ScreenPoint(GameObject.Find(Library + "Header/PopularButton")));
            EngineLoop.RunFrames(20);
        }

        DragAndTapPopular("NewView");
        // The tap reached the header: the Popular view exists and no tile opened an offer.
        Assert.NotNull(GameObject.Find(Library + "Views/PopularView"));
        Assert.False(WindowManager.Instance.IsAnyInappWindow());
        DragAndTapPopular("PopularView");
        // After Popular's own list is dragged, no tile under the button opened the workbook.
        Assert.Null(NewWorkbookManager.Instance);
    }

    [Fact]
    public void LongTapOffline_WithoutLocalAsset_ShowsNoInternetDialog()
    {
        // A work of the owl picture whose art is not held locally and cannot be fetched offline.
        Save("owl1", "20251006_owl");
        Application.internetReachability = NetworkReachability.NotReachable;
        StartGame();

        // A finger: the hit test finds the tile's picture through the filter that stays on while its art can't load.
        PointerInput.LongTap(PointerInput.ScreenPoint(Tile("NewView", "20251006_owl")), 1f);
        EngineLoop.RunFrames(5);

        // Offline, the long tap shows the no-internet dialog and never the action sheet.
        Assert.Contains(Dialog, AndroidJavaObject.Calls);
        Assert.DoesNotContain(Sheet, AndroidJavaObject.Calls);
    }

    [Fact]
    public void TapOffline_SavedWorkWithoutArt_OpensNothing_LeavesTheViewUsable()
    {
        Save("sun1", "20251103_sun");
        Application.internetReachability = NetworkReachability.NotReachable;
        StartGame();

        // The sun work's art cannot load offline, so the tap opens no workbook.
        PointerInput.Tap(Tile("NewView", "20251103_sun"));
        EngineLoop.RunFrames(20);
        Assert.Null(NewWorkbookManager.Instance);

        // A tap on another tile still opens a workbook, so the failed open left the view usable.
        PointerInput.Tap(Tile("NewView", "20251201_fox"));
        EngineLoop.RunFrames(20);
        Assert.NotNull(NewWorkbookManager.Instance);
    }

    [Fact]
    public void HintWindowSwitch_IgnoredUntilEveryTileHasMoved()
    {
        StartGame();
        WindowManager.Instance.OpenHintWindow();
        EngineLoop.RunFrames(20);
        GameObject switcher = GameObject.Find("Canvas/HintWindow/Switcher");

        // The first tap is taken. A second tap 18 frames later is ignored while the tiles are
        // still moving, so HideCompleted stays on.
        PointerInput.Tap(switcher);
        EngineLoop.RunFrames(18);
        PointerInput.Tap(switcher);
        Assert.True(AppData.HideCompleted);

        // After ten more frames every tile has moved, and the next tap turns the setting back off.
        EngineLoop.RunFrames(10);
        PointerInput.Tap(switcher);
        Assert.False(AppData.HideCompleted);
    }
}
