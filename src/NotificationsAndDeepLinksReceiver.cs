/*
 * Handles app opens from local notifications, push notifications and deep-link URLs, recording how
 * the session began and acting on the link. Parse turns a URL into a dictionary with the host
 * under "host" plus each query pair, and OnOpenWithUrl branches on that host to buy a product, log
 * notification analytics, open the subscription window, start a subscription purchase or unlock
 * bonus content. Purchase and window actions run as coroutines that poll each frame until the
 * needed singleton exists and skip the action for one A/B test group. Bonus state is kept in
 * AppData lists and copied to cloud saves when a connector exists.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Assets.Scripts.Shared;
using Assets.Scripts.Core;
using Assets.Scripts.ABTesting;
using MiniJSON;

public class NotificationsAndDeepLinksReceiver : MonoBehaviour
{
	/// <summary>
	/// Raised with the pack key and the picture id, or an empty string when the link had none.
	/// </summary>
	public static Action<string, string> OnNewBonusOpened;
	
    void Awake()
    {
    }

    public void OnOpenLocalNotification(string json)
    {
        DebugLogger.Log("session_start LoadBy.Local");
        StartSessionEventParam.LoadByParam = StartSessionEventParam.LoadBy.Local;

        DebugLogger.Log("OnReceiveLocalNotification " + json);
        // The JSON reader returns whole numbers boxed as long, so each value is unboxed to long
        // before narrowing to int; "day" and "text" are expected together.
        Dictionary<string, object> payload = (Dictionary < string, object>)MiniJSON.Json.Deserialize(json);
        if (payload.ContainsKey ("day")) {
			DebugLogger.Log ("obj.ContainsKey('day') " + payload ["day"]);
			int day = (int)((long)payload ["day"]);
			int textId = (int)((long)payload ["text"]);
			AnalyticsManager.Instance.TrackLocalNotificationByDay (day, textId);
		}
    }

	public void OnOpenPushNotification(string json)
    {
        AnalyticsManager.Instance.PushOpened();

        DebugLogger.Log("session_start LoadBy.Push");
        StartSessionEventParam.LoadByParam = StartSessionEventParam.LoadBy.Push; 
		// An empty payload only records the session source; a non-empty one goes to
		// WaitInitializingAndOpenTicket.
		if (!string.IsNullOrEmpty (json)) {
			Debug.Log ("OnOpenPushNotification ZenDesk id = " + json);
            ZenDeskWrapper.Instance.WaitInitializingAndOpenTicket(json);
		}
    }

	public void OnOpenWithUrl(string url)
    {
        // A null or empty URL, or one without a host, does nothing.
        Dictionary<string, string> dict = Parse(url);
		if (dict == null) {
            return;
        }
        if (!dict.ContainsKey("host")) {
            return;
        }
        if (dict ["host"] == "main") {
            // Unlike the subscription links this does not wait for IAPWrapper; the ad id is
            // tracked only for a successful purchase.
            if (IAPWrapper.Instance != null && dict.ContainsKey("inapp"))
                {
                var inapp = dict["inapp"];
                IAPWrapper.Instance.BuyProductStoreSpecific(inapp, "start", (result, type, reason) => {
                    DebugLogger.Log(result + ": " + type);
                    if (result && dict.ContainsKey("adid"))
                    {
                        var adid = dict["adid"];
                        DebugLogger.Log(adid + " ... " + inapp);
                        AnalyticsManager.Instance.PurchaseFromAd(inapp, adid);
                    }
                });
                }
            else if (dict.ContainsKey("from_image_local"))
            {
            }
            else if (dict.ContainsKey ("localType")) {
				DebugLogger.Log ("session_start LoadBy.Local");
				StartSessionEventParam.LoadByParam = StartSessionEventParam.LoadBy.Local;
				// The payload arrives with quotes and braces percent-encoded, and only those three
				// are decoded: %7B%22day%22:2,%22text%22:5%7D becomes {"day":2,"text":5}. Any
				// parse or cast failure is logged instead of thrown.
				try {
					string json = dict ["localType"];
					json = json.Replace ("%22", "\"");
                    json = json.Replace ("%7B", "{");
                    json = json.Replace("%7D", "}");
					DebugLogger.Log ("OnReceiveLocalNotification " + json);
					Dictionary<string, object> payload = (Dictionary<string, object>)MiniJSON.Json.Deserialize (json);
					if (payload.ContainsKey ("day")) {
						DebugLogger.Log ("obj.ContainsKey('day') " + payload ["day"]);
						int day = (int)((long)payload ["day"]);
						int textId = (int)((long)payload ["text"]);
						DebugLogger.Log ("TrackLocalNotificationByDay " + json);
						AnalyticsManager.Instance.TrackLocalNotificationByDay (day, textId);

					}
					if (payload.ContainsKey ("type")) {
						string type = (string)payload ["type"];
						if (type.Equals ("first")) {
							DebugLogger.Log ("TrackFirstInappWindowLocalOpened " + json);
							AnalyticsManager.Instance.TrackFirstInappWindowLocalOpened ();
						}
					}
				} catch (Exception e) {
					DebugLogger.LogError (e.Message);
				}
			}
        } else if (dict ["host"] == "pixelartsubscreen" || dict ["host"] == "pixelartsubscreenall") {
			StartCoroutine (WaitWindowManagerAndOpenInappsWindow ());
        } else if (dict ["host"] == "pixelartsubtrial") {
            // The three subscription hosts map to week, month and year products; results are
            // ignored.
            StartCoroutine(WaitIapWrapperAndBuyProduct(SubscriptionType.one_week_subscription, "deeplink", (res, type, reason) => { }));
        } else if (dict ["host"] == "pixelartsubmonth") {
			StartCoroutine (WaitIapWrapperAndBuyProduct (SubscriptionType.one_month_subscription, "deeplink", (res, type, reason) => { }));
        } else if (dict ["host"] == "pixelartsubyear") {
			StartCoroutine (WaitIapWrapperAndBuyProduct (SubscriptionType.one_year_subscription, "deeplink", (res, type, reason) => { }));
        } else if (dict ["host"] == "bonus" || dict["host"] == "bonus_image") {
            if (dict.ContainsKey("pack"))
            {
                string pack = dict["pack"];
                // Without exp_date the bonus never expires; the value is read as digits with the
                // year at offset 0 (four), month at 4 and day at 6 (two each).
                DateTime exp_date = DateTime.MaxValue;
                if (dict.ContainsKey("exp_date"))
                {
                    string exp_date_str = dict["exp_date"];
                    int y = int.Parse(exp_date_str.Substring(0, 4));
                    int m = int.Parse(exp_date_str.Substring(4, 2));
                    int d = int.Parse(exp_date_str.Substring(6, 2));
                    exp_date = new DateTime(y, m, d);

                }
                // Both sides are midnight, so the bonus stays valid through the whole expiry day.
                if (exp_date >= DateTime.Today)
                {
                    string picId = null;
                    if (dict.ContainsKey("id"))
                    {
                        picId = dict["id"];
                        var openedBonuses = AppData.OpenedBonusPictures;
                        // Each picture id opens once; new ids go to the front of the list.
                        if (!openedBonuses.Contains(picId))
                        {
                            DebugLogger.Log("We're starting bonus_image " + picId + " in  \"" + pack + "\" now. exp_date = " + exp_date);
							openedBonuses.Insert (0, picId);
                            AppData.OpenedBonusPictures = openedBonuses;

                        }
                        else
                        {
                            DebugLogger.Log("Bonus picture has already opened");
                            return;
                        }                        
                    }
                    var openedPacks = AppData.OpenedBonuses;

                    // bonus_image needs an id, while a plain bonus without one unlocks the whole
                    // pack.
                    if (picId == null)
                    {
						if (dict ["host"] == "bonus_image") {
							DebugLogger.Log ("Picture id has missed");
							return;
						}
					}

                    if (picId != null)
                    {
                        // Picture unlocks are stored under the pack name plus "#", so "spring"
                        // becomes "spring#", a key apart from the whole-pack unlock.
                        pack += "#";
                    }
                    // Picture unlocks always pass, having been deduplicated by id above; a pack
                    // unlocks only once. Remove then Add moves the key to the end without a
                    // duplicate.
                    if (picId != null || !openedPacks.Contains(pack))
                    {
						DebugLogger.Log("We're starting campaign \"" + pack + "\" now. exp_date = " + exp_date);
						AnalyticsManager.Instance.OpenBonusContent(pack);
                        openedPacks.Remove(pack);
						openedPacks.Add (pack);
						AppData.OpenedBonuses = openedPacks;
                        OnNewBonusOpened.SafeInvoke(pack, (picId==null?"":picId));
                        if (ICloudConnector.Instance != null)
                        {
                            ICloudConnector.Instance.SaveRecord(AppPathsConfig.SavesPath, "settings.sav", "Saves");
                        }
                    }
                    else
                    {
                        DebugLogger.Log("Campaign has already started");
                    }
                }
                else
                {
                    DebugLogger.Log("Campaign has expired");
                }
            }
        }
    }

    IEnumerator WaitIapWrapperAndBuyProduct(SubscriptionType subscrType, string place, Action<bool, SubscriptionType, UnityEngine.Purchasing.PurchaseFailureReason> handler)
    {
        // The group is read once; RewardedNo_ContentEasy buys nothing, otherwise the purchase
        // waits frame by frame for IAPWrapper.
        var group = CalroRexPluginWrapper.Instance.GetAbTestGroup();
        if (group != ABTestGroup.RewardedNo_ContentEasy)
        {
            while (IAPWrapper.Instance == null)
            {
                yield return null;
            }

            IAPWrapper.Instance.BuyProduct(subscrType, place, handler);
        }
    }

    IEnumerator WaitWindowManagerAndOpenInappsWindow ()
	{

		// Waits until a group is assigned, then, unless it is RewardedNo_ContentEasy, until
		// WindowManager exists.
		while (CalroRexPluginWrapper.Instance.GetAbTestGroup () == ABTestGroup.None) {
			yield return null;
		}
		ABTestGroup group = CalroRexPluginWrapper.Instance.GetAbTestGroup ();
		DebugLogger.Log ("DeepLink Group = " + group);
		if (group != ABTestGroup.RewardedNo_ContentEasy) {
			while (WindowManager.Instance == null) {
				yield return null;
			}
			TrialInappsWindow inappsWindow = WindowManager.Instance.OpenTrialInappsWindow (false);
			inappsWindow.Init ("deeplink");
		}
	}

    public static Dictionary<string, string> Parse(string url)
    {
		Debug.Log ("Parse " + url);
		if (!string.IsNullOrEmpty(url))
        {
            Uri uri = new Uri(url);
            if (uri != null)
            {
                string query = uri.Query.Replace("?", string.Empty);
                string[] pairs = query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);

                var resDict = new Dictionary<string, string>();
                resDict.Add("host", uri.Host);

                if (pairs.Length > 0)
                {

                    foreach (string pair in pairs)
                    {
                        var keyValue = pair.Split('=');
                        resDict.Add(keyValue[0], keyValue[1]);
                    }
                }
                return resDict;
            }
        }
        return null;
    }
}
