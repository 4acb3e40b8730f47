/*
 * A library sub-page that shows the images of the selected category. It opens from the right and
 * counts an impression for each element that reports one. It saves those counters when destroyed
 * and narrows the base filtered list to MainMenu.CatID.
 */
using System.Collections.Generic;
using Assets.Scripts.Shared;

public class CategoryView : LibrarySubPageView
{
    protected override string WindowName
    {
        get { return "category"; }
    }

    /// <summary>
    /// Set after the first Init, so repeated Init calls do not attach MarkAsImpressed to the same
    /// elements again.
    /// </summary>
    private bool m_subscribed;

    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Category;
    }

    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        return WindowOpenStyle.FromRight;
    }

    public override void Init(ImagesInfo imagesInfo, LibraryPageView libraryPageView = null)
    {
        base.Init(imagesInfo, libraryPageView);
        if (!m_subscribed)
        {
            foreach (var element in m_elements)
            {
                ((NewViewElement)element).OnImpressed += MarkAsImpressed;
            }
            m_subscribed = true;
        }
        m_newContentButton.SetActive(false);
    }

    private void MarkAsImpressed(ImageInfo imageInfo)
    {
        m_libraryPageView.ImageCounters.NewImpression(imageInfo.Id);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Saves the impression counters gathered while the page was open.
        Serialization.Serializer.SaveToFile(AppPathsConfig.ImageCountersPath, m_libraryPageView.ImageCounters, false);
    }

    protected override List<ImageInfo> FilterAndOrderImages(ImagesInfo imagesInfo)
    {
        List<ImageInfo> list = base.FilterAndOrderImages(imagesInfo);
        // A selected category with no visible image left after the hide filters is reset to -1.
        // Like any id not above 0, that leaves the base list unfiltered.
        if (!CategoryHelper.CheckVisibleCategory(imagesInfo))
        {
            MainMenu.CatID = -1;
        }
        if (MainMenu.CatID > 0)
        {
            list = list.FindAll((ImageInfo a) => a.Category == MainMenu.CatID);
        }
        return list;
    }
}
