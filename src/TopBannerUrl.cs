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
        // Each platform opens its own link.
#if UNITY_IOS
        Application.OpenURL(m_urlIos);
#else
        Application.OpenURL(m_urlAndroid);
#endif
    }
}
