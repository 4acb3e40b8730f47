/*
 * Opens another app or a link when clicked, based on serialized per-platform settings; the Android
 * block is the one read here. An installed app is opened directly when IsOpenAppById is set, or
 * through AppLink if that is set. Otherwise the NoAppLinks URL is opened. Links go through a
 * coroutine on CoroutineController, which can first send an analytics GET request and, if
 * configured, cancel the open when that request fails. m_openCoroutine is non-null while a link is
 * in progress, so repeat clicks are ignored.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class TopBannerOtherApp : TopBanner
{
    [SerializeField] private Settings m_settings;
    [SerializeField] private bool m_isOpenOnlyIfAnalyticsSent;

    private bool m_isAnalyticsSent;
    private Coroutine m_openCoroutine;

    public override TopBannerTypes BannerType
    {
        get { return TopBannerTypes.OtherApp; }
    }

    protected Settings.BaseSettings PlatformSettings
    {
        get { return m_settings.Android; }
    }

    public override bool IsNeedToShow
    {
        // Hidden only when HideIfInstalled is set and the app is installed; in every other case it
        // is shown.
        get { return !PlatformSettings.HideIfInstalled || !SystemToolsWrapper.IsOtherAppInstalled(PlatformSettings.AppId); }
    }

    protected override void ClickInternal()
    {
        if (m_openCoroutine != null)
        {
            return;
        }

        var platformSettings = PlatformSettings;

        if (SystemToolsWrapper.IsOtherAppInstalled(platformSettings.AppId))
        {
            if (m_settings.Android.IsOpenAppById)
            {
                SystemToolsWrapper.OpenOtherApp(platformSettings.AppId);
                return;
            }

            // An installed app with no AppLink falls through to NoAppLinks below.
            if (!string.IsNullOrEmpty(platformSettings.AppLink))
            {
                m_openCoroutine =
                    CoroutineController.Instance.StartCoroutine(
                        OpenLinkCoroutine(platformSettings.AppLink, platformSettings.AnalyticsLink));
                return;
            }
        }

        m_openCoroutine =
            CoroutineController.Instance.StartCoroutine(OpenLinkCoroutine(platformSettings.NoAppLinks,
                platformSettings.AnalyticsLink));
    }

    private IEnumerator OpenLinkCoroutine(string appLink, string analyticsLink)
    {
        if (!string.IsNullOrEmpty(analyticsLink))
        {
            yield return SendAnalytics(analyticsLink);
        }

        // With the flag set, a failed analytics request stops the URL from opening. When no
        // analytics link exists, the URL opens regardless.
        if (m_isOpenOnlyIfAnalyticsSent && !string.IsNullOrEmpty(analyticsLink) && !m_isAnalyticsSent)
        {
            // Cleared at both exits so the next click can start a new attempt.
            m_openCoroutine = null;
            yield break;
        }

        Application.OpenURL(appLink);
        m_openCoroutine = null;
    }

    private IEnumerator SendAnalytics(string analyticsLink)
    {
        m_isAnalyticsSent = false;

        // The Adjust advertising id is appended directly to the analytics URL.
        using (var request = UnityWebRequest.Get(analyticsLink + com.adjust.sdk.Adjust.getIdfa()))
        {
            // UnityWebRequest.timeout is in seconds, so a slow request gives up after 3 s and
            // counts as not sent.
            request.timeout = 3;
            yield return request.SendWebRequest();
            m_isAnalyticsSent = request.isDone && !request.isHttpError && !request.isNetworkError;
        }
    }

    [Serializable]
    public class Settings
    {
        public BaseSettings Ios;
        public AndroidSettings Android;

        [Serializable]
        public class BaseSettings
        {
            [Header("iOS start of url scheme (fb). Android package name (com.facebook.katana)")]
            public string AppId;

            [Header("fb://page/examplepage")] public string AppLink;

            [Header("iOS Ex: itms-apps://itunes.apple.com/app/apple-store/id123?mt=8 Android Ex: market://details?id=123")]
            public string NoAppLinks;

            public string AnalyticsLink;
            public bool HideIfInstalled;
        }

        [Serializable]
        public class AndroidSettings : BaseSettings
        {
            public bool IsOpenAppById;
        }
    }
}
