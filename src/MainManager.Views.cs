using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The picture grids as their scene objects and prefabs would be: a scrolling list whose content is the grid,
// the block plane over it and the big preview; each grid cell a prefab kept under the menu's inactive holder.
public partial class MainManager
{
    // Views that group their pictures in foldable blocks keep the grid of pooled cells apart from the list.
    private T BuildImagesView<T>(string name, Transform parent, bool gridIsContent = true) where T : BaseWindow
    {
        RectTransform root = SceneLoader.Node(name, parent);
        var view = root.gameObject.AddComponent<T>();
        ScrollRect scroll = BuildScroll(root, true);
        var grid = (gridIsContent ? scroll.content : SceneLoader.Node("Pool", root)).gameObject.AddComponent<CustomGrid>();
        grid.Set("m_spacing", new Vector2(20f, 20f));
        grid.padding = new RectOffset(20, 20, 20, 20);
        GameObject blockPlane = SceneLoader.Add<Image>("BlockPlane", root).gameObject;
        blockPlane.SetActive(false);
        return view.Set("m_scrollRect", scroll).Set("m_grid", grid).Set("m_blockPlane", blockPlane).Set("m_bigPreview", BuildBigPreview(root));
    }

    // A list whose viewport clips the content it scrolls, which is anchored at the top (or at the left for a horizontal list).
    private static ScrollRect BuildScroll(Transform parent, bool vertical)
    {
        var scroll = SceneLoader.Add<ScrollRect>("Scroll", parent);
        scroll.gameObject.AddComponent<Image>();
        RectTransform viewport = SceneLoader.Node("Viewport", scroll.transform);
        viewport.gameObject.AddComponent<RectMask2D>();
        RectTransform content = SceneLoader.Node("Content", viewport);
        content.anchorMin = vertical ? new Vector2(0f, 1f) : Vector2.zero;
        content.anchorMax = vertical ? Vector2.one : new Vector2(0f, 1f);
        content.pivot = vertical ? new Vector2(0.5f, 1f) : new Vector2(0f, 0.5f);
        scroll.viewport = viewport;
        scroll.content = content;
        scroll.vertical = vertical;
        scroll.horizontal = !vertical;
        return scroll;
    }

    // A grid cell: the picture (a button with the pointer that tells taps from long taps), its filter, marks,
    // lock badges and the waiter.
    private static T BuildElement<T>(string name) where T : Component
    {
        RectTransform cell = SceneLoader.Node(name, s_templates);
        var element = cell.gameObject.AddComponent<T>();
        var image = SceneLoader.Add<RawImage>("Image", cell);
        image.gameObject.AddComponent<Button>();
        image.gameObject.AddComponent<ButtonPointer>();
        element.Set("m_layoutElement", cell.GetComponent<CustomGridChild>())
            .Set("m_button", image.GetComponent<Button>())
            .Set("m_imageWaiter", Child("Waiter", cell, false));
        return element;
    }

