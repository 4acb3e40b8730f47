/*
 * The library tab. It can insert local images before the base list is built, subscribes once to
 * every cell's OnImpressed to count impressions, and sends the first-library analytics event once.
 * It writes the impression counters to file on destroy and sends the first-image-click event
 * before opening an image.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Serialization;
using UnityEngine;

#pragma warning disable 0618

public sealed class NewView : LibrarySubPageView
{
    private bool m_subscribed;

    protected override string WindowName
    {
        get
        {
            return "mainMenu_libraryTab";
        }
    }

    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Library;
    }

    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        return WindowOpenStyle.FromLeft;
    }

    public override void Init(List<ImageInfo> images)
    {
        if (AppData.NeedToInsertLocalImages)
        {
            this.InsertLocalImages(images);
        }
        base.Init(images);
        // The flag keeps repeated Init calls from adding the impression handler to the same cells
        // twice.
        if (!this.m_subscribed)
        {
            foreach (ViewableImageRenderer<ImageInfo> element in this.m_elements)
            {
                ((NewViewElement)element).OnImpressed += this.MarkAsImpressed;
            }
            this.m_subscribed = true;
            // FirstLibrary is set before sending, so the event goes out at most once, and never
            // when UpdateTo4_3 is set.
            if (!AppData.UpdateTo4_3 && !AppData.FirstLibrary)
            {
                AppData.FirstLibrary = true;
                AnalyticsManager.Instance.SendFirstLibrary();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Impression counts collected while the tab existed are saved here.
        Serializer.SaveToFile(AppPathsConfig.ImageCountersPath, this.m_libraryPageView.ImageCounters, false);
    }

    private void MarkAsImpressed(ImageInfo imageInfo)
    {
        this.m_libraryPageView.ImageCounters.NewImpression(imageInfo.Id);
    }

    protected override void StartNewImage(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        // The analytics event is sent before the base opens the image.
        base.SendFirstImageClick(imageInfo);
        base.StartNewImage(imageInfo, imageOpenType);
    }
}
