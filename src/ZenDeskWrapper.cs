/*
 * Connects the app to the Zendesk support SDK. A single persistent component configures the SDK,
 * polls for replies to the user's requests and keeps an unread count in AppData. ZenDeskCount
 * holds the latest count from the SDK and PrevZenDeskCount holds the count already seen. Their
 * difference decides whether OpenHelp shows the request list or the help center, and
 * OnCountChanged passes the number to display. Opening help or requests sets waitFocus, so the
 * next UpdateMessagesIfWaiting call refreshes the counts once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendeskSDK;
using Random = System.Random;

public class ZenDeskWrapper : MonoBehaviour
{
    public static int Count { get; private set; }
    private static ZenDeskWrapper _instance;

    /// <summary>
    /// Created on first use on a new GameObject that is kept across scene loads, so every later
    /// read returns the same component.
    /// </summary>
    public static ZenDeskWrapper Instance
    {
        get
        {
            if (_instance == null)
            {
                s_hostObject = new GameObject("ZenDeskWrapper");
                _instance = s_hostObject.AddComponent<ZenDeskWrapper>();
                DontDestroyOnLoad(s_hostObject);
            }
            return _instance;
        }
    }

    public static Action<long> OnCountChanged;

    private const string REQUEST_ID_KEY = "requestId";
    private const string HasUpdatesKey = "hasUpdates";
    private const string UpdateCountKey = "updateCount";

    private bool isInit = false;

    private static GameObject s_hostObject;

    private static string UserId;

    private static bool waitFocus = false;

    /// <summary>
    /// Seconds between update checks. NextTime holds the Time.time of the next check, so the first
    /// check comes just after two seconds and later ones come hourly.
    /// </summary>
    private float PauseTime = 3600; // 1 hour
    private float NextTime = 2;
    public void Init()
    {
        // Registers this component's GameObject with the SDK and signs in anonymously. Setting
        // isInit then lets Update start polling and lets a waiting ticket open.
        ZDKConfig.Initialize(gameObject, "https://helpdesk.example", "<ZENDESK_APP_ID>", "<ZENDESK_CLIENT_ID>");
        ZDKConfig.AuthenticateAnonymousIdentity();
        isInit = true;
    }

    public static void ContactUs()
    {
        // Both counts go to zero and listeners are told 0, so the badge clears before the help
        // center opens.
        AppData.PrevZenDeskCount = 0;
        AppData.ZenDeskCount = 0;
        OnCountChanged.Invoke(0);
        SetCustomFields();
        ZDKHelpCenter.ShowHelpCenter(LocalizationManager.Instance.GetString("close"));
    }

    public static void OpenHelp()
    {
        // Read before the reset below. For example, ZenDeskCount 3 and PrevZenDeskCount 0 give
        // true, and the request list opens.
        bool hasNew = AppData.ZenDeskCount - AppData.PrevZenDeskCount > 0;
        AppData.PrevZenDeskCount = 0;
        AppData.ZenDeskCount = 0;
        OnCountChanged.Invoke(0);
        waitFocus = true;

        // Runs in the background while the screen below opens, and marks each request it finds as
        // read.
        ZDKRequestProvider.GetAllRequests(delegate (ArrayList results, ZDKError error)
        {
            if (error != null)
            {
                Debug.Log("GetAllRequestsWithCallBack ERROR: ZDKRequestProvider.GetAllRequests - " + error.Description);
            }
            else
            {
                foreach (Hashtable entry in results)
                {
                    Debug.Log(string.Format("RequestId: {0}", entry[REQUEST_ID_KEY]));
                    AppData.PrevZenDeskCount = AppData.ZenDeskCount;
                    ZDKRequestProvider.MarkRequestAsRead((string)entry[REQUEST_ID_KEY]);
                }
            }
        });

        SetCustomFields();
        if (hasNew)
        {
            ZDKRequests.ShowRequestList();
        }
        else
        {
            ZDKHelpCenter.ShowHelpCenter(LocalizationManager.Instance.GetString("close"));
        }
    }

    public static void ShowAllRequest()
    {
        // Marks the current count as seen without clearing it, while listeners are told 0.
        AppData.PrevZenDeskCount = AppData.ZenDeskCount;
        OnCountChanged.Invoke(0);
        waitFocus = true;
        ZDKRequests.ShowRequestList();
    }

    public void CheckForUpdates()
    {
        // Only a reply with hasUpdates true changes anything. A missing key or a value of another
        // type throws a cast error, which is logged.
        ZDKRequestProvider.GetUpdatesForDevice(delegate (Hashtable updates, ZDKError error)
        {
            if (error != null)
            {
                Log("GetUpdatesForDevice ERROR: ZDKRequestProvider.GetUpdatesForDevice - " + error.Description);
            }
            else
            {
                try
                {
                    if ((bool)updates[HasUpdatesKey])
                    {
                        var count = (long)updates[UpdateCountKey];

                        AppData.ZenDeskCount = (int)count;
                        OnCountChanged.Invoke(count);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }

            }
        });
    }

    public void UpdateMessagesIfWaiting()
    {
        Debug.Log("UpdateMessagesIfWaiting: " + waitFocus);

        // Runs at most once per opening, because the flag is cleared before the requests are
        // fetched.
        if (waitFocus)
        {
            waitFocus = false;

            ZDKRequestProvider.GetAllRequests(delegate (ArrayList results, ZDKError error)
            {
                if (error != null)
                {
                    Debug.Log("GetAllRequestsWithCallBack ERROR: ZDKRequestProvider.GetAllRequests - " + error.Description);
                }
                else
                {
                    // The update count is fetched only after the request list has loaded without
                    // error.
                    ZDKRequestProvider.GetUpdatesForDevice(delegate (Hashtable updates, ZDKError updatesError)
                    {
                        if (updatesError != null)
                        {
                            Log("GetAllRequestsWithCallBack ERROR: ZDKRequestProvider.GetAllRequests - " + updatesError.Description);
                        }
                        else
                        {
                            if ((bool)updates[HasUpdatesKey])
                            {
                                try
                                {
                                    var count = (long)updates[UpdateCountKey];
                                    AppData.ZenDeskCount = (int)count;
                                    // Both counts are set equal, so OpenHelp sees nothing new
                                    // until a later CheckForUpdates raises ZenDeskCount.
                                    AppData.PrevZenDeskCount = AppData.ZenDeskCount;
                                    OnCountChanged.Invoke(AppData.ZenDeskCount);
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError(e.Message);
                                }
                            }
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// Attaches app and device details to tickets under fixed numeric field ids: instance id, app
    /// version with the OS, device model, language, connection type and push user id.
    /// </summary>
    static void SetCustomFields()
    {
        Hashtable customFields = new Hashtable();
        customFields[360000890111L] = SystemToolsWrapper.GetInstanceId();
        customFields[360000890271L] = Application.version + " Android : " + SystemInfo.operatingSystem;
        customFields[360000836112L] = SystemInfo.deviceModel;
        customFields[360000836132L] = LocalizationManager.Instance.CurrentLanguage;
        customFields[360000890431L] = HelperConnection();

        // The push user id is read inside try, so a failure there still lets the other fields be
        // sent.
        try
        {
            customFields[360002557171L] = PushWrapper.UserId;
        }
        catch (Exception e)
        {
            Debug.LogError("ZenDeskWrapper SetCustomFields = " + e.Message);
        }

        ZDKConfig.SetCustomFields(customFields);
    }

    void RunAppearanceTests()
    {
        Debug.Log("This is only for iPhone");
    }

    void OnZendeskCallback(string results)
    {
        // Any string that contains "null" anywhere is dropped, not only a null reference.
        if (results != null && !results.Contains("null"))
        {
            Log("OnZendeskCallback = " + results);
            ZDKConfig.CallbackResponse(results);
        }
    }

    void Update()
    {
        if (!isInit) return;
        if (Time.time > NextTime)
        {
            NextTime = Time.time + PauseTime;
            CheckForUpdates();
        }
    }

    void Log(string s)
    {
        Debug.Log(s);
    }

    public static string HelperConnection()
    {
        // Any value other than the three named ones falls through to "Not Reachable".
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                return "Not Reachable";
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return "Mobile";
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return "WiFi";
        }
        return "Not Reachable";
    }

    public void WaitInitializingAndOpenTicket(string ticketId)
    {
        StartCoroutine(WaitInitializingAndOpenTicketCoroutine(ticketId));
    }

    IEnumerator WaitInitializingAndOpenTicketCoroutine(string ticketId)
    {
        int counter = 0;
        // Checks once per frame. counter ends as the number of frames waited and is used only in
        // the log.
        while (!isInit)
        {
            counter++;
            yield return null;
        }
        Debug.Log("WaitInitializingAndOpenTicketCoroutine: " + ticketId + "; counter = " + counter);
        OpenTicket(ticketId);
    }

    public void OpenTicket(string ticketId)
    {
        Debug.Log("OpenTicket: " + ticketId);
        // Passes the current Android activity and the ticket id to a static OpenTicket method of a
        // Java wrapper class.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        new AndroidJavaClass("com.my.ZendeskWrapper").CallStatic("OpenTicket", new object[2]
        {
            activity,ticketId
        });
    }
}
