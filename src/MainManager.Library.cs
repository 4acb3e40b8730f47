/*
 * Builds the Library page in code. A page-wide vertical scroll holds the banner slot, the header
 * and the view area, stacked from the top. The header's upper half has four sub-tab buttons, and
 * its lower half a horizontal category strip with a hidden template tab. The five sub-views share
 * the view area, with New and Category using one element prefab, and all of them get the same
 * TopBannersController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The Library page as the main scene holds it: the sub-tab buttons, the category strip, the banner strip and the
// New, Popular, Bonus, Join and Category grids.
public partial class MainManager
{
    private const float LibraryHeaderHeight = 260f;
    private const float BannerHeight = 360f;

    private LibraryPageView BuildLibraryPage(Transform pages)
    {
        RectTransform root = SceneLoader.Node("LibraryPage", pages);
        var page = root.gameObject.AddComponent<LibraryPageView>();

        // The page scrolls as a whole first: the banner strip above the header goes away before the lists move.
        ScrollRect pageScroll = BuildScroll(root, true);
        // The content is one banner taller than the page. Scrolling 360 up hides the banner and
        // brings the header to the top, where header and views together fill the page exactly.
        float pageHeight = ((RectTransform)pages).rect.height;
        RectTransform content = pageScroll.content;
        content.sizeDelta = new Vector2(0f, BannerHeight + pageHeight);
        RectTransform bannerPlace = SceneLoader.Node("BannerFake", content);
        SetRect(bannerPlace, new Vector2(0f, 1f), Vector2.one, new Vector2(0f, BannerHeight), new Vector2(0f, -BannerHeight / 2f));
        RectTransform header = SceneLoader.Node("Header", content);
        // Centre positions measured from the top: banner at -180, header at -360 - 130 = -490, and
        // views at -620 minus half their height.
        SetRect(header, new Vector2(0f, 1f), Vector2.one, new Vector2(0f, LibraryHeaderHeight), new Vector2(0f, -BannerHeight - LibraryHeaderHeight / 2f));
        string[] tabs = { "NewButton", "PopularButton", "BonusButton", "JoinButton" };
        UnityEngine.Events.UnityAction[] clicks = { page.NewButtonClick, page.PopularButtonClick, page.BonusButtonClick, page.JoinButtonClick };
        for (int i = 0; i < tabs.Length; i++)
        {
            // The key is library_ plus the lowercase name without Button, so NewButton becomes
            // library_new.
            Button tab = SceneLoader.TranslatedButton(tabs[i], header, "library_" + tabs[i].Replace("Button", "").ToLowerInvariant(), clicks[i]);
            // Tab i takes the i-th quarter of the header's upper half.
            SetRect(tab.transform, new Vector2(i / 4f, 0.5f), new Vector2((i + 1) / 4f, 1f), Vector2.zero, Vector2.zero);
        }

        ScrollRect categoryScroll = BuildScroll(header, false);
        SetRect(categoryScroll.transform, Vector2.zero, new Vector2(1f, 0.5f), Vector2.zero, Vector2.zero);
        RectTransform categories = categoryScroll.content;
        categories.gameObject.AddComponent<HorizontalLayoutGroup>();
        // The strip's width follows its tabs, so it scrolls once they overflow.
        categories.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        var categoryGrid = categoryScroll.gameObject.AddComponent<CustomCategoryGrid>().Set("transformPos", categories);
        CategoryTab categoryTab = BuildCategoryTab(categories, categoryScroll);
        GameObject categoryEmpty = SceneLoader.Node("CategoryEmpty", categories, new Vector2(40f, 100f), Vector2.zero).gameObject;
        categoryEmpty.SetActive(false);

        // The views get what the header leaves of one page height.
        float viewsHeight = pageHeight - LibraryHeaderHeight;
        RectTransform views = SceneLoader.Node("Views", content);
        SetRect(views, new Vector2(0f, 1f), Vector2.one, new Vector2(0f, viewsHeight), new Vector2(0f, -BannerHeight - LibraryHeaderHeight - viewsHeight / 2f));
        NewViewElement newElement = BuildLibraryElement<NewViewElement>();
        NewView newView = BuildLibrarySubView<NewView>("NewView", views, newElement);
        PopularView popularView = BuildLibrarySubView<PopularView>("PopularView", views, BuildLibraryElement<PopularViewElement>());
        // The Category view reuses the New view's element prefab.
        CategoryView categoryView = BuildLibrarySubView<CategoryView>("CategoryView", views, newElement);
        BonusView bonusView = BuildBonusView(views);
        JoinView joinView = BuildJoinView(views);
        // New comes first; it is also the page's main sub-view.
        var subViews = new List<LibrarySubPageView> { newView, popularView, bonusView, joinView, categoryView };

        var libraryPageScroll = pageScroll.gameObject.AddComponent<LibraryPageScroll>();
        libraryPageScroll.Set("m_scrollRect", pageScroll).Set("banerFake", bannerPlace.gameObject.AddComponent<LayoutElement>()).Set("header", header);
        // Built after the sub-views because it reads the New view's Scroll child.
        TopBannersController banners = BuildTopBanners(bannerPlace, m_mainMenu, libraryPageScroll, newView.transform.Find("Scroll").GetComponent<ScrollRect>());
        // Every sub-view shares this one banner controller.
        subViews.ForEach(view => view.Set("m_topBanners", banners));

        return page.Set("m_mainMenu", m_mainMenu).Set("m_mainSubView", newView).Set("m_subViews", subViews)
            .Set("m_newView", newView).Set("m_popularView", popularView).Set("m_bonusView", bonusView)
            .Set("m_joinView", joinView).Set("m_сategoryView", categoryView).Set("m_categoryTab", categoryTab)
            .Set("m_categoryEmpty", categoryEmpty).Set("m_categoryScroll", categoryScroll).Set("categoryGrid", categoryGrid);
    }

    // The template tab that the page clones for each category.
    private static CategoryTab BuildCategoryTab(Transform parent, ScrollRect scroll)
    {
        // A 300x100 template that starts inactive. Its LayoutElement width of 300 keeps each clone
        // that wide in the strip's horizontal layout.
        RectTransform rect = SceneLoader.Node("CategoryTab", parent, new Vector2(300f, 100f), Vector2.zero);
        var tab = rect.gameObject.AddComponent<CategoryTab>();
        Transform button = SceneLoader.Button("Button", rect, null, tab.OnClick).transform;
        var tabButton = rect.gameObject.AddComponent<LibraryTabButton>().Set("m_text", SceneLoader.Label("Text", button, ""));
        // The tab's own graphic takes the pressed colour.
        var pressed = new ButtonEffect { element = button.GetComponent<Image>(), activeColor = new Color(0.85f, 0.85f, 0.85f), defaultColor = Color.white };
        var effect = rect.gameObject.AddComponent<ButtonEffectComponent>().Set("m_elements", new List<ButtonEffect> { pressed });
        rect.gameObject.AddComponent<LayoutElement>().preferredWidth = 300f;
        rect.gameObject.SetActive(false);
        return tab.Set("libraryTabButton", tabButton).Set("buttonEffect", effect).Set("scrollRect", scroll).Set("trans", rect);
    }

    private BonusView BuildBonusView(Transform parent)
    {
        BonusViewElement element = BuildLibraryElement<BonusViewElement>();
        BonusView view = BuildLibrarySubView<BonusView>("BonusView", parent, element, false);
        GameObject noBonuses = SceneLoader.TranslatedLabel("NoBonusesBlock", view.transform, "no_bonuses").gameObject;
        Button fbPage = SceneLoader.TranslatedButton("FbPageButton", noBonuses.transform, "facebook", view.OpenFbPage);
        // A 500x120 button placed 200 below the block's centre.
        SetRect(fbPage.transform, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(500f, 120f), new Vector2(0f, -200f));
        noBonuses.SetActive(false);
        Button foldAll = SceneLoader.Button("FoldAllButton", view.transform, "-", view.FoldAll);
        // Sits in the top-right corner, its centre 60 in from each edge.
        SetRect(foldAll.transform, Vector2.one, Vector2.one, new Vector2(100f, 100f), new Vector2(-60f, -60f));
        var packBlock = BuildPackBlock<BonusViewPackBlock>("BonusViewPackBlock", view.transform.Find("Scroll").GetComponent<ScrollRect>(), block => block.Click);
        return view.Set("m_noBonusesBlock", noBonuses).Set("m_packBlockPrefab", packBlock).Set("m_elementPrefab", element);
    }

    private JoinView BuildJoinView(Transform parent)
    {
        JoinViewElement element = BuildLibraryElement<JoinViewElement>();
        JoinView view = BuildLibrarySubView<JoinView>("JoinView", parent, element, false);
        Transform scroll = view.transform.Find("Scroll");
        // The rooms, kept out of the pool's grid, stack down the list.
        RectTransform rooms = scroll.GetComponent<ScrollRect>().content;
        var stack = rooms.gameObject.AddComponent<VerticalLayoutGroup>();
        stack.padding = new RectOffset(20, 20, 20, 20);
        stack.spacing = 20f;
        // The layout doesn't drive child heights, so each room keeps the 500 set on the element,
        // and the fitter grows the list to hold them.
        stack.childControlHeight = stack.childForceExpandHeight = false;
        rooms.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        ((RectTransform)element.transform).sizeDelta = new Vector2(0f, 500f);
        // Each room's picture joins that room.
        UnityEditor.Events.UnityEventTools.AddObjectPersistentListener<JoinViewElement>(element.transform.Find("Image").GetComponent<Button>().onClick, view.Join, element);
        // Pull handling acts on the same rooms list.
        var pull = scroll.gameObject.AddComponent<PullHandler>().Set("m_TargetRectTransform", scroll.GetComponent<ScrollRect>().content);
        return view.Set("m_pullHandler", pull).Set("parent", rooms).Set("m_elementPrefab", element);
    }
}
