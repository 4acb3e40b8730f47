/*
 * Drives the game through its own UI on two simulated devices that share one cloud folder, then
 * checks what each device uploads there and what the other restores. A scenario switches device
 * with Device, which resets the engine and menu state and points the data path at that device's
 * folder. StartGame then builds the main manager. The test taps, opens pictures or posts deep
 * links, and runs engine frames after each step so queued work finishes before the asserts read
 * files. ColourOnDeviceA builds the starting state that most scenarios reuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Two devices signed in to one account: each a data folder of its own, one after the other, sharing the
// account's cloud folder.
public class CloudTests : GameTest
{
    /// <summary>
    /// Catalogue ids of the two pictures the scenarios colour; they key both the cloud index and
    /// the saved works list.
    /// </summary>
    private const string Fox = "20251201_fox";
    private const string Castle = "20251020_castle";
    private const string Pages = "Canvas/MainMenu/Pages/";
    /// <summary>
    /// Sits directly under DataPath, beside the per-device folders A and B rather than inside one,
    /// so both devices read and write the same files.
    /// </summary>
    private readonly string m_cloud;

    public CloudTests()
    {
        m_cloud = Path.Combine(DataPath, "cloud");
    }

    public override void Dispose()
    {
        // The base constructor never resets this variable, so without clearing it a later test in
        // the same process would still see this test's deleted cloud folder.
        Environment.SetEnvironmentVariable("SAVED_GAMES_CLOUD", null);
        base.Dispose();
    }

    private string Cloud(string name)
    {
        return Path.Combine(m_cloud, name);
    }

    // A new process on the device, backup on.
    private void Device(string name)
    {
        // Resetting the loop and clearing the menu's shared image list stands in for a new
        // process; only the data path then differs between devices.
        EngineLoop.Reset();
        MainMenu.CurrentImagesInfo.Clear();
        Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(DataPath, name));
        Environment.SetEnvironmentVariable("SAVED_GAMES_CLOUD", m_cloud);
        AppData.GPServiceEnable = true;
    }

    private static void StartGame()
    {
        // Adding MainManager starts the game; 30 frames let startup, including any sign-in and
        // sync, finish before the caller inspects anything.
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
    }

    private static void Tap(string path)
    {
        // The path is resolved when the call is made, so the target must already be active.
        PointerInput.Tap(GameObject.Find(path));
        EngineLoop.RunFrames(30);
    }

    private static void Open(string imageId)
    {
        // Several lists can hold a tile for the same picture, so only an active one is taken;
        // First throws if none is shown. InView scrolls it into reach before the tap.
        NewViewElement tile = UnityEngine.Object.FindObjectsOfType<NewViewElement>().First(e => e.gameObject.activeInHierarchy && e.ViewableInfo.Id == imageId);
        PointerInput.Tap(InView(tile.transform.Find("Image").gameObject));
        EngineLoop.RunFrames(2);
        // The tutorial window may cover the workbook; it is closed so later taps reach the
        // picture.
        if (GameObject.Find("Canvas/TutorialWindow") != null)
        {
            Tap("Canvas/TutorialWindow/CloseButton");
        }
    }

    private static void Link(string url)
    {
        // Posting makes the message arrive from the engine loop during a frame rather than
        // synchronously from the test.
        EngineLoop.Post(() => GameObject.Find("NotificationsAndDeepLinksReceiver").SendMessage("OnOpenWithUrl", url));
        EngineLoop.RunFrames(20);
    }

    // Device A colours the fox partly and completes the castle, then opens a bonus pack and a bonus picture by
    // their links. Returns the fox's work id.
    private string ColourOnDeviceA()
    {
        Device("A");
        StartGame();
        Open(Fox);
        // One tap colours part of the fox, and Back leaves it unfinished; the cloud index is later
        // expected to hold it as not completed.
        Tap("Canvas/Workbook/ColoringSpace/Picture");
        Tap("Canvas/Workbook/TopPanel/BackButton");
        Open(Castle);
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        // The lasso fill completes the castle, and the win screen appearing is the sign it has
        // finished.
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/Workbook/WinScreen/SkipButton") != null);
        Tap("Canvas/Workbook/WinScreen/SkipButton");
        // These links add a bonus pack and a bonus picture to device A's settings, which later
        // scenarios expect to find in the cloud settings file.
        Link("colorbox://bonus?pack=bonus_pack_winter");
        Link("colorbox://bonus_image?pack=bonus_pack_sea&id=20250701_shell");
        return MainManager.Instance.SavedWorksList.LastSaveOfImageId(Fox);
    }

    [Fact]
    public void J22_DeviceAUploadsWorksIndexAndSettings_DeviceBRestoresThem()
    {
        string fox = ColourOnDeviceA();
        byte[] foxWork = File.ReadAllBytes(SavedWorksList.GetPathToSave(fox));
        CloudInfo cloud = Serializer.LoadFromFile<CloudInfo>(Cloud("cloudInfo.swl"));
        // Single throws unless there is exactly one matching record, so this also proves no
        // duplicate fox work was uploaded.
        Assert.Equal(fox, cloud.m_dict[Fox].Single(w => !w.Completed).Id);
        Assert.True(cloud.m_dict[Castle].Single().Completed);
        Assert.Equal(foxWork, File.ReadAllBytes(Cloud(fox + ".dat")));
        Assert.Equal(string.Empty, AppData.ChangeSavedWorkId);
        Assert.Contains("bonus_pack_winter", Serializer.LoadFromFile<Dictionary<string, string>>(Cloud("settings.sav"))["openedBonuses"]);

        // Device B turns backup on from the settings page of a menu rebuilt by a return from the colouring screen.
        Device("B");
        // B starts with backup off, so nothing syncs until the settings toggle turns it on.
        AppData.GPServiceEnable = false;
        StartGame();
        Open(Castle);
        Tap("Canvas/Workbook/TopPanel/BackButton");
        Tap(Pages + "LibraryPage/Scroll/Viewport/Content/Header/BonusButton");
        Transform view = GameObject.Find("Canvas").transform.Find("MainMenu/Pages/MyWorksPage/Views/MyWorksView");
        bool[] duringSync = null;
        // Records, at the moment the cloud settings arrive, whether the updating block is shown
        // and the no-works block hidden. If the event never fires, duringSync stays null and the
        // equality check fails.
        ICloudConnector.Instance.OnGetSettings += settings => duringSync = new[]
        {
            view.Find("UpdatingBlock").gameObject.activeSelf, view.Find("NoWorksBlock").gameObject.activeSelf
        };
        Tap("Canvas/MainMenu/TabBar/SettingsTab");
        Tap(Pages + "SettingsPage/Backup");
        Assert.Equal(new[] { true, false }, duringSync);
        Assert.False(view.Find("UpdatingBlock").gameObject.activeSelf);
        Tap("Canvas/MainMenu/TabBar/LibraryTab");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<BonusViewPackBlock>(),
            b => b.transform.Find("TitleBlock/FoldButton/Title").GetComponent<Text>().text == "WINTER");

        Assert.Equal(foxWork, File.ReadAllBytes(SavedWorksList.GetPathToSave(fox)));
        Tap("Canvas/MainMenu/TabBar/MyWorksTab");
        // Only elements with a non-negative Index are counted, and ToDictionary throws if one work
        // id appears twice.
        var ticks = view.GetComponentsInChildren<MyWorksViewElement>().Where(e => e.Index >= 0)
            .ToDictionary(e => e.ViewableInfo.Id, e => e.transform.Find("CompletedTick").gameObject.activeSelf);
        Assert.False(ticks[fox]);
        Assert.True(ticks.Single(t => t.Key != fox).Value);
    }

    // A committed upload marks the work as in the cloud, so the device that made it takes a copy continued on
    // another device instead of uploading its own again.
    [Fact]
    public void J22_WorkContinuedOnDeviceB_ReachesDeviceA()
    {
        string fox = ColourOnDeviceA();
        Device("B");
        StartGame();
        Open(Fox);
        // Taps 250 units left of the picture's centre, not at the centre point that device A
        // tapped.
        PointerInput.Tap(PointerInput.ScreenPoint(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture")) + new Vector2(-250, 0));
        Tap("Canvas/Workbook/TopPanel/BackButton");
        byte[] foxOnB = File.ReadAllBytes(SavedWorksList.GetPathToSave(fox));

        // Back on A, a plain start must take B's copy, and the cloud must still hold B's bytes
        // rather than A's older file.
        Device("A");
        StartGame();

        Assert.Equal(foxOnB, File.ReadAllBytes(SavedWorksList.GetPathToSave(fox)));
        Assert.Equal(foxOnB, File.ReadAllBytes(Cloud(fox + ".dat")));
    }

    [Fact]
    public void J22_SaveRecord_QueuesUpload()
    {
        Device("A");
        StartGame();

        // Files are written straight into the saves folder, and SaveRecord only queues them; the
        // five frames carry out both uploads.
        File.WriteAllBytes(AppPathsConfig.SavesPath + "a.dat", new byte[] { 1 });
        File.WriteAllBytes(AppPathsConfig.SavesPath + "b.dat", new byte[] { 2 });
        ICloudConnector.Instance.SaveRecord(AppPathsConfig.SavesPath, "a.dat");
        ICloudConnector.Instance.SaveRecord(AppPathsConfig.SavesPath, "b.dat");
        EngineLoop.RunFrames(5);

        Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Cloud("a.dat")));
        Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Cloud("b.dat")));
    }

    [Fact]
    public void J22_Pause_HoldsQueuedUpload_ResumeSendsIt()
    {
        Device("A");
        StartGame();

        File.WriteAllBytes(AppPathsConfig.SavesPath + "a.dat", new byte[] { 1 });
        ICloudConnector.Instance.SaveRecord(AppPathsConfig.SavesPath, "a.dat");
        // The pause arrives before any frame runs, so the queued upload is held. ReadAllBytes
        // would throw on a missing file, so the empty result shows the cloud file exists with no
        // content yet.
        EngineLoop.SendApplicationPause(true);
        EngineLoop.RunFrames(5);
        Assert.Empty(File.ReadAllBytes(Cloud("a.dat")));

        EngineLoop.SendApplicationPause(false);
        EngineLoop.RunFrames(5);
        Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Cloud("a.dat")));
    }

    // ICloudConnector.cs:409 took the packs (OpenedBonuses) as the local side of the bonus-picture merge.
    [Fact]
    public void Settings_BonusPicturesMergeWithLocalPictures()
    {
        ColourOnDeviceA();
        Device("B");
        AppData.OpenedBonusPictures = new List<string> { "picB" };
        StartGame();

        // Sorting makes the check independent of merge order: B's own picture and A's shell must
        // both survive.
        Assert.Equal(new[] { "20250701_shell", "picB" }, AppData.OpenedBonusPictures.OrderBy(s => s));
    }

    // The download count took the ".dat.his" files, which are never requested, so it never reached zero and
    // the records of works with no file were never dropped.
    [Fact]
    public void Download_WhenAllArrive_DropsRecordsWithoutFiles()
    {
        string fox = ColourOnDeviceA();
        Device("B");
        var list = new SavedWorksList();
        // A record whose work id has no file locally or in the cloud; after the download it must
        // be dropped while the fox work stays.
        list.Dict["20251202_owl"] = new List<SavedWorkInfo> { new SavedWorkInfo("lost", new DateTime(2025, 3, 5), false, false, 0, false) };
        list.Save(false);

        StartGame();

        Assert.False(MainManager.Instance.SavedWorksList.Dict.ContainsKey("20251202_owl"));
        Assert.True(MainManager.Instance.SavedWorksList.CheckById(fox));
    }

    // A synced device has lost the files of two completed works of a picture that is no longer in the catalogue:
    // their records went from the list that CheckExistFiles walked, so the walk threw after the first.
    [Fact]
    public void CheckExistFiles_DropsCompletedWorksOfAPictureGoneFromTheCatalogue()
    {
        Device("A");
        var list = new SavedWorksList();
        list.Dict["20240101_gone"] = new List<SavedWorkInfo>
        {
            new SavedWorkInfo("g1", new DateTime(2024, 1, 1), true, false, 0, false), new SavedWorkInfo("g2", new DateTime(2024, 1, 2), true, false, 0, false)
        };
        list.Save(false);
        File.WriteAllBytes(SavedWorksList.GetPathToSave("g1"), new byte[] { 1 });
        File.WriteAllBytes(SavedWorksList.GetPathToSave("g2"), new byte[] { 1 });
        StartGame();
        // The files exist at start and are deleted afterwards, so only the explicit
        // CheckExistFiles call finds both missing.
        File.Delete(SavedWorksList.GetPathToSave("g1"));
        File.Delete(SavedWorksList.GetPathToSave("g2"));

        ICloudConnector.Instance.CheckExistFiles();

        Assert.False(MainManager.Instance.SavedWorksList.Dict.ContainsKey("20240101_gone"));
    }

    [Fact]
    public void SignInRefused_LeavesLocalAndCloudAlone()
    {
        ColourOnDeviceA();
        // Snapshot of the cloud index, compared byte for byte after B's refused sign-in.
        byte[] cloud = File.ReadAllBytes(Cloud("cloudInfo.swl"));
        Device("B");
        AppData.OpenedBonuses = new List<string> { "packB" };
        // With sign-in refused, B keeps only its own pack, its list stays empty and the cloud
        // index is untouched.
        PlayGamesPlatform.SignInRefused = true;

        StartGame();

        Assert.Equal(new[] { "packB" }, AppData.OpenedBonuses);
        Assert.Empty(MainManager.Instance.SavedWorksList.Dict);
        Assert.Equal(cloud, File.ReadAllBytes(Cloud("cloudInfo.swl")));
    }
}
