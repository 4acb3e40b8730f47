using UnityEngine;

/// <summary>
/// Banner that opens a web link and is always shown when active.
/// </summary>
public class TopBannerUrl : TopBanner
{
    [SerializeField]
    string m_urlIos = string.Empty;
    [SerializeField]
    string m_urlAndroid = string.Empty;

    public override TopBannerTypes BannerType
    {
        get
        {
            return TopBannerTypes.Url;
        }
    }

    public override bool IsNeedToShow
    {
        get
        {
            return true;
        }
    }

    protected override void ClickInternal()
    {
        // Only the Android link is opened, on every platform.
        Application.OpenURL(m_urlAndroid);
    }
}
