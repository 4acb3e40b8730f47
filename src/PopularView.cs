/*
 * The popular tab: images are ordered by descending popularity. When every image has zero
 * popularity, which includes an empty list, the view is rebuilt from the embedded images instead.
 * It opens from the right when coming from the library tab, and from the left otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Serialization;

public class PopularView : LibrarySubPageView
{
    protected override string WindowName
    {
        get
        {
            return "mainMenu_popularTab";
        }
    }

    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Popular;
    }

    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        if (prevMenuPage == MainMenuPage.Library)
        {
            return WindowOpenStyle.FromRight;
        }
        return WindowOpenStyle.FromLeft;
    }

    protected override List<ImageInfo> FilterAndOrderImages(ImagesInfo imagesInfo)
    {
        List<ImageInfo> images = base.FilterAndOrderImages(imagesInfo);
        return images.OrderByDescending(info => info.Popularity).ToList();
    }

    public override void Init(List<ImageInfo> images)
    {
        base.Init(images);
        // All returns true for an empty list, so an empty list also falls back to the embedded
        // images.
        if (images.All(a => a.Popularity == 0))
        {
            DataManager.Instance.GetEmbeddedImages(delegate (ImagesInfo embeddedImages)
            {
                if (embeddedImages != null)
                {
                    // Every element's index is set to -1 before the second Init, so no cell keeps
                    // an index from the first list.
                    this.Reset();
                    base.Init(this.FilterAndOrderImages(embeddedImages));
                }
            });
        }
    }

    private void Reset()
    {
        foreach (ViewableImageRenderer<ImageInfo> element in this.m_elements)
        {
            element.Index = -1;
        }
    }
}