    // A foldable block kept inactive in the list as the template that the view clones: the title (a button that
    // folds the block) with its fold sign and progress, and below it the grid of its pictures, as tall as its rows.
    private static T BuildPackBlock<T>(string name, ScrollRect list, System.Func<T, UnityEngine.Events.UnityAction> click) where T : Component
    {
        const float titleHeight = 120f;
        RectTransform block = SceneLoader.Node(name, list.content);
        SetRect(block, new Vector2(0f, 1f), Vector2.one, new Vector2(0f, titleHeight), Vector2.zero).pivot = new Vector2(0.5f, 1f);
        var packBlock = block.gameObject.AddComponent<T>();
        RectTransform title = SetRect(SceneLoader.Node("TitleBlock", block), new Vector2(0f, 1f), Vector2.one, new Vector2(0f, titleHeight), Vector2.zero);
        title.pivot = new Vector2(0.5f, 1f);
        Button fold = SceneLoader.Button("FoldButton", title, null, click(packBlock));
        RectTransform sign = SceneLoader.Node("FoldSign", fold.transform, new Vector2(60f, 60f), Vector2.zero);
        sign.anchorMin = sign.anchorMax = new Vector2(1f, 0.5f);
        sign.anchoredPosition = new Vector2(-60f, 0f);
        RectTransform childs = SetRect(SceneLoader.Node("Childs", block), new Vector2(0f, 1f), Vector2.one, Vector2.zero, new Vector2(0f, -titleHeight));
        childs.pivot = new Vector2(0.5f, 1f);
        var grid = childs.gameObject.AddComponent<CustomGrid>().Set("m_spacing", new Vector2(20f, 20f));
        grid.padding = new RectOffset(20, 20, 20, 20);
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        packBlock.Set("m_grid", grid).Set("m_titleBlock", title)
            .Set("m_foldImage", sign.gameObject.AddComponent<Image>()).Set("m_foldSprite", sprite).Set("m_unfoldSprite", sprite)
            .Set("m_title", SceneLoader.Label("Title", fold.transform, "")).Set("m_progressText", SceneLoader.Label("Progress", fold.transform, ""))
            .Set("m_childsBlock", childs);
        block.gameObject.SetActive(false);
        return packBlock;
    }

    // The big preview of a long-tapped picture: hidden until a long tap, the picture at the centre with its
    // progress, lock and completed marks.
    private static BigPreview BuildBigPreview(Transform parent)
    {
        RectTransform root = SceneLoader.Node("BigPreview", parent);
        var preview = root.gameObject.AddComponent<BigPreview>();
        RectTransform picture = SceneLoader.Node("Picture", root, new Vector2(900f, 900f), Vector2.zero);
        preview.Set("m_picture", picture).Set("m_image", picture.gameObject.AddComponent<RawImage>())
            .Set("m_progress", SceneLoader.Add<RawImage>("Progress", picture))
            .Set("m_lock", Child("Lock", picture, false)).Set("m_completedMark", Child("CompletedMark", picture, false));
        root.gameObject.SetActive(false);
        return preview;
    }

    private static GameObject Child(string name, Transform parent, bool active)
    {
        Image child = SceneLoader.Add<Image>(name, parent);
        child.raycastTarget = false;
        child.gameObject.SetActive(active);
        return child.gameObject;
    }

    private static T BuildLibraryElement<T>() where T : LibrarySubPageViewElement
    {
        T element = BuildElement<T>(typeof(T).Name);
        Transform cell = element.transform;
        var image = cell.Find("Image").GetComponent<RawImage>();
        // The filter is art over the picture: a finger goes through it to the picture's button.
        var filter = SceneLoader.Add<RawImage>("Filter", cell);
        filter.raycastTarget = false;
        return element.Set("m_imageButton", image.GetComponent<Button>()).Set("m_image", image)
            .Set("m_filterImage", filter)
            .Set("m_locked", Child("Locked", cell, false)).Set("m_adLocked", Child("AdLocked", cell, false))
            .Set("m_adLocked_mozaic", Child("AdLockedMozaic", cell, false))
            .Set("m_adLocked_mozaic_other_group", Child("AdLockedMozaicOther", cell, false))
            .Set("m_adLocked_icon", Child("AdLockedIcon", cell, false))
            .Set("m_title", SceneLoader.Label("Title", cell, ""))
            .Set("m_completedMark", Child("CompletedMark", cell, false)).Set("m_3dMark", Child("3DMark", cell, false));
    }

    private T BuildLibrarySubView<T>(string name, Transform parent, LibrarySubPageViewElement prefab, bool gridIsContent = true) where T : LibrarySubPageView
    {
        T view = BuildImagesView<T>(name, parent, gridIsContent);
        GameObject newContent = SceneLoader.TranslatedButton("NewContentButton", view.transform, "new_content", view.NewContentButtonClick).gameObject;
        newContent.SetActive(false);
        return view.Set("m_prefab", prefab).Set("m_newContentButton", newContent);
    }
}
