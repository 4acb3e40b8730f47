/*
 * Bridges the game to a native Android ad and A/B-test library through the Java class loaded in
 * Init. Outgoing calls go through m_wrapper.CallStatic, and public handlers that each take one
 * string receive ad events back, updating visibility flags, AdsWrapper's banner state and the
 * rewarded-video callbacks. A lazily created singleton on a GameObject that survives scene loads
 * holds this state. Init must run before most calls, since m_wrapper is assigned only there and
 * many methods use it without a null check. The A/B-test methods map group strings from the native
 * side to enums, and the ads badge methods start and stop a native badge based on the scene, the
 * open windows and the no-ads purchase.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CalroRexPluginWrapper : MonoBehaviour
{
    private static CalroRexPluginWrapper s_instance;

    public Action OnVideoAvailabilityChanged;

    public Action<bool> OnInterStateChange;

    /// <summary>
    /// Handler for the rewarded video now playing; ShowRewardedVideo sets it, OnGetReward reports
    /// true, and OnRewardedWillDisappear reports false.
    /// </summary>
    private Action<bool> m_rewardedCallback;
    /// <summary>
    /// Optional handler run when the rewarded video closes, set together with m_rewardedCallback.
    /// </summary>
    private Action m_rewardedCloseCallback;

    private bool m_inited;
    /// <summary>
    /// Java class for the native wrapper; assigned only in Init, so methods that skip the null
    /// check need Init to have run first.
    /// </summary>
    private AndroidJavaClass m_wrapper;
    private bool m_isVideoAvailable;
    private AndroidJavaObject activity;
    private ABTeseInterGroup m_group_inter;
    private ABTestSubPrice m_subprice_group;
    private ABTestCatGroup m_cat_group;

    /// <summary>
    /// Guards SubscribeAdsBadge and UnSubscribeAdsBadge so the event handlers are added at most
    /// once and removed only when added.
    /// </summary>
    private bool isSubscribeAdsBadge = false;
    /// <summary>
    /// True between a native onGameStart call and the matching onGameEnd; OnGameStart refuses to
    /// start again while it is set.
    /// </summary>
    private bool isAdsBadgeStart = false;

    public void OnBannerLoaded(string par) {
        Log("UnityOnBannerLoaded");
    }

    public void OnBannerFailed(string par) {
        Log("UnityOnBannerFailed");
    }

    public void OnBannerImpression(string par) {
        Log("UnityOnBannerImpression");
    }

    public void OnBannerClick(string par) {
        Log("UnityOnBannerClick");
    }

    public void OnBannerPos(string par) {
        Log("UnityOnBannerPos");
    }

    /// <summary>
    /// Clears InterVisible before asking AdsWrapper to refresh the banner, so the refresh sees that
    /// the interstitial is gone.
    /// </summary>
    public void OnInterDidDisappear(string par) {
        Log("UnityOnInterDidDisappear");
        InterVisible = false;
        AdsWrapper.Instance.UpdateBannerState();
    }

    public void OnInterHide(string par) {
        OnInterStateChange.Invoke(false);
    }

    public void OnInterWillDisappear(string par) {
        Log("UnityOnInterWillDisappear");
    }

    public void OnInterWillAppear(string par) {
        Log("UnityOnInterWillAppear");
    }

    public void OnInterLoaded(string par) {
        Log("UnityOnInterLoaded");
    }

    public void OnInterFailed(string par) {
        Log("UnityOnInterFailed");
    }

    public void OnInterShow(string par) {
        OnInterStateChange.Invoke(true);
    }

    /// <summary>
    /// Counts every shown interstitial in AppData. The check uses equality, so the first-week event
    /// can fire only on the 16th impression: with FirstLaunch five days ago, the 16th show tracks
    /// it, and the 17th does not.
    /// </summary>
    public void OnInterDidAppear(string par) {
        Log("UnityOnInterDidAppear");
        AppData.IntersCount++;
        Debug.Log("AppData.IntersCount: " + AppData.IntersCount);
        if (AppData.IntersCount == 16)
        {
            if ((DateTime.UtcNow - AppData.FirstLaunch).TotalDays <= 7)
            {
                AnalyticsManager.Instance.TrackFirstWeekIntersLimit();
            }
        }
        // Set before UpdateBannerState so the banner logic sees the interstitial as visible.
        InterVisible = true;
        AdsWrapper.Instance.UpdateBannerState();

    }

    public void OnInterClick(string par) {
        Log("UnityOnInterClick");
    }

    public void OnInterExpire(string par) {
        Log("UnityOnInterExpire");
    }

    /// <summary>
    /// Records that a video is loaded and lets listeners re-read availability.
    /// </summary>
    public void OnRewardedLoad(string par) {
        Log("UnityOnRewardedLoad");
        m_isVideoAvailable = true;
        OnVideoAvailabilityChanged.SafeInvoke();
    }

    public void OnRewardedUpdate(string par)
    {
        Log("UnityOnRewardedUpdate");
        OnVideoAvailabilityChanged.SafeInvoke();
    }

    /// <summary>
    /// Reports success, then clears the field, so the invoke with false at close has no handler
    /// left to reach after a granted reward.
    /// </summary>
    public void OnGetReward(string par) {
        Log("UnityOnGetReward");
        m_rewardedCallback.SafeInvoke(true);
        m_rewardedCallback = null;
        OnVideoAvailabilityChanged.SafeInvoke();
    }

    public void OnRewardedClick(string par) {
        Log("UnityOnRewardedClick");
    }

    /// <summary>
    /// A playing video is no longer available to show, so availability drops to false before
    /// listeners are told.
    /// </summary>
    public void OnRewardedDidAppear(string par) {
        Log("UnityOnRewardedDidAppear");
        m_isVideoAvailable = false;
        OnVideoAvailabilityChanged.SafeInvoke();
        RewardedVisible = true;
        AdsWrapper.Instance.UpdateBannerState();
    }

    /// <summary>
    /// Reports false to any handler that OnGetReward has not already cleared, then runs the close
    /// handler and lets the banner come back.
    /// </summary>
    public void OnRewardedWillDisappear(string par) {
        m_rewardedCallback.SafeInvoke(false);
        m_rewardedCloseCallback.SafeInvoke();
        Log("UnityOnRewardedWillDisappear");
        OnVideoAvailabilityChanged.SafeInvoke();
        RewardedVisible = false;
        AdsWrapper.Instance.UpdateBannerState();
    }

    public void OnRewardedDidExpire(string par)
    {
        Log("UnityOnRewardedDidExpire");
        m_isVideoAvailable = false;
        OnVideoAvailabilityChanged.SafeInvoke();
    }

    /// <summary>
    /// Handles a badge click whose JSON may carry a "reward" count. The count defaults to 1 and
    /// stays 1 if the field is missing or parsing throws; {"reward":3} gives 3. It then shows a
    /// rewarded video at place "icon".
    /// </summary>
    public void EABadgeClick(string json)
    {
        int rewardCount = 1;
        try
        {
            JSONObject param = new JSONObject(json);
            if (param != null && param["reward"] != null)
            {
                rewardCount = (int)param["reward"].i;
            }
            DebugLogger.Log("AdsBadgeModule OnClickBadgeListener" + json);
            DebugLogger.Log("AdsBadgeModule rewardCount " + rewardCount);
        }
        catch (Exception e)
        {
            DebugLogger.LogError("AdsBadgeModule OnClickBadgeListener = " + e.Message);
            rewardCount = 1;
        }
        // On a granted reward the promo boost window opens with the parsed count; otherwise the
        // badge is started again at the screen's upper right.
        ShowRewardedVideo("icon", (bool rewarded) =>
        {
            if (rewarded)
            {
                WindowManager.Instance.OpenPromoBoostWindow().Init(rewardCount);
            }
            else
            {
                OnGameStart((int)(Screen.width - Screen.width * 0.25f), (int)(Screen.height - Screen.height * 0.9f));
            }
        }, null);
    }

    void Log(string s) {
    }

    /// <summary>
    /// Creates the host GameObject on first access and keeps it across scene loads, so the handlers
    /// and stored callbacks outlive scene changes.
    /// </summary>
    public static CalroRexPluginWrapper Instance {
        get {
            if (s_instance == null) {
                GameObject hostObject = new GameObject("CalroRexPluginWrapper");
                DontDestroyOnLoad(hostObject);
                s_instance = hostObject.AddComponent<CalroRexPluginWrapper>();
            }

            return s_instance;
        }
    }

    public bool InterVisible { get; private set; }
    public bool RewardedVisible { get; private set; }

    /// <summary>
    /// Starts the native library with the app name and the old-user flag, and after every purchase
    /// refreshes interstitial caching from the no-ads state.
    /// </summary>
    public void Init() {
        m_wrapper = new AndroidJavaClass("com.my.CalroRexWrapper");
        string appName = "colorbox";
        m_wrapper.CallStatic("Init", appName, AppData.IsOldUser);
        IAPWrapper.Instance.OnPurchase += (success, type) => EnableInterCaching();
    }

    /// <summary>
    /// Caching is turned on exactly when the user has not bought no-ads.
    /// </summary>
    void EnableInterCaching() {
        m_wrapper.CallStatic("EnableInterCache", !IAPWrapper.Instance.NoAds);
    }

    public void EnableLogging(bool value) {
    }

    public void ShowBanner(string place) {
        if (m_wrapper != null)
            m_wrapper.CallStatic("ShowBanner");
    }

    public void HideBanner(string place) {
        if (m_wrapper != null)
            m_wrapper.CallStatic("HideBanner");
    }

    public void DisableAds() {
    }

    public int CheckPlacement(string placement, int filter) {
        return -1;
    }

    /// <summary>
    /// Reports true whether or not the wrapper exists or an ad is actually shown.
    /// </summary>
    public bool ShowInter(string placement, int filter) {
        if (m_wrapper != null) m_wrapper.CallStatic("ShowInter", placement, false);
        return true;
    }

    /// <summary>
    /// Same native call as ShowInter, but passes true as the last argument where ShowInter passes
    /// false.
    /// </summary>
    public void ShowInterOrRate(string placement, int filter) {
        m_wrapper.CallStatic("ShowInter", placement, true);
    }

    public void ShowRate(string placement) {
        m_wrapper.CallStatic("ShowRateUs");
    }

    public void StartRewardedCaching() {
        m_wrapper.CallStatic("RequestVideo");
    }

    public bool IsRewardedAvailable() {
        return m_wrapper.CallStatic<bool>("IsVideoAvailable");
    }

    /// <summary>
    /// Stores the handlers before the native call because the results arrive later through
    /// OnGetReward and OnRewardedWillDisappear. A second call replaces handlers that have not fired
    /// yet. The place gets a prefix: "icon" becomes "rewarded_icon".
    /// </summary>
    public void ShowRewardedVideo(string place, Action<bool> handler, Action closeHandler = null) {
        m_rewardedCallback = handler;
        m_rewardedCloseCallback = closeHandler;
        m_wrapper.CallStatic("ShowVideo", "rewarded_" + place);
    }

    public void SetActiveScreen(string screen) {
        m_wrapper.CallStatic("EbSetActiveScreen", screen);
    }

    public bool IsAdShown()
    {
        return false;
    }

    #region ABTesting

    /// <summary>
    /// Built lazily on the first call that gets a non-null group string, then reused for every
    /// later lookup.
    /// </summary>
    static Dictionary<string, int> s_groupIds;

    /// <summary>
    /// Maps the native group string to an enum in two steps, first to a number and then through the
    /// switch. Only "rewarded_no_content_easy" (5) gives RewardedNo_ContentEasy, every other known
    /// string gives Rewarded_yes_content_medium_no1screen, and an unknown or null string or a
    /// missing wrapper gives Undefined.
    /// </summary>
    public ABTestGroup GetAbTestGroup() {
        if (m_wrapper != null) {
            var groupStr = m_wrapper.CallStatic<string>("EbGetAbTestGroup");
            if (groupStr != null) {
                if (s_groupIds == null) s_groupIds = new Dictionary<string, int>(10) {
                    {"iap_ab_testing_out", 10},
                    {"rewarded_no_content_easy", 5},
                    {"rewarded_no_content_hard", 4},
                    {"rewarded_no_content_medium", 1},
                    {"rewarded_no_content_medium_old", 6},
                    {"rewarded_yes_content_hard", 3},
                    {"rewarded_yes_content_medium_new", 2},
                    {"rewarded_yes_content_medium_no1screen", 7},
                    {"rewarded_yes_content_hard_no1screen", 8},
                    {"rewarded_no_content_medium_revealed", 9}
                };
                int groupId;
                if (s_groupIds.TryGetValue(groupStr, out groupId)) {
                    switch (groupId) {
                        case 5: return ABTestGroup.RewardedNo_ContentEasy;
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            return ABTestGroup.Rewarded_yes_content_medium_no1screen;
                    }
                }
            }
        }

        return ABTestGroup.Undefined;
    }
    public string GetAbTestGroupStr()
    {
        return m_wrapper.CallStatic<string>("EbGetAbTestGroup");
    }

    /// <summary>
    /// Always sends the string for Rewarded_yes_content_medium_no1screen, whatever group is passed.
    /// </summary>
    public void SetDefaultAbTestGroup(ABTestGroup group) {
        m_wrapper.CallStatic("EbSetAbTestGroup", GroupToString(ABTestGroup.Rewarded_yes_content_medium_no1screen));
    }

    public int GetInterTimeout() {
        return m_wrapper.CallStatic<int>("EbGetInterTimeout");
    }

    /// <summary>
    /// The native flag means muted, so it is the inverse of the sounds setting.
    /// </summary>
    public void UpdateSoundState() {
        m_wrapper.CallStatic("EbAdsSetSoundMuted", !AppData.SoundsEnabled);
    }

    #endregion

    #region Texts ABtesting

    /// <summary>
    /// Known strings map to the matching enum value; null, an unknown string or a missing wrapper
    /// gives Undefined.
    /// </summary>
    public ABTestTextGroup GetTestTextGroup() {
        if (m_wrapper != null) {
            var groupStr = m_wrapper.CallStatic<string>("EbGetTestTextGroup");
            if (groupStr != null) {
                switch (groupStr) {
                    case "test_trial_current_text":
                        return ABTestTextGroup.Test_trial_current_text;
                    case "test_trial_current_compliant":
                        return ABTestTextGroup.Test_trial_current_compliant;
                    case "test_trial_current_withprice":
                        return ABTestTextGroup.Test_trial_current_withprice;
                        case "test_trial_current_text_out":
                        return ABTestTextGroup.Test_trial_current_text_out;
                }
            }
        }
        return ABTestTextGroup.Undefined;
    }

    /// <summary>
    /// Sends "test_trial_current_text_out" whatever group is passed.
    /// </summary>
    public void SetDefaultTextGroup(ABTestTextGroup group) {
        m_wrapper.CallStatic("EbSetAbTestTextGroup", "test_trial_current_text_out");
    }
    #endregion

    #region Cross Promo

    /// <summary>
    /// Builds its own Java class and fetches the current activity on each call instead of using
    /// m_wrapper, so it does not depend on Init having run.
    /// </summary>
    public bool ShowCrossPromo() {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        var wrapper = new AndroidJavaClass("com.my.CalroRexWrapper");
        return wrapper.CallStatic<bool>("ShowCrossPromo", currentActivity);
    }

    public bool isShowCrossPromo() {
        return m_wrapper.CallStatic<bool>("IsCrossPromoShowing");
    }

    /// <summary>
    /// Like ShowCrossPromo, passes the current activity to the native class directly.
    /// </summary>
    public void ChancelNotification() {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        var wrapper = new AndroidJavaClass("com.my.CalroRexWrapper");
        wrapper.CallStatic("ChancelNotification", currentActivity);
    }

    #endregion

    #region Sub promo

    /// <summary>
    /// Returns a fixed group without asking the native side.
    /// </summary>
    public string GetGPSubPromoGroupStr() {
        return "test_sub_promo_out_gp";
    }
    public ABTestGPSubPromoGroup GetGPSubPromoGroup()
    {
        return ABTestGPSubPromoGroup.test_sub_promo_out_gp;
    }

    public void SetGPSubPromoGroup(ABTestGPSubPromoGroup group) {
        m_wrapper.CallStatic("EbSetSubPromoGroup", "test_sub_promo_out_gp");
    }

    #endregion

    #region Ads short

    /// <summary>
    /// Unlike the text and category lookups, this has no wrapper null check, so Init must have run.
    /// </summary>
    public ABTeseInterGroup GetAbTestInterGroup() {
        var groupStr = m_wrapper.CallStatic<string>("EbGetInterGroup");
        if (groupStr != null) {
            switch (groupStr) {
                case "test_inter_out":
                    return ABTeseInterGroup.test_inter_out;
                    case "test_inter_current":
                    return ABTeseInterGroup.test_inter_current;
                    case "test_inter_start":
                    return ABTeseInterGroup.test_inter_start;
            }
        }
        return ABTeseInterGroup.Undefined;
    }

    /// <summary>
    /// Sends "test_inter_out" whatever group is passed.
    /// </summary>
    public void SetAbTestInterGroup(ABTeseInterGroup group) {
        m_wrapper.CallStatic("EbSetInterGroup", "test_inter_out");
    }
    #endregion

    #region Sub prices

    public ABTestSubPrice GetAbTestSubPriceGroup() {
        return ABTestSubPrice.test_sub_price_out;
    }

    public void SetAbTestSubPriceGroup(ABTestSubPrice group) {
    }

    #endregion


    #region Categories

    public ABTestCatGroup GetAbTestCatGroup() {
        var groupStr = m_wrapper.CallStatic<string>("EbGetCatGroup");
        if (groupStr != null) {
            switch (groupStr) {
                case "test_categories_out":
                    return ABTestCatGroup.test_categories_out;
                    case "test_categories_current":
                    return ABTestCatGroup.test_categories_current;
                    case "test_categories_displayed":
                    return ABTestCatGroup.test_categories_displayed;
            }
        }
        return ABTestCatGroup.Undefined;
    }

    /// <summary>
    /// Undefined and test_categories_out both send "test_categories_out"; the other two values send
    /// their own names.
    /// </summary>
    public void SetAbTestCatGroup(ABTestCatGroup group) {
        switch (group) {
            case ABTestCatGroup.Undefined:
            case ABTestCatGroup.test_categories_out:
                m_wrapper.CallStatic("EbSetCatGroup", "test_categories_out");
                break;
            case ABTestCatGroup.test_categories_current:
                m_wrapper.CallStatic("EbSetCatGroup", "test_categories_current");
                break;
            case ABTestCatGroup.test_categories_displayed:
                m_wrapper.CallStatic("EbSetCatGroup", "test_categories_displayed");
                break;
        }
    }

    #endregion

    #region Helpers
    /// <summary>
    /// Inverse of the string table in GetAbTestGroup; None and any unlisted value both give
    /// "iap_ab_testing_out".
    /// </summary>
    string GroupToString(ABTestGroup group) {
        switch (group) {
            case ABTestGroup.None:
                return "iap_ab_testing_out";
            case ABTestGroup.RewardedNo_ContentEasy:
                return "rewarded_no_content_easy";
            case ABTestGroup.RewardedNo_ContentHard:
                return "rewarded_no_content_hard";
            case ABTestGroup.RewardedNo_ContentMedium:
                return "rewarded_no_content_medium";
            case ABTestGroup.RewardedNo_ContentMedium_Old:
                return "rewarded_no_content_medium_old";
            case ABTestGroup.RewardedYes_ContentHard:
                return "rewarded_yes_content_hard";
            case ABTestGroup.RewardedYes_ContentMedium_New:
                return "rewarded_yes_content_medium_new";
            case ABTestGroup.Rewarded_yes_content_medium_no1screen:
                return "rewarded_yes_content_medium_no1screen";
            case ABTestGroup.Rewarded_yes_content_hard_no1screen:
                return "rewarded_yes_content_hard_no1screen";
            case ABTestGroup.RewardedNo_ContentMedium_Revealed:
                return "rewarded_no_content_medium_revealed";
            default:
                return "iap_ab_testing_out";
        }
    }
    #endregion

    #region Ads badge
    /// <summary>
    /// Repeated calls do nothing until UnSubscribeAdsBadge clears the flag.
    /// </summary>
    public void SubscribeAdsBadge()
    {
        if (isSubscribeAdsBadge) return;
        isSubscribeAdsBadge = true;
        DebugLogger.Log("AdsBadgeModule Subscribe");
        WindowManager.Instance.ChangePopupState += OnPopupChangeState;
        IAPWrapper.Instance.OnPurchase += OnPurchaseHandler;
    }

    /// <summary>
    /// Once no-ads is owned, a running badge is stopped; a badge that is not running is left alone.
    /// </summary>
    private void OnPurchaseHandler(bool success, SubscriptionType type)
    {
        if (IAPWrapper.Instance.NoAds)
        {
            if (isAdsBadgeStart)
                OnGameEnd();
        }
    }

    public void UnSubscribeAdsBadge()
    {
        // Skips removal when WindowManager.Instance is null, and then the flag stays set.
        if (isSubscribeAdsBadge && WindowManager.Instance != null)
        {
            isSubscribeAdsBadge = false;
            WindowManager.Instance.ChangePopupState -= OnPopupChangeState;
            IAPWrapper.Instance.OnPurchase -= OnPurchaseHandler;
            DebugLogger.Log("AdsBadgeModule UnSubscribeAdsBadge");
        }
    }

    /// <summary>
    /// The badge shows only when at most one window is active; opening a second window stops it,
    /// and closing back down starts it again.
    /// </summary>
    private void OnPopupChangeState(bool opened)
    {
        DebugLogger.Log("AdsBadgeModule OnChangePopupState = " + WindowManager.Instance.GetCountActiveWindows());
        if (WindowManager.Instance.GetCountActiveWindows() <= 1)
        {
            OnGameStart((int)(Screen.width - Screen.width * 0.25f), (int)(Screen.height - Screen.height * 0.9f));
        }
        else
        {
            OnGameEnd();
        }
    }

    /// <summary>
    /// Starts the badge only in a scene whose name contains GameScene or WorkbookScene, with at
    /// most one active window, no badge already running, no no-ads purchase, and a wrapper present.
    /// The native position is computed from the screen size: on a 1080x1920 phone x = (int)(1080 -
    /// 248.4) = 831 and y = (int)(1920 - 1728) = 192.
    /// </summary>
    public void OnGameStart(int x, int y)
    {
        Scene scene = SceneManager.GetActiveScene();
        if (scene.name.Contains("GameScene") || SceneManager.GetActiveScene().name.Contains("WorkbookScene"))
        {
            if (WindowManager.Instance.GetCountActiveWindows() <= 1 && !isAdsBadgeStart)
            {
                if (!IAPWrapper.Instance.NoAds)
                {
                    if (m_wrapper != null)
                    {
                        // Set before the native call so that a re-entrant call during it finds the
                        // badge already started.
                        isAdsBadgeStart = true;
                        if (!MySystemInfo.IsTablet)
                        {
                            DebugLogger.Log("AdsBadgeModule OnGameStart Phone");
                            m_wrapper.CallStatic("onGameStart", (int) (Screen.width - Screen.width * 0.23f),
                                (int) (Screen.height - Screen.height * 0.9f));
                        }
                        else
                        {
                            DebugLogger.Log("AdsBadgeModule OnGameStart Phone");
                            // Tablets use 0.14 instead of 0.23, so the badge sits closer to the
                            // right edge.
                            m_wrapper.CallStatic("onGameStart", (int) (Screen.width - Screen.width * 0.14f),
                                (int) (Screen.height - Screen.height * 0.9f));
                        }
                        isAdsBadgeStart = true;
                    }
                }
                else
                {
                    DebugLogger.Log("AdsBadgeModule NoADS!!!");
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless a badge is running; clearing the flag lets OnGameStart run again later.
    /// </summary>
    public void OnGameEnd()
    {
        if (isAdsBadgeStart && m_wrapper != null)
        {
            DebugLogger.Log("AdsBadgeModule OnGameEnd");
            m_wrapper.CallStatic("onGameEnd");
            isAdsBadgeStart = false;
        }
    }

    /// <summary>
    /// Forwards the interaction to the native side whenever the wrapper exists, whether or not a
    /// badge is running.
    /// </summary>
    public void OnUserInteraction()
    {
        if (m_wrapper != null)
        {
            m_wrapper.CallStatic("onUserInteraction");
        }
    }
    #endregion
}
