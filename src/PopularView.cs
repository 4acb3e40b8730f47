using System.Collections.Generic;
using System.Linq;
using Serialization;

// Token: 0x02000167 RID: 359
public class PopularView : LibrarySubPageView
{
    // Token: 0x1700047A RID: 1146
    // (get) Token: 0x0600108B RID: 4235 RVA: 0x000D2E0C File Offset: 0x000D100C
    protected override string WindowName
    {
        get
        {
            return "mainMenu_popularTab";
        }
    }

    // Token: 0x0600108D RID: 4237 RVA: 0x000D2E38 File Offset: 0x000D1038
    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Popular;
    }

    // Token: 0x0600108E RID: 4238 RVA: 0x000D2E3C File Offset: 0x000D103C
    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        // Coming from the Library tab, which sits to the left, this tab slides in from the right.
        if (prevMenuPage == MainMenuPage.Library)
        {
            return WindowOpenStyle.FromRight;
        }
        return WindowOpenStyle.FromLeft;
    }

    // Token: 0x0600108F RID: 4239 RVA: 0x000D2E50 File Offset: 0x000D1050
    protected override List<ImageInfo> FilterAndOrderImages(ImagesInfo imagesInfo)
    {
        List<ImageInfo> images = base.FilterAndOrderImages(imagesInfo);
        // OrderByDescending is stable, so pictures with equal popularity keep the base order.
        return images.OrderByDescending((ImageInfo info) => info.Popularity).ToList<ImageInfo>();
    }

    // Token: 0x06001090 RID: 4240 RVA: 0x000D2E94 File Offset: 0x000D1094
    public override void Init(List<ImageInfo> images)
    {
        base.Init(images);
        // If every popularity is zero, or the list is empty, bundled pictures are shown instead.
        if (images.All((ImageInfo a) => a.Popularity == 0))
        {
            DataManager.Instance.GetEmbeddedImages(delegate (ImagesInfo embeddedImages)
            {
                if (embeddedImages != null)
                {
                    // Setting Index to -1 leaves no element holding an index from the first list
                    // before the second Init.
                    this.Reset();
                    base.Init(this.FilterAndOrderImages(embeddedImages));
                }
            });
        }
    }

    // Token: 0x06001091 RID: 4241 RVA: 0x000D2EF8 File Offset: 0x000D10F8
    private void Reset()
    {
        foreach (ViewableImageRenderer<ImageInfo> viewableImageRenderer in this.m_elements)
        {
            viewableImageRenderer.Index = -1;
        }
    }
}
