/*
 * Bridges sharing, gallery saving and clipboard copying to Android Java plugins through Unity's
 * Java interop classes. Init must run before the share and gallery methods, because it caches the
 * share plugin class they call and creates the persistent GameObject named ShareWrapper that
 * carries the instance callback methods. Image and video shares store the caller's handler in a
 * static field, and ShareImageCallback later invokes the stored image handler. Gallery saving
 * checks write permission first; if it is missing, a coroutine requests it, waits, and checks once
 * more before saving.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ShareWrapper : MonoBehaviour
{
	private static AndroidJavaClass sharePluginClass;
	private static AndroidJavaClass unityPlayer;
	private static AndroidJavaObject currActivity;
	private static ShareWrapper m_instance;

	public static void Init()
    {
        GameObject go = new GameObject("ShareWrapper");
        // Keeps the callback object alive across scene loads so the instance callbacks still have
        // a target.
        GameObject.DontDestroyOnLoad(go);
		m_instance = go.AddComponent<ShareWrapper>();
		sharePluginClass = new AndroidJavaClass("com.share_tool.ShareTool");
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}

	private static System.Action<bool> saveIntoGalleryHandler;
	private static System.Action<bool, string> shareImageHandler;
	private static System.Action<bool, string> shareVideoHandler;

	public static void ShareApp()
	{
		// Sends an empty headline, the literal subject "title", and the localized "share_app_text"
		// string.
		sharePluginClass.CallStatic("share", new object[]{ string.Empty, "title", LocalizationManager.Instance.GetString("share_app_text") });
	}

	public static void ShareText(string headline, string subject, string text)
	{
		sharePluginClass.CallStatic("share", new object[]{headline, subject, text});
	}

	public static void ShareImage(string headline, string subject, string text, string filePath, Vector3 butPosition, Action<bool, string> handler)
	{
		// Only one pending image handler is kept, so a second share before the callback replaces
		// the first caller's handler.
		shareImageHandler = handler;
		string uri = "file://" + filePath;
		sharePluginClass.CallStatic("shareImage", new object[]{headline, subject, text, uri});
	}

    public static void ShareVideo(string headline, string subject, string text, string filePath, Vector3 butPosition, Action<bool, string> handler)
	{
		shareVideoHandler = handler;
		sharePluginClass.CallStatic("shareVideo", new object[]{headline, subject, text, "file://" + filePath});
	}
	public static bool CanFbShare()
	{
		// Builds a new Java class handle on every call instead of caching one the way Init does.
		AndroidJavaClass fbPluginClass = new AndroidJavaClass("com.myfb.myfb");
		return fbPluginClass.CallStatic<bool>("CanSharePhoto");
	}

	public static void ShareImageFb(string headline, string subject, string text, string filePath)
	{
		// Loads the whole file into memory and hands the plugin raw bytes rather than a path; a
		// missing file throws here.
		byte[] data = File.ReadAllBytes( filePath );
		Debug.Log( subject + "   " + data.Length );
		AndroidJavaClass fbPluginClass = new AndroidJavaClass("com.myfb.myfb");
		fbPluginClass.CallStatic("ShareImage", new object[]{data});
	}

	public static void ShareVideoFb(string headline, string subject, string text, string filePath)
	{

	}

	public static bool CanInstShare()
	{
		AndroidJavaClass instPluginClass = new AndroidJavaClass("com.myinst.myinst");
		return instPluginClass.CallStatic<bool>("CanSharePhoto");
	}

	public static void ShareImageInstagram(string headline, string subject, string text, string filePath)
	{
		string uri = "file://" + filePath;
		AndroidJavaClass instPluginClass = new AndroidJavaClass("com.myinst.myinst");
		instPluginClass.CallStatic("ShareImage", new object[]{uri});
	}

    public static void ShareVideoInstagram(string headline, string subject, string text, string filePath, Vector3 butPosition)
	{

	}

	public static void SaveIntoGallery(string imagePath, string title, string description, Action<bool> handler)
	{
		bool hasPermission = SystemToolsWrapper.CheckWritePermission();
		Debug.Log("write_permission: " + hasPermission);
		// Overwrites the caller's title with a fresh GUID, so every saved image gets a distinct
		// title.
		title = Guid.NewGuid().ToString();
		if(!hasPermission)
		{
			// A static method cannot start a coroutine itself, so it runs on MainManager's
			// instance and reports through the handler later.
			MainManager.Instance.StartCoroutine(SaveIntoGalleryCoroutine(imagePath, title, description, handler));
			return;
		}
		bool saved = sharePluginClass.CallStatic<bool>("saveIntoGallery", new object[]{imagePath, title, description});
		if(saved)
			handler.SafeInvoke(true);
		else
			handler.SafeInvoke(false);
	}

    public static void SaveVideoIntoGallery(string path, string title, string description, Action<bool> handler)
	{
	}

	private static IEnumerator SaveIntoGalleryCoroutine(string imagePath, string title, string description, Action<bool> handler)
	{
		SystemToolsWrapper.RequestWritePermission();
		// Gives the permission request half a second. A grant that arrives after that is not seen
		// by this call, and the handler then receives false.
		yield return new WaitForSeconds(0.5f);
		Debug.Log("after_request");
		bool hasPermission = SystemToolsWrapper.CheckWritePermission();
		Debug.Log("write_permission: " + hasPermission);
		if(hasPermission)
		{
			bool saved = sharePluginClass.CallStatic<bool>("saveIntoGallery", new object[]{imagePath, title, description});
			if(saved)
				handler.SafeInvoke(true);
			else
				handler.SafeInvoke(false);
		}
		else
		{
			handler.SafeInvoke(false);
		}
	}

	public void SaveIntoGalleryCallbachHandler(string result)
	{
		saveIntoGalleryHandler.SafeInvoke(true);
	}

	public void ShareImageCallback(string result)
	{
		// Always reports success, passing the plugin's result string through unchanged.
		shareImageHandler.SafeInvoke(true, result);
	}

	public void ShareVideoCallback(string result)
	{
	}


	public static void CopyToClipboard(string text)
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass clipboardClass = new AndroidJavaClass("com.my.MyClipboardManager");
		// The plugin receives the current activity together with the text.
		clipboardClass.CallStatic("copyToClipboard", activity, text);
	}
}
