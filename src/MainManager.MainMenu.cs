/*
 * Builds the main menu in code. The five pages fill everything above a 160-high tab bar, which is
 * split into five equal slots by tab index. Corner buttons, the hidden updating image, the banner
 * space and the block plane go on top, and MainMenu gets every part through one Set chain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The main menu as the main scene holds it: the five pages, the tab bar, the block plane, the sync icon and the
// help button with its unread-replies badge, and the settings button that opens the hide-filters window.
public partial class MainManager
{
    private const float TabBarHeight = 160f;

    private void BuildMainMenu(RectTransform menu)
    {
        RectTransform pages = SceneLoader.Node("Pages", menu);
        // Pages stop 160 above the bottom edge, leaving room for the tab bar.
        pages.offsetMin = new Vector2(0f, TabBarHeight);
        LibraryPageView library = BuildLibraryPage(pages);
        DailyView daily = BuildDailyPage(pages);
        MyWorksPageView myWorks = BuildMyWorksPage(pages);
        PhotosView photos = BuildPhotosPage(pages);
        SettingsView settingsPage = BuildSettingsPage(pages);

        RectTransform tabBar = SceneLoader.Node("TabBar", menu);
        // Full width along the bottom edge, pivot at its base, 160 tall.
        tabBar.anchorMax = new Vector2(1f, 0f);
        tabBar.pivot = new Vector2(0.5f, 0f);
        tabBar.sizeDelta = new Vector2(0f, TabBarHeight);
        tabBar.gameObject.AddComponent<Image>();
        tabBar.gameObject.AddComponent<ChangeColorDependsOnAds>().Set("m_colorWithBanner", new Color(0.94f, 0.94f, 0.94f, 1f))
            .Set("m_colorNoBanner", Color.white);
        // The daily tab is built early so it can get its day label; its slot still comes from
        // index 1.
        DailyTabButton dailyTab = BuildTab<DailyTabButton>(tabBar, "DailyTab", 1, m_mainMenu.DailyTabClick);
        dailyTab.Set("m_dayField", SceneLoader.Label("Day", dailyTab.transform, ""));

        Button help = SceneLoader.Button("HelpButton", menu, "?", m_mainMenu.QuestionButtonClick);
        // 120x120, centre 70 in from the top-right corner; the settings button mirrors it at
        // top-left.
        SetRect(help.transform, new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(120f, 120f), new Vector2(-70f, -70f));
        Text badge = SceneLoader.Label("Badge", help.transform, "");
        badge.gameObject.SetActive(false);
        Button settings = SceneLoader.TranslatedButton("SettingsButton", menu, "settings", () => WindowManager.Instance.OpenHintWindow());
        SetRect(settings.transform, new Vector2(0f, 1f), new Vector2(0f, 1f), new Vector2(120f, 120f), new Vector2(70f, -70f));
        // 100x100 at a fixed offset from the menu's centre, and hidden at the start.
        RectTransform updating = SceneLoader.Node("UpdatingImage", menu, new Vector2(100f, 100f), new Vector2(-400f, 850f));
        updating.gameObject.AddComponent<Image>();
        updating.gameObject.SetActive(false);
        // The room at the bottom that the ad banner takes; none without ads.
        RectTransform bannerSpace = SceneLoader.Node("BannerSpace", menu);
        bannerSpace.anchorMax = new Vector2(1f, 0f);
        bannerSpace.pivot = new Vector2(0.5f, 0f);
        bannerSpace.gameObject.AddComponent<LayoutElement>();
        bannerSpace.gameObject.AddComponent<BannerSpace>().Set("m_canvas", (RectTransform)m_canvas.transform);
        // Added last, so it draws over every other part of the menu.
        GameObject blockPlane = SceneLoader.Add<Image>("BlockPlane", menu).gameObject;

        m_mainMenu.Set("m_canvas", m_canvas).Set("m_libraryPage", library).Set("m_dailyView", daily)
            .Set("m_myWorksPage", myWorks).Set("m_photosView", photos)
            .Set("m_libraryTab", BuildTab<LibraryTabButton>(tabBar, "LibraryTab", 0, m_mainMenu.LibraryTabClick))
            .Set("m_dailyTab", dailyTab)
            .Set("m_myWorksTab", BuildTab<LibraryTabButton>(tabBar, "MyWorksTab", 2, m_mainMenu.MyWorksTabClick))
            .Set("m_createTab", BuildTab<LibraryTabButton>(tabBar, "CreateTab", 3, m_mainMenu.CreateTabClick))
            .Set("m_settingsView", settingsPage).Set("m_settingsTab", BuildTab<LibraryTabButton>(tabBar, "SettingsTab", 4, m_mainMenu.SettingsTabClick))
            .Set("m_blockPlane", blockPlane).Set("m_updatingImage", updating.gameObject).Set("m_supportBadge", badge);
    }

    private static T BuildTab<T>(Transform bar, string name, int index, UnityAction onClick) where T : LibraryTabButton
    {
        Button button = SceneLoader.Button(name, bar, null, onClick);
        // Slot i spans fifths i to i+1 of the bar's width; for example, index 2 covers 0.4 to 0.6.
        SetRect(button.transform, new Vector2(index / 5f, 0f), new Vector2((index + 1) / 5f, 1f), Vector2.zero, Vector2.zero);
        var tab = button.gameObject.AddComponent<T>();
        // The icon is the button's own Image.
        tab.Set("m_text", SceneLoader.Label("Text", button.transform, "")).Set("m_icon", button.GetComponent<Image>());
        return tab;
    }

    /// <summary>
    /// sizeDelta is relative to the anchors. With stretched anchors a zero size fills them; with a
    /// point anchor it is the full size.
    /// </summary>
    private static RectTransform SetRect(Transform transform, Vector2 anchorMin, Vector2 anchorMax, Vector2 size, Vector2 position)
    {
        var rect = (RectTransform)transform;
        rect.anchorMin = anchorMin;
        rect.anchorMax = anchorMax;
        rect.sizeDelta = size;
        rect.anchoredPosition = position;
        return rect;
    }
}
