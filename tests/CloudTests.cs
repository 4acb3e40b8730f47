using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using Serialization;
using UnityEngine;
using Xunit;

public class CloudTests : GameTest
{
    private const string Picture = "20251201_fox";

    private string Cloud(string name)
    {
        return Path.Combine(Directory.CreateDirectory(Path.Combine(DataPath, "SavedGamesCloud")).FullName, name);
    }

    private static SavedWorkInfo Work(string id, int day)
    {
        return new SavedWorkInfo(id, new DateTime(2025, 3, day), false, false, 0, false);
    }

    private static void WriteWork(string path, string id)
    {
        var data = new SavedWorkData(id);
        data.Init(DataManager.Instance.GetImageInfo(Picture), new byte[] { 7 }, 1, false);
        Serializer.SaveToFile(path, data);
    }

    // Local: one work and the given bonus lists. Cloud: settings and an index holding cloudWorks.
    private void Prepare(Dictionary<string, List<SavedWorkInfo>> localWorks, Dictionary<string, List<SavedWorkInfo>> cloudWorks)
    {
        AppData.GPServiceEnable = true;
        AppData.OpenedBonuses = new List<string> { "packA" };
        AppData.OpenedBonusPictures = new List<string> { "picA" };
        var list = new SavedWorksList();
        foreach (var pair in localWorks)
        {
            list.Dict[pair.Key] = pair.Value;
        }
        list.Save(false);
        Serializer.SaveToFile(Cloud("settings.sav"), new Dictionary<string, string>
        {
            { "openedBonuses", "packB" },
            { "openedBonusPictures", "picB" }
        });
        Serializer.SaveToFile(Cloud("cloudInfo.swl"), new CloudInfo
        {
            m_dict = cloudWorks,
            m_deleteDict = new Dictionary<string, List<SavedWorkInfo>>(),
            m_photoList = new List<PhotoInfo>(),
            m_photoDeleteList = new List<PhotoInfo>()
        });
    }

    private static void StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(10);
    }

    [Fact]
    public void J22_Init_MergesSettings_DownloadsNewerCloudWork_UploadsNewerLocalWork()
    {
        Prepare(new Dictionary<string, List<SavedWorkInfo>> { { Picture, new List<SavedWorkInfo> { Work("mine", 5) } } },
            new Dictionary<string, List<SavedWorkInfo>> { { "20251202_owl", new List<SavedWorkInfo> { Work("theirs", 9) } } });
        WriteWork(SavedWorksList.GetPathToSave("mine"), "mine");
        WriteWork(Cloud("theirs.dat"), "theirs");

        StartGame();

        Assert.Equal(new[] { "packA", "packB" }, AppData.OpenedBonuses.OrderBy(s => s));
        Assert.Contains("packA", Serializer.LoadFromFile<Dictionary<string, string>>(Cloud("settings.sav"))["openedBonuses"]);
        Assert.Equal(File.ReadAllBytes(SavedWorksList.GetPathToSave("mine")), File.ReadAllBytes(Cloud("mine.dat")));
        Assert.Equal("theirs", MainManager.Instance.SavedWorksList.LoadById("theirs").Id);
        Assert.True(MainManager.Instance.SavedWorksList.Dict["20251202_owl"].Single().IsCloudUpdated);
        Assert.Contains("20251202_owl", AppData.UnlockedImages);
    }

    [Fact]
    public void J22_SaveRecord_QueuesUpload()
    {
        Prepare(new Dictionary<string, List<SavedWorkInfo>>(), new Dictionary<string, List<SavedWorkInfo>>());
        StartGame();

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
        Prepare(new Dictionary<string, List<SavedWorkInfo>>(), new Dictionary<string, List<SavedWorkInfo>>());
        StartGame();

        File.WriteAllBytes(AppPathsConfig.SavesPath + "a.dat", new byte[] { 1 });
        ICloudConnector.Instance.SaveRecord(AppPathsConfig.SavesPath, "a.dat");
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
        Prepare(new Dictionary<string, List<SavedWorkInfo>>(), new Dictionary<string, List<SavedWorkInfo>>());
        StartGame();

        Assert.Equal(new[] { "picA", "picB" }, AppData.OpenedBonusPictures.OrderBy(s => s));
    }

    // The download count took the ".dat.his" files, which are never requested, so it never reached zero and
    // the records of works with no file were never dropped.
    [Fact]
    public void Download_WhenAllArrive_DropsRecordsWithoutFiles()
    {
        Prepare(new Dictionary<string, List<SavedWorkInfo>> { { Picture, new List<SavedWorkInfo> { Work("lost", 5) } } },
            new Dictionary<string, List<SavedWorkInfo>> { { "20251202_owl", new List<SavedWorkInfo> { Work("theirs", 9) } } });
        WriteWork(Cloud("theirs.dat"), "theirs");

        StartGame();

        Assert.False(MainManager.Instance.SavedWorksList.Dict.ContainsKey(Picture));
        Assert.True(MainManager.Instance.SavedWorksList.CheckById("theirs"));
    }

    [Fact]
    public void SignInRefused_LeavesLocalAndCloudAlone()
    {
        Prepare(new Dictionary<string, List<SavedWorkInfo>> { { Picture, new List<SavedWorkInfo> { Work("mine", 5) } } },
            new Dictionary<string, List<SavedWorkInfo>> { { "20251202_owl", new List<SavedWorkInfo> { Work("theirs", 9) } } });
        WriteWork(SavedWorksList.GetPathToSave("mine"), "mine");
        WriteWork(Cloud("theirs.dat"), "theirs");
        PlayGamesPlatform.SignInRefused = true;

        StartGame();

        Assert.Equal(new[] { "packA" }, AppData.OpenedBonuses);
        Assert.False(File.Exists(Cloud("mine.dat")));
        Assert.False(MainManager.Instance.SavedWorksList.Dict.ContainsKey("20251202_owl"));
    }
}
