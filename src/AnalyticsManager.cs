using System.Collections.Generic;
using Assets.Scripts.Helper;
using UnityEngine;

// Sends the game's analytics events to every platform set up by Init; each platform keeps its own filter.
public class AnalyticsManager : UnitySingleton<AnalyticsManager>
{
    private readonly List<AnalyticsPlatform> m_platforms = new List<AnalyticsPlatform>();

    public void Init()
    {
        if (m_platforms.Count > 0)
        {
            return;
        }
        m_platforms.Add(gameObject.AddComponent<FBPlatform>());
#if UNITY_ANDROID
        m_platforms.Add(gameObject.AddComponent<FirebasePlatform>());
#endif
        if (Debug.isDebugBuild)
        {
            m_platforms.Add(gameObject.AddComponent<TestAnalyticsPlatform>());
        }
        foreach (AnalyticsPlatform platform in m_platforms)
        {
            platform.Init();
        }
        StartCoroutine(StartSessionEventParam.SendEvent());
    }

    // A return from the background is a new session, reported as AltTab.
    private void OnApplicationPause(bool pause)
    {
        StartSessionEventParam.ApplicationPause(pause);
        if (!pause && m_platforms.Count > 0)
        {
            StartCoroutine(StartSessionEventParam.SendEvent());
        }
    }

    private void Send(AnalyticsEvents eventType, Dictionary<string, object> parameters = null)
    {
        foreach (AnalyticsPlatform platform in m_platforms)
        {
            if (parameters == null)
            {
                platform.SendEvent(eventType);
            }
            else
            {
                platform.SendEvent(eventType, parameters);
            }
        }
    }

    public void StartSession(int sessionId, long appSize, string loadType, string loadBy)
    {
        Send(AnalyticsEvents.session_start_device, new Dictionary<string, object>
        {
            { "session_id", sessionId }, { "app_size", appSize }, { "load_type", loadType }, { "load_by", loadBy }
        });
    }

    public void SendFirstLibrary()
    {
        Send(AnalyticsEvents.first_library_displayed);
    }

    public void SendFirstImageClick(ImageInfo imageInfo, int impressions, int rowPosition, int index)
    {
        Send(AnalyticsEvents.picture_first_click, new Dictionary<string, object>
        {
            { "id", imageInfo.Id }, { "impressions", impressions }, { "row_position", rowPosition }, { "index", index }
        });
    }

    public void SendLibraryBannerAction(string bannerName)
    {
        Send(AnalyticsEvents.library_banner_action, new Dictionary<string, object> { { "banner", bannerName } });
    }

    public void PictureLongTap()
    {
        Send(AnalyticsEvents.picture_longtap);
    }

    public void PictureRestarted()
    {
        Send(AnalyticsEvents.picture_restarted);
    }

    public void PictureDeleted()
    {
        Send(AnalyticsEvents.picture_deleted);
    }

    public void GamescreenZoom(string action, string mode)
    {
        Send(AnalyticsEvents.gamescreen_zoom, new Dictionary<string, object> { { "action", action }, { "mode", mode } });
    }

    public void AlertHideColoredDisplayed()
    {
        Send(AnalyticsEvents.alert_hideColored_displayed);
    }

    public void AlertHideColoredAction(bool hideColored)
    {
        Send(AnalyticsEvents.alert_hideColored_action, new Dictionary<string, object> { { "hide", hideColored ? "on" : "off" } });
    }

    // A control of the settings page (the moreTab_ events).
    public void SendSettingsEvent(AnalyticsEvents eventType)
    {
        Send(eventType);
    }

    public void Backup_permission_action(bool granted)
    {
        Send(AnalyticsEvents.backup_permission_action, new Dictionary<string, object> { { "granted", granted ? "yes" : "no" } });
    }

    public void Backup_pictureSaved()
    {
        Send(AnalyticsEvents.backup_pictureSaved);
    }

    public void Backup_restore()
    {
        Send(AnalyticsEvents.backup_restore);
    }

    public void PushOpened()
    {
        Send(AnalyticsEvents.push_opened);
    }

    public void TrackLocalNotificationByDay(int day, int textId)
    {
        Send(AnalyticsEvents.local_push_opened, new Dictionary<string, object> { { "day", day }, { "text", textId } });
    }

    public void TrackFirstInappWindowLocalOpened()
    {
        Send(AnalyticsEvents.local_firstlaunch_opened);
    }

    public void PurchaseFromAd(string productId, string adId)
    {
        Send(AnalyticsEvents.purchase_from_ad, new Dictionary<string, object> { { "product", productId }, { "ad_id", adId } });
    }

    public void OpenBonusContent(string pack)
    {
        Send(AnalyticsEvents.redeem_bonus, new Dictionary<string, object> { { "pack", pack } });
    }

    // 16 interstitials within the first week.
    public void TrackFirstWeekIntersLimit()
    {
        Send(AnalyticsEvents.fire_avg_impression_7d);
    }

    public void TutorialOpened()
    {
        Send(AnalyticsEvents.tutorial_opened);
    }

    public void TutorialClosed()
    {
        Send(AnalyticsEvents.tutorial_closed);
    }

    public void ShareScreenOpened()
    {
        Send(AnalyticsEvents.ShareScr_opened);
    }

    // A share window button: its own event where it has one, then share_action naming it.
    public void ShareAction(string action)
    {
        if (action == "share")
        {
            Send(AnalyticsEvents.ShareBtn_tapped);
        }
        else if (action == "save")
        {
            Send(AnalyticsEvents.SaveBtn_tapped);
        }
        Send(AnalyticsEvents.share_action, new Dictionary<string, object> { { "action", action } });
    }
}
