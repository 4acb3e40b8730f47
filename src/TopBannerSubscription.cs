/*
 * Two subscription banners that open the trial purchase window, each passing its own source tag to
 * Init. The library banner is shown only while the user is not subscribed.
 */
using UnityEngine;

public class TopBannerSubscription : TopBanner
{
    protected override void ClickInternal()
    {
        var win = WindowManager.Instance.OpenTrialInappsWindow(false);
        win.Init("library_banner");
    }

    public override TopBannerTypes BannerType
    {
        get
        {
            return TopBannerTypes.Subscription;
        }
    }
    public override string BannerId
    {
        get
        {
            return "sub";
        }
    }

    protected override string AnalyticName
    {
        get
        {
            return "sub";
        }
    }

    public override bool IsNeedToShow
    {
        get
        {
            return !IAPWrapper.Instance.Subscribed;
        }
    }
}

/// <summary>
/// Variant for the settings screen that is never shown through IsNeedToShow.
/// </summary>
public class TopBannerSubscriptionSettings : TopBannerSubscription
{
    [SerializeField]
    bool m_isActiveSettings = true;

    protected override void ClickInternal()
    {
        var win = WindowManager.Instance.OpenTrialInappsWindow(false);
        win.Init("settings_banner");
    }

    public override TopBannerTypes BannerType
    {
        get
        {
            return TopBannerTypes.SubscriptionSettings;
        }
    }
    public override string BannerId
    {
        get
        {
            return "sub";
        }
    }

    protected override string AnalyticName
    {
        get
        {
            return "sub";
        }
    }
    public override bool IsNeedToShow
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// True only when the inspector flag is on and the user is not subscribed.
    /// </summary>
    public bool IsActiveSettings
    {
        get
        {
            return m_isActiveSettings && !IAPWrapper.Instance.Subscribed;
        }
    }
}
