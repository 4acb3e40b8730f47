/*
 * Exercises the data layer directly, with no menu on screen. It covers localization lookups and
 * translated labels, lockit fallback, saved-work lists on disk, impression counters,
 * preference-backed settings, the image catalogue and image asset loading. Each test calls
 * DataManager, LocalizationManager or AppData itself. Where a result arrives asynchronously, the
 * test advances the engine with EngineLoop frames. Some tests change process-wide state such as
 * the current culture or internet reachability. The culture is captured when the instance is built
 * and put back in Dispose, so one test's language never leaks into the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Serialization;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    /// <summary>
    /// Captured when the test instance is built, before any test switches to ru-RU, so Dispose can
    /// put back the culture the runner had.
    /// </summary>
    private readonly CultureInfo m_culture = CultureInfo.CurrentCulture;

    public override void Dispose()
    {
        // Restored before the base teardown. Without it, a Russian culture set by one test would
        // stay current for every test that runs after it.
        CultureInfo.CurrentCulture = m_culture;
        base.Dispose();
    }

    [Fact]
    public void J26_Localization()
    {
        // Set before the manager is created and initialised, so the Russian culture is current for
        // both steps.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        var localization = new LocalizationManager();
        string seen = null;
        // The handler reads the string at the moment LockitUpdated fires, so seen holds what a
        // listener gets on update, not a value fetched later.
        localization.LockitUpdated += () => seen = localization.GetString("close");

        // Before Init nothing is loaded, so the lookup falls back to the key itself.
        Assert.Equal("close", localization.GetString("close"));
        localization.Init();
        // Init does not load the data within the same frame: the lookup still falls back. The
        // trailing CR LF is stripped from the key before it is returned.
        Assert.Equal("close", localization.GetString("close\r\n"));
        // One frame lets the load finish and raise LockitUpdated.
        EngineLoop.RunFrame();

        Assert.True(localization.Inited);
        Assert.Equal("Закрыть", seen);
        // A bare line feed is trimmed as well, so the key still matches its translation.
        Assert.Equal("Январь", localization.GetString("month_01\n"));
        // The named locale is used, not the current Russian culture.
        Assert.Equal("Close", localization.GetStringForLocale("close", "en-US"));
        // An unknown key comes back unchanged, not empty or null.
        Assert.Equal("no_such_key", localization.GetString("no_such_key"));

        // The shared Instance is a different manager from the local one, so it needs its own Init
        // and frame before TranslatableText can use it.
        LocalizationManager.Instance.Init();
        EngineLoop.RunFrame();
        var label = new GameObject("Label", typeof(RectTransform)).AddComponent<UnityEngine.UI.Text>();
        label.text = "close";
        label.gameObject.AddComponent<TranslatableText>();
        // TranslatableText treats the label's current text as a key. After it runs, the text is
        // the Instance translation rather than the key.
        EngineLoop.RunFrames(2);
        Assert.NotEqual("close", label.text);
        Assert.Equal(LocalizationManager.Instance.GetString("close"), label.text);
    }

    [Fact]
    public void J26_RussianStart_MenuLabelsInRussian()
    {
        // Only the culture is set before the start; the game is expected to pick Russian from it.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);

        const string header = "Canvas/MainMenu/Pages/LibraryPage/Scroll/Viewport/Content/Header/";
        // Four library header tabs and the settings button; each label sits on a child named Text.
        string[] labels = { header + "NewButton", header + "PopularButton", header + "BonusButton", header + "JoinButton", "Canvas/MainMenu/SettingsButton" };
        Assert.Equal(new[] { "Новые", "Популярные", "Бонусы", "Присоединиться", "Настройки" },
            labels.Select(path => GameObject.Find(path + "/Text").GetComponent<UnityEngine.UI.Text>().text));
        Assert.Equal(SystemLanguage.Russian, LocalizationManager.Instance.CurrentLanguage);
        // Debug.Errors collects logged errors, so an empty list means the Russian start logged
        // none.
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Lockit_FallsBackToSameLanguageThenEnglish()
    {
        NewLockitInfo lockit = null;
        // The result is delivered through the callback; one frame runs so lockit is set before the
        // checks.
        DataManager.Instance.GetNewLockit(false, l => lockit = l);
        EngineLoop.RunFrame();

        // ru-BY falls to another locale of the same language and gets Russian. fr-FR finds no
        // French match and falls to English.
        Assert.Equal("Закрыть", lockit["close", "ru-BY"]);
        Assert.Equal("Close", lockit["close", "fr-FR"]);
    }

    [Fact]
    public void SavedWorks_SaveLoadLastSaveDelete()
    {
        ImageInfo image = DataManager.Instance.GetImageInfo("20251201_fox");
        var list = new SavedWorksList();
        var work = new SavedWorkData("w1");
        // The work goes to its own file at GetPathToSave. This is separate from the list index
        // that Save writes.
        work.Init(image, new byte[] { 1 }, 1, false);
        Serializer.SaveToFile(SavedWorksList.GetPathToSave("w1"), work);
        // Two index entries for one image: w1 is newer, w0 is older. Only w1 has a work file on
        // disk.
        list.Dict[image.Id] = new List<SavedWorkInfo>
        {
            new SavedWorkInfo("w1", new DateTime(2025, 1, 2), false, false, 0, false),
            new SavedWorkInfo("w0", new DateTime(2025, 1, 1), true, false, 0, false)
        };
        list.Save(false);

        // A fresh list reads the saved index back, so the checks test what Save persisted rather
        // than the in-memory dictionary.
        list = new SavedWorksList();
        // Both lookups pick the entry with the newest date, which is w1 over w0.
        Assert.Equal("w1", list.LastSaveOfImageId(image.Id));
        Assert.Equal("w1", list.LastSaveOfImageIdWithCompleted(image.Id));
        Assert.True(list.CheckSaveOfImageId(image.Id));
        Assert.Equal(image.Id, list.Load(SavedWorksList.GetPathToSave("w1")).ImageInfo.Id);
        // w0 is in the index but its file was never written, so loading it yields null instead of
        // throwing.
        Assert.Null(list.LoadById("w0"));

        ImageInfo deleted = null;
        // The event passes the image of the deleted work.
        list.OnWorkDeleted += i => deleted = i;
        list.Delete("w1");
        Assert.Equal(image.Id, deleted.Id);
        Assert.False(File.Exists(SavedWorksList.GetPathToSave("w1")));
        Assert.Null(list.LastSaveOfImageId(image.Id));
        // Delete records the removed entry in DeleteDict and persists it, so a brand-new list
        // still finds w1 there.
        Assert.Equal("w1", new SavedWorksList().DeleteDict[image.Id].Single().Id);
    }

    [Fact]
    public void ImageCounters_SavedAndReloaded_StopAfterSent()
    {
        var counters = new ImageCounters();
        // Two impressions for a, so its count is 2 after the round trip.
        counters.NewImpression("a");
        counters.NewImpression("a");
        // Once b is marked as sent, its count reads below zero. The impression that follows does
        // not turn it back into a positive count.
        counters.MarkAsSent("b");
        counters.NewImpression("b");
        // A save and load through Serializer, so both the counts and the sent mark must survive
        // serialization.
        Serializer.SaveToFile(AppPathsConfig.ImageCountersPath, counters);

        counters = Serializer.LoadFromFile<ImageCounters>(AppPathsConfig.ImageCountersPath);
        Assert.Equal(2, counters.GetImpressionsCount("a"));
        Assert.True(counters.GetImpressionsCount("b") < 0);
    }

    [Fact]
    public void AppData_FilterChangeRaisesPopupStateAndPersists()
    {
        int raised = 0;
        Action handler = () => raised++;
        AppData.ChangePopupState += handler;
        try
        {
            // The same value is set twice, and the event is raised once, because only an actual
            // change raises it.
            AppData.Hide3D = true;
            AppData.Hide3D = true;
            // Reloading the prefs before the check tests that Hide3D was persisted rather than
            // only held in memory.
            PlayerPrefs.Reload();
            Assert.Equal(1, raised);
            Assert.True(AppData.Hide3D);
        }
        finally
        {
            // The event is static, so the handler is removed in finally to keep later tests from
            // counting into it.
            AppData.ChangePopupState -= handler;
        }
    }

    [Fact]
    public void AppData_CloudSettingsReachPrefs()
    {
        // The local list starts with the sea pack only. The settings hold winter and sea joined by
        // a newline.
        AppData.OpenedBonuses = new List<string> { "bonus_pack_sea" };
        AppData.LocalSettings = new Dictionary<string, string> { { "openedBonuses", "bonus_pack_winter\nbonus_pack_sea" }, { "dateOnFirstLauch", "20250101" } };
        // The newline-separated string becomes the bonus list in its stored order, and the date
        // string is parsed into an int.
        AppData.SetPrefsFromSettings();

        Assert.Equal(new[] { "bonus_pack_winter", "bonus_pack_sea" }, AppData.OpenedBonuses);
        Assert.Equal(20250101, AppData.DateOnFirstLauch);
        // The settings are also written to settings.sav under SavesPath and read back here as a
        // string dictionary.
        var saved = Serializer.LoadFromFile<Dictionary<string, string>>(AppPathsConfig.SavesPath + "settings.sav");
        Assert.Equal("20250101", saved["dateOnFirstLauch"]);
    }

    [Fact]
    public void Catalogue_DailyEndsToday_ForcedReloadQuietWhenUnchanged()
    {
        ImagesInfo images = null;
        // With false, the callback has run before GetImages returns, since images is used without
        // any frame in between.
        DataManager.Instance.GetImages(false, i => images = i);
        Assert.Equal(24, images.Images.Count);
        // The daily list begins with today's entry, and its entries fall in three distinct months.
        Assert.Equal(DateTime.Today, images.DailyImages.First().DateTime);
        Assert.Equal(3, images.DailyImages.GroupBy(a => a.Month).Count());

        int updated = 0;
        DataManager.Instance.OnLibraryUpdated += () => updated++;
        // A forced reload with no callback on an unchanged catalogue must not raise
        // OnLibraryUpdated.
        DataManager.Instance.GetImages(true, null);
        Assert.Equal(0, updated);
    }

    [Fact]
    public void ImageAsset_OfflineOnlyEmbeddedOrCached()
    {
        // The first local image ships with the app; the remote one has to be downloaded.
        ImageInfo embedded = DataManager.Instance.LocalImagesInfo.Images[0];
        ImageInfo remote = DataManager.Instance.GetImageInfo("20251117_rose");
        var results = new List<bool>();
        // Each call appends whether it succeeded with a texture, so results keeps the calls in
        // order.
        Action<bool, string, Texture2D> collect = (ok, id, tex) => results.Add(ok && tex != null);

        // Call order matters. Offline, the embedded asset loads and the remote one fails. Online,
        // the remote one downloads and is cached. Offline again, it loads from the cache. That
        // gives true, false, true, true.
        Application.internetReachability = NetworkReachability.NotReachable;
        DataManager.Instance.GetImageAsset(embedded, collect);
        DataManager.Instance.GetImageAsset(remote, collect);
        // Before any download, the remote asset is not held locally.
        Assert.False(DataManager.Instance.CheckLocalAsset(remote));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        DataManager.Instance.GetImageAsset(remote, collect);
        Application.internetReachability = NetworkReachability.NotReachable;
        DataManager.Instance.GetImageAsset(remote, collect);

        Assert.Equal(new[] { true, false, true, true }, results);
        Assert.True(DataManager.Instance.CheckLocalAsset(remote));
    }
}
