/*
 * Builds the Daily, My Works and Photos pages in code on top of the shared image-view builder.
 * Daily gets a 510-high today panel at the top of its list, a month block prefab and an element
 * with a day label. My Works gets a two-button segmented header above two sub-views that share one
 * element prefab. Each page receives its prefabs and blocks through Set chains.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The Daily, My Works and Create pages as the main scene holds them.
public partial class MainManager
{
    private DailyView BuildDailyPage(Transform pages)
    {
        DailyView view = BuildImagesView<DailyView>("DailyPage", pages, false);
        ScrollRect list = view.transform.Find("Scroll").GetComponent<ScrollRect>();
        RectTransform todayPanel = SceneLoader.Node("TodayPanel", list.content);
        // The pivot moves to the top after the rect is set, so position zero puts the panel's top
        // edge at the top of the list.
        SetRect(todayPanel, new Vector2(0f, 1f), Vector2.one, new Vector2(0f, 510f), Vector2.zero).pivot = new Vector2(0.5f, 1f);
        RectTransform todayContainer = SceneLoader.Node("TodayContainer", todayPanel);
        GameObject whitePlane = Child("WhitePlane", todayPanel, false);
        DailyViewElement element = BuildLibraryElement<DailyViewElement>();
        element.Set("m_dayField", SceneLoader.Label("Day", element.transform, ""));
        var monthBlock = BuildPackBlock<DailyViewMonthBlock>("DailyViewMonthBlock", list, block => block.Click);
        // The big preview sits on the menu, where the daily banner's long tap on the Library page can show it too.
        view.transform.Find("BigPreview").SetParent(pages.parent, false);
        // One container serves as both the start and the today container.
        return view.Set("m_mainMenu", m_mainMenu).Set("m_startToday", todayContainer).Set("m_todayContainer", todayContainer)
            .Set("m_toadyPanel", todayPanel.gameObject).Set("m_whitePlane", whitePlane)
            .Set("m_monthBlockPrefab", monthBlock).Set("m_elementPrefab", element);
    }

    private MyWorksPageView BuildMyWorksPage(Transform pages)
    {
        RectTransform root = SceneLoader.Node("MyWorksPage", pages);
        var page = root.gameObject.AddComponent<MyWorksPageView>();
        RectTransform header = SceneLoader.Node("Header", root);
        // A 130-high strip centred 65 down, so it sits flush with the top; the views start below
        // it through offsetMax.
        SetRect(header, new Vector2(0f, 1f), Vector2.one, new Vector2(0f, 130f), new Vector2(0f, -65f));
        Button all = SceneLoader.TranslatedButton("MyWorksButton", header, "my_works", page.MyWorksSegmentedClick);
        // The two buttons split the header into left and right halves.
        SetRect(all.transform, Vector2.zero, new Vector2(0.5f, 1f), Vector2.zero, Vector2.zero);
        Button inProgress = SceneLoader.TranslatedButton("InProgressButton", header, "in_progress", page.InProgressSegmentedClick);
        SetRect(inProgress.transform, new Vector2(0.5f, 0f), Vector2.one, Vector2.zero, Vector2.zero);
        RectTransform views = SceneLoader.Node("Views", root);
        views.offsetMax = new Vector2(0f, -130f);
        MyWorksViewElement element = BuildMyWorksElement();
        MyWorksView myWorks = BuildMyWorksSubView<MyWorksView>("MyWorksView", views, element);
        // Both sub-views clone the same element.
        InProgressView progress = BuildMyWorksSubView<InProgressView>("InProgressView", views, element);
        return page.Set("m_mainMenu", m_mainMenu).Set("m_mainSubView", myWorks)
            .Set("m_subViews", new List<MyWorksSubPageView> { myWorks, progress })
            .Set("m_myWorksView", myWorks).Set("m_inProgressView", progress);
    }

    private T BuildMyWorksSubView<T>(string name, Transform parent, MyWorksViewElement prefab) where T : MyWorksSubPageView
    {
        T view = BuildImagesView<T>(name, parent);
        GameObject noWorks = SceneLoader.TranslatedLabel("NoWorksBlock", view.transform, "no_works").gameObject;
        // The empty block starts hidden, and so does the updating block; the icon inside that
        // block is active, so it shows whenever the block does.
        noWorks.SetActive(false);
        GameObject updating = Child("UpdatingBlock", view.transform, false);
        Child("UpdatingIcon", updating.transform, true);
        return view.Set("m_prefab", prefab).Set("m_noWorksBlock", noWorks).Set("m_updatingImage", updating);
    }

    private static MyWorksViewElement BuildMyWorksElement()
    {
        MyWorksViewElement element = BuildElement<MyWorksViewElement>("MyWorksViewElement");
        Transform cell = element.transform;
        return element.Set("m_image", cell.Find("Image").GetComponent<RawImage>()).Set("m_title", SceneLoader.Label("Title", cell, ""))
            .Set("m_completedTick", Child("CompletedTick", cell, false)).Set("m_filterImage", SceneLoader.Add<RawImage>("Filter", cell))
            .Set("m_3dMark", Child("3DMark", cell, false));
    }

    private PhotosView BuildPhotosPage(Transform pages)
    {
        PhotosView view = BuildImagesView<PhotosView>("PhotosPage", pages);
        PhotosViewElement element = BuildElement<PhotosViewElement>("PhotosViewElement");
        // The placeholder's picture is off, so its "+" takes the finger for the picture's button.
        Text createNew = SceneLoader.Label("CreateNew", element.transform.Find("Image"), "+");
        createNew.raycastTarget = true;
        element.Set("m_image", element.transform.Find("Image").GetComponent<RawImage>()).Set("m_createNew", createNew.gameObject);
        return view.Set("m_prefab", element);
    }
}
