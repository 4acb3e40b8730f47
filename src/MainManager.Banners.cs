using UnityEngine;
using UnityEngine.UI;

public partial class MainManager
{
    // The Library page's banner strip as the scene has it: 360 high at the top of parent, the looping carousel with
    // its pages' container, the page dots, the cover that whitens the strip as the list closes it, the block plane
    // shown while the banners reload, and the controller with its switcher and movement. list is the library list
    // whose drags TopBannerScrolling shares with scroll. Call it while parent and list are inactive, as a scene
    // gives every field before the first Awake; scroll's m_scrollRect must be set.
    private TopBannersController BuildTopBanners(Transform parent, MainMenu mainMenu, LibraryPageScroll scroll, ScrollRect list)
    {
        RectTransform strip = SceneLoader.Node("TopBanners", parent);
        strip.anchorMin = new Vector2(0f, 1f);
        strip.pivot = new Vector2(0.5f, 1f);
        strip.sizeDelta = new Vector2(0f, BannerHeight);

        var carousel = SceneLoader.Add<PositScrollRectInfinity>("Carousel", strip);
        RectTransform pages = SceneLoader.Node("Pages", carousel.transform);
        pages.anchorMax = new Vector2(0f, 1f);
        pages.pivot = new Vector2(0f, 0.5f);
        carousel.content = pages;
        carousel.vertical = false;
        carousel.inertia = false;
        carousel.movementType = ScrollRect.MovementType.Unrestricted;

        RectTransform dots = SceneLoader.Node("Dots", strip);
        dots.anchorMax = new Vector2(1f, 0f);
        dots.sizeDelta = new Vector2(0f, 20f);
        dots.anchoredPosition = new Vector2(0f, 30f);
        var row = dots.gameObject.AddComponent<HorizontalLayoutGroup>();
        row.spacing = 16f;
        row.childAlignment = TextAnchor.MiddleCenter;
        row.childControlWidth = row.childControlHeight = row.childForceExpandWidth = row.childForceExpandHeight = false;
        var dot = SceneLoader.Node("Dot", s_templates, new Vector2(20f, 20f), Vector2.zero).gameObject.AddComponent<Image>();

        var cover = SceneLoader.Add<Image>("Cover", strip);
        cover.raycastTarget = false;
        var blockPlane = SceneLoader.Add<Image>("BlockPlane", strip);

        // The scene's cover curve falls: clear while the strip is open (1), white once the list has closed it (0). Its
        // velocity curve keeps the settling push at full speed up to either end.
        var movement = strip.gameObject.AddComponent<TopBannersMovement>()
            .Set("m_libraryPageScroll", scroll).Set("m_blockPlane", cover).Set("m_alfaCurve", AnimationCurve.EaseInOut(0f, 1f, 1f, 0f))
            .Set("m_velocityCurve", AnimationCurve.Constant(0f, 1f, 1f));
        var switcher = strip.gameObject.AddComponent<TopBannersAutoSwitcher>().Set("m_positScrollRect", carousel);
        var controller = strip.gameObject.AddComponent<TopBannersController>()
            .Set("m_mainMenu", mainMenu).Set("m_movementComponent", movement).Set("m_autoSwitcherComponent", switcher)
            .Set("m_topBannerContainer", pages).Set("m_pointPrefab", dot).Set("m_pointsContainer", dots).Set("m_blockPlane", blockPlane.gameObject);
        scroll.Set("m_topBanners", controller).Set("topBanner", strip);
        list.gameObject.AddComponent<TopBannerScrolling>()
            .Set("m_scrollRect", list).Set("m_libraryPageScroll", scroll).Set("m_topBanners", controller);
        return controller;
    }
}
