/*
 * Checks the Bonus and Daily pages of the main menu: their pack and month blocks with titles and
 * progress, folding, the today panel, long taps that show the big preview, and opening pictures
 * from them. Save writes a completed work and the saved works list before the game starts, so a
 * tile counts as done. StartGame clears the static image list and lets MainManager build the menu
 * over 30 frames. Blocks finds the blocks a page has instantiated by their clone name, and Label
 * reads a block's title or progress text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BonusDailyTests : GameTest
{
    private const string Library = "Canvas/MainMenu/Pages/LibraryPage/Scroll/Viewport/Content/";
    private const string Bonus = Library + "Views/BonusView";
    private const string Daily = "Canvas/MainMenu/Pages/DailyPage";

    private static void StartGame()
    {
        // CurrentImagesInfo is static, so it is emptied before each start.
        MainMenu.CurrentImagesInfo.Clear();
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
    }

    // A completed save of the picture, as the colouring screen leaves it.
    private static void Save(string imageId, string saveId)
    {
        var work = new SavedWorkData(saveId);
        work.Init(DataManager.Instance.GetAnyImageInfo(imageId), new Texture2D(4, 4).EncodeToPNG(), 1, true);
        Serializer.SaveToFile(SavedWorksList.GetPathToSave(saveId), work);
        var list = new SavedWorksList();
        list.Dict[imageId] = new List<SavedWorkInfo> { new SavedWorkInfo(saveId, DateTime.Now, true, false, 0, false) };
        list.Save(false);
    }

    private static List<Transform> Blocks(string view, string name)
    {
        Transform content = GameObject.Find(view + "/Scroll/Viewport/Content").transform;
        return Enumerable.Range(0, content.childCount).Select(content.GetChild)
            .Where(t => t.name == name + "(Clone)" && t.gameObject.activeSelf).ToList();
    }

    private static string Label(Transform block, string name) => block.Find("TitleBlock/FoldButton/" + name).GetComponent<Text>().text;

    private static void Tap(GameObject go, float seconds = 0.5f)
    {
        PointerInput.Tap(go);
        EngineLoop.RunSeconds(seconds);
    }

    [Fact]
    public void J8_BonusTab_PacksFoldTapLongTapAndFacebookPage()
    {
        Save("20250115_sleigh", "s1");
        StartGame();
        Tap(GameObject.Find(Library + "Header/BonusButton"), 1f);
        Assert.Equal(MainMenuPage.Bonus, WindowManager.Instance.GetMainMenu().MenuPage);
        // With no pack opened, the page shows NoBonusesBlock, whose button opens the Facebook
        // page.
        Tap(GameObject.Find(Bonus + "/NoBonusesBlock/FbPageButton"));
        Assert.Equal("https://facebook.com/100000000000001/", Application.OpenedUrls.Last());

        AppData.OpenedBonuses = new List<string> { "bonus_pack_winter", "bonus_pack_sea#" };
        AppData.OpenedBonusPictures = new List<string> { "20250701_shell" };
        WindowManager.Instance.GetMainMenu().UpdateBonusTab(true);
        EngineLoop.RunSeconds(1f);
        Assert.False(GameObject.Find(Bonus).transform.Find("NoBonusesBlock").gameObject.activeSelf);
        List<Transform> blocks = Blocks(Bonus, "BonusViewPackBlock");
        // Sea comes before winter. Winter's 1/3 counts the completed sleigh save, while sea's
        // opened shell picture has no save and stays at 0/1.
        Assert.Equal(new[] { "SEA", "WINTER" }, blocks.Select(b => Label(b, "Title")));
        Assert.Equal(new[] { "0/1", "1/3" }, blocks.Select(b => Label(b, "Progress")));
        Assert.Equal(3, blocks[1].Find("Childs").childCount);

        float winterTop = ((RectTransform)blocks[1]).anchoredPosition.y;
        Tap(blocks[0].Find("TitleBlock/FoldButton").gameObject);
        Assert.False(blocks[0].Find("Childs").gameObject.activeSelf);
        // Folding sea hides its pictures and moves the winter block up, so winter's anchored y
        // grows.
        Assert.True(((RectTransform)blocks[1]).anchoredPosition.y > winterTop);
        Tap(GameObject.Find(Bonus + "/FoldAllButton"));
        Assert.False(blocks[1].Find("Childs").gameObject.activeSelf);
        // Winter is unfolded again so the sleigh tile can be reached.
        Tap(blocks[1].Find("TitleBlock/FoldButton").gameObject);

        Transform sleigh = blocks[1].Find("Childs").Cast<Transform>().First(t => t.GetComponent<BonusViewElement>().ViewableInfo.Id == "20250115_sleigh");
        PointerInput.LongTap(sleigh.Find("Image").gameObject, 1f);
        EngineLoop.RunSeconds(0.5f);
        Assert.True(GameObject.Find(Bonus).transform.Find("BigPreview").gameObject.activeSelf);
        // The action sheet's answer is posted as a message. After answer "2" the menu is gone and
        // save s1 is open, with Bonus as the page to return to.
        EngineLoop.Post(() => GameObject.Find("ActionSheetWrapper").SendMessage("OnActionSheetResult", "2"));
        EngineLoop.RunSeconds(1f);
        Assert.Null(WindowManager.Instance.GetMainMenu());
        Assert.Equal("s1", MainMenu.WorkId);
        Assert.Equal(MainMenuPage.Bonus, MainMenu.LastPage);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void J9_DailyTab_MonthsTodayPanelBannerAndTabDay()
    {
        DateTime today = DateTime.Today;
        DateTime lastMonth = today.AddMonths(-1);
        // Day 02 of last month has a save, so that month's progress is 1 of its day count; today's
        // picture has a save as well.
        Save(lastMonth.ToString("yyyyMM") + "02_daily", "d1");
        Save(today.ToString("yyyyMMdd") + "_daily", "d0");
        StartGame();
        Assert.Equal(today.Day.ToString(), GameObject.Find("Canvas/MainMenu/TabBar/DailyTab/Day").GetComponent<Text>().text);
        Tap(GameObject.Find("Canvas/MainMenu/TabBar/DailyTab"), 1f);
        Assert.Equal(MainMenuPage.Daily, WindowManager.Instance.GetMainMenu().MenuPage);

        List<Transform> blocks = Blocks(Daily, "DailyViewMonthBlock");
        string Month(DateTime d) => LocalizationManager.Instance.GetString(d.ToString("'month_'MM")).ToUpper();
        // On the first of a month, the current month has no earlier day, so last month's block
        // comes first and there are two blocks. Otherwise it is the second of three: on 15 March,
        // for example, the blocks are March, February and an earlier month.
        Transform last = blocks[today.Day == 1 ? 0 : 1];
        Assert.Equal(Month(lastMonth), Label(last, "Title"));
        Assert.Equal("1/" + DateTime.DaysInMonth(lastMonth.Year, lastMonth.Month), Label(last, "Progress"));
        Assert.Equal(today.Day == 1 ? 2 : 3, blocks.Count);
        // Today's picture sits in the today panel, not among the month tiles.
        Assert.DoesNotContain(GameObject.Find(Daily).GetComponentsInChildren<DailyViewElement>(), e => e.ViewableInfo.Id == today.ToString("yyyyMMdd") + "_daily");

        Transform banner = GameObject.Find(Daily + "/Scroll/Viewport/Content/TodayPanel/TodayContainer").transform.GetChild(0);
        // Only the header's first word, the month name, is compared, in lower case.
        Assert.Equal(Month(today).ToLower(), banner.Find("Texts/Header").GetComponent<Text>().text.ToLower().Split(' ')[0]);
        Assert.NotNull(banner.Find("TodayPic").GetComponent<RawImage>().texture);
        Assert.Same(WindowManager.Instance.GetMainMenu().TodayPic, banner.Find("TodayPic").GetComponent<RawImage>().texture);
        // Set because today's picture has a completed save.
        Assert.NotNull(WindowManager.Instance.GetMainMenu().TodayPicColored);

        float lastTop = ((RectTransform)last).anchoredPosition.y;
        Tap(blocks[0].Find("TitleBlock/FoldButton").gameObject);
        Assert.False(blocks[0].Find("Childs").gameObject.activeSelf);
        Assert.True(((RectTransform)last).anchoredPosition.y > lastTop);

        Tap(banner.Find("background").gameObject, 1f);
        Assert.Null(WindowManager.Instance.GetMainMenu());
        Assert.Equal(today.ToString("yyyyMMdd") + "_daily", MainMenu.CurrentImageInfo.Id);
        Assert.Equal(MainMenuPage.Daily, MainMenu.LastPage);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Bonus_PictureOfAnOpenPack_IsShownOnce()
    {
        // Winter is listed twice, once with the # suffix, and snowman is also an opened picture,
        // yet the pack gives one block with three pictures and no picture shown twice.
        AppData.OpenedBonuses = new List<string> { "bonus_pack_winter", "bonus_pack_winter#" };
        AppData.OpenedBonusPictures = new List<string> { "20250115_snowman" };
        StartGame();
        Tap(GameObject.Find(Library + "Header/BonusButton"), 1f);

        Transform block = Assert.Single(Blocks(Bonus, "BonusViewPackBlock"));
        Assert.Equal("0/3", Label(block, "Progress"));
        Assert.Equal(3, block.Find("Childs").Cast<Transform>().Count(t => t.GetComponent<BonusViewElement>().Index >= 0));
    }

    [Fact]
    public void Daily_BackFromAPicture_UnfoldsItsMonth()
    {
        StartGame();
        Tap(GameObject.Find("Canvas/MainMenu/TabBar/DailyTab"), 1f);
        Transform block = Blocks(Daily, "DailyViewMonthBlock")[0];
        // Opening a tile closes the menu. The block is then folded through Click, and the library
        // is started again on Daily.
        Tap(block.Find("Childs").GetChild(0).Find("Image").gameObject, 1f);
        block.GetComponent<DailyViewMonthBlock>().Click();
        Assert.False(block.Find("Childs").gameObject.activeSelf);

        MainManager.Instance.StartLibrary(MainMenuPage.Daily, true);
        EngineLoop.RunSeconds(1f);
        // The first month block shows unfolded again, although it was folded when the picture was
        // left.
        Assert.True(Blocks(Daily, "DailyViewMonthBlock")[0].Find("Childs").gameObject.activeSelf);
    }

    [Fact]
    public void Daily_BannerReload_LeavesNoTranslationOnTheOldBanner()
    {
        StartGame();
        Tap(GameObject.Find("Canvas/MainMenu/TabBar/DailyTab"), 1f);
        TopBannerDaily old = GameObject.Find(Daily).GetComponentInChildren<TopBannerDaily>();
        Assert.NotNull(old);
        DataManager.Instance.GetBanners(null, true);
        EngineLoop.RunFrames(2);

        // The old banner is destroyed, so Unity's == null is true for it.
        Assert.True(old == null);
        // The cast to object compares references, so a handler still held for the destroyed banner
        // would be found.
        Assert.DoesNotContain(LocalizationManager.Instance.LockitUpdated.GetInvocationList(), d => d.Target == (object)old);
    }
    private static void ColourFully(GameObject tile)
    {
        // Opens the picture, picks the lasso and taps the picture. The loop runs until the win
        // screen's skip button exists, and then the win screen and share window are closed.
        Tap(tile, 1f);
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/Workbook/WinScreen/SkipButton") != null);
        Tap(GameObject.Find("Canvas/Workbook/WinScreen/SkipButton"), 2f);
        Tap(GameObject.Find("Canvas/ShareWindow/CloseButton"), 2f);
    }

    // Back from the colouring screen the today panel shows today's picture coloured and a month tile has its
    // completed mark; on the Library page a long tap on the daily banner shows the big preview.
    [Fact]
    public void Daily_BackFromColouring_TodayColoured_TileMarked_BannerLongTapPreviews()
    {
        StartGame();
        Tap(GameObject.Find("Canvas/MainMenu/TabBar/DailyTab"), 1f);
        // There is no coloured picture of today until today's daily is completed.
        Assert.Null(WindowManager.Instance.GetMainMenu().TodayPicColored);
        ColourFully(GameObject.Find(Daily + "/Scroll/Viewport/Content/TodayPanel/TodayContainer").transform.GetChild(0).Find("background").gameObject);
        Assert.NotNull(WindowManager.Instance.GetMainMenu().TodayPicColored);

        ColourFully(Blocks(Daily, "DailyViewMonthBlock")[0].Find("Childs").GetChild(0).Find("Image").gameObject);
        // The first tile of the first month block now shows its completed mark.
        Assert.True(Blocks(Daily, "DailyViewMonthBlock")[0].Find("Childs").GetChild(0).Find("CompletedMark").gameObject.activeSelf);

        Tap(GameObject.Find("Canvas/MainMenu/TabBar/LibraryTab"), 1f);
        // Long tap on the daily banner in the Library page's strip. Assert.True uses GameObject's
        // conversion to bool, which is true while the preview exists.
        PointerInput.LongTap(GameObject.Find(Library + "BannerFake/TopBanners/Carousel/Pages/TopBannerDaily(Clone)"), 1f);
        Assert.True(GameObject.Find("Canvas/MainMenu/BigPreview"));
        Assert.Empty(Debug.Errors);
    }
}
