/*
 * Reads a push token on Android through Unity's Java bridge: it gets the instance-id class, calls
 * its static getInstance, then calls getToken on the result, logging each step and returning an
 * empty string if a handle is null.
 */
using UnityEngine;

public class PushWrapper : MonoBehaviour
{
	public static string UserId
	{
		get
		{
			Debug.Log ("token: try get userid");
			using AndroidJavaClass fiid = new AndroidJavaClass ("com.google.firebase.iid.FirebaseInstanceId");
			Debug.Log ("token cl == null: " + (fiid == null));
			if (fiid != null) {
				using AndroidJavaObject fiidObj = fiid.CallStatic<AndroidJavaObject> ("getInstance");
				Debug.Log ("token obj == null: " + (fiidObj == null));
				if (fiidObj != null) {
					string token = fiidObj.Call<string> ("getToken");
					Debug.Log ("token: " + token);
					return token;
				}
			}
			return string.Empty;
		}
	}

	public static void Init()
	{
		
	}
}
