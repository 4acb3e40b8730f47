/*
 * Recomputes whether the banner should show whenever a full-screen ad changes state, a purchase
 * completes or a window asks to hide it, and sends show or hide only when the answer changes.
 * Purchase events are subscribed only once the store reports Ready, and both subscriptions are
 * removed on destroy.
 */
using System.Collections;
using UnityEngine;

// Keeps the ad banner shown only while the store knows the user has ads and no full-screen ad is up.
public class AdsWrapper : MonoBehaviour
{
    public static AdsWrapper Instance { get; private set; }

    private CalroRexPluginWrapper m_ads;
    private bool m_interShown;
    /// <summary>
    /// Null until the first update, so that first call always sends either a show or a hide.
    /// </summary>
    private bool? m_bannerShown;
    private bool m_windowHidesBanner;

    private void Awake()
    {
        Instance = this;
        m_ads = CalroRexPluginWrapper.Instance;
        m_ads.OnInterStateChange += OnInterStateChange;
    }

    private IEnumerator Start()
    {
        while (!IAPWrapper.Ready)
        {
            yield return null;
        }
        IAPWrapper.Instance.OnPurchase += OnPurchase;
        UpdateBannerState();
    }

    private void OnInterStateChange(bool shown)
    {
        m_interShown = shown;
        UpdateBannerState();
    }

    private void OnPurchase(bool success, SubscriptionType type)
    {
        UpdateBannerState();
    }

    public void UpdateBannerState()
    {
        // Every condition must hold, so while the store isn't ready the banner stays hidden.
        bool show = IAPWrapper.Ready && !IAPWrapper.Instance.NoAds && !m_interShown && !m_ads.InterVisible && !m_ads.RewardedVisible && !m_windowHidesBanner;
        if (show == m_bannerShown)
        {
            return;
        }
        m_bannerShown = show;
        if (show)
        {
            m_ads.ShowBanner("main");
        }
        else
        {
            m_ads.HideBanner("main");
        }
    }

    // The window manager's call when a window that turns the banner off (BaseWindow.EnableBanner) opens or closes.
    public void SetWindowHidesBanner(bool hides)
    {
        m_windowHidesBanner = hides;
        UpdateBannerState();
    }

    public void HideBanner(string placement)
    {
        // Recording false lets the next UpdateBannerState that finds show true show the banner
        // again.
        m_bannerShown = false;
        m_ads.HideBanner(placement);
    }

    private void OnDestroy()
    {
        if (m_ads != null)
        {
            m_ads.OnInterStateChange -= OnInterStateChange;
        }
        if (IAPWrapper.Instance != null)
        {
            IAPWrapper.Instance.OnPurchase -= OnPurchase;
        }
    }
}
