using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StartMenuTests : GameTest
{
    private const string Pages = "Canvas/MainMenu/Pages/";
    private const string Views = Pages + "LibraryPage/Scroll/Viewport/Content/Views/";

    private static MainMenu StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(60);
        return Object.FindObjectOfType<MainMenu>();
    }

    private static void Tap(string path)
    {
        PointerInput.Tap(GameObject.Find(path));
    }

    [Fact]
    public void J1_StartOpensTheLibraryWithTheCatalogue()
    {
        MainMenu menu = StartGame();

        Assert.Equal(MainMenuPage.Library, menu.MenuPage);
        Assert.Null(GameObject.Find("Canvas/MainMenu/BlockPlane"));
        Assert.Equal("Library", GameObject.Find("Canvas/MainMenu/TabBar/LibraryTab/Text").GetComponent<Text>().text);
        var catalogue = GameObject.Find(Pages + "LibraryPage").GetComponent<LibraryPageView>().ImagesInfo.Images.Select(i => i.Id).ToList();
        var shown = GameObject.Find(Views + "NewView").GetComponentsInChildren<NewViewElement>().Where(e => e.Index >= 0).ToList();
        Assert.NotEmpty(shown);
        Assert.All(shown, e => Assert.Contains(e.ViewableInfo.Id, catalogue));
        EngineLoop.RunSeconds(5f);
        Assert.Contains(FB.LoggedEvents, e => e.Name == AnalyticsEvents.session_start_device.ToString());
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void J2_TabsOpenTheirPagesAndASecondTapScrollsToTheTop()
    {
        MainMenu menu = StartGame();

        Tap("Canvas/MainMenu/TabBar/DailyTab");
        var daily = (RectTransform)GameObject.Find(Pages + "DailyPage").transform;
        Assert.True(daily.anchoredPosition.x > 0f);
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(0f, daily.anchoredPosition.x);
        Assert.Equal(MainMenuPage.Daily, menu.MenuPage);
        Assert.Null(GameObject.Find(Pages + "LibraryPage"));

        Tap("Canvas/MainMenu/TabBar/MyWorksTab");
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(MainMenuPage.MyWorks, menu.MenuPage);
        Assert.NotNull(GameObject.Find(Pages + "MyWorksPage/Views/MyWorksView"));
        Tap("Canvas/MainMenu/TabBar/CreateTab");
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(MainMenuPage.Photos, menu.MenuPage);
        Assert.Null(GameObject.Find(Pages + "MyWorksPage"));

        Tap("Canvas/MainMenu/TabBar/LibraryTab");
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(MainMenuPage.Library, menu.MenuPage);
        Tap(Pages + "LibraryPage/Scroll/Viewport/Content/Header/PopularButton");
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(MainMenuPage.Popular, menu.MenuPage);
        Assert.Null(GameObject.Find(Views + "NewView"));
        Assert.True(GameObject.Find("Canvas/MainMenu/TabBar/LibraryTab").GetComponent<LibraryTabButton>().Highlighted);

        var popular = GameObject.Find(Views + "PopularView/Scroll").GetComponent<ScrollRect>();
        popular.content.anchoredPosition = new Vector2(0f, 2000f);
        Tap("Canvas/MainMenu/TabBar/LibraryTab");
        EngineLoop.RunFrames(2);
        Assert.Equal(MainMenuPage.Popular, menu.MenuPage);
        Assert.Equal(1f, popular.verticalNormalizedPosition, 2);
    }
}
