/*
 * Builds a replay video of a saved work from snapshots taken while it was made, and hands the
 * frames to AndroidCapture for encoding. Init(savedWork, popup) clears the frame list and picks
 * the work's filter. Each AddHistoryStep stores a filtered PNG and also passes it to
 * AndroidCapture at once. CreateVideo gets storage permission and starts a coroutine that feeds a
 * fixed sequence of frames and then asks for the conversion. All state is static, and
 * isCreatingVideo refuses a second conversion while one runs.
 */
using PublicEnums;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VideoCreatorWrapper
{
    /// <summary>
    /// Every snapshot of the session, in order. The coroutines replay it and reuse its last entry,
    /// so at least one history step must be added before CreateVideo.
    /// </summary>
    public static List<byte[]> m_frames;

    public enum ShareType
    {
        Unidefined = -1,
        SaveToDisk = 0,
        Facebook = 1,
        Instagram = 2,
        ShareNative = 3
    }

    /// <summary>
    /// Width and height of every frame; 640 gives a white frame of 640×640 = 409,600 pixels.
    /// </summary>
    public static int m_size = 640;

    private static Texture2D m_filter;

    private static Texture2D m_lastTex;

    private static ISavedWorkData _savedWork;
    private static Popup _popup;

    /// <summary>
    /// Read by AndroidCapture.Init when a coroutine starts, so the share type from the latest
    /// CreateVideo call is the one used.
    /// </summary>
    private static ShareType _typeShare = ShareType.SaveToDisk;

    private static bool isCreatingVideo;

    public static void Init(Action<string> handler)
    {
        AndroidCapture.Init(handler, (int)_typeShare);
    }

    public static void CreateVideo()
    {
        AndroidCapture.ConverImageToVideo();
    }

    public static void AddFrame(byte[] bytes, int count, bool isLast)
    {
        AndroidCapture.AddFrame(bytes, count, isLast);
    }
    public static void AddFrame(byte[] bytes)
    {
    }
    public static void AddFrameFromPrepare(byte[] bytes)
    {
        AndroidCapture.AddFrame(bytes);
    }

    public static void Init(ISavedWorkData savedWork, Popup popup)
    {
        _popup = popup;
        _savedWork = savedWork;
        VideoCreatorWrapper.m_frames = new List<byte[]>();
        VideoCreatorWrapper.m_filter = MainManager.Instance.FilterManager.GetFilter(savedWork.FilterId);
    }

    public static void AddHistoryStep(Texture2D fullTex, Texture2D tex)
    {
        m_lastTex = tex;
        // The PNG arrives through a callback, so snapshots are recorded in the order the callbacks
        // run.
        MainManager.Instance.FreeImageSaver.GetFilteredImage(fullTex, tex, m_filter, new Rect(0, 0, 1, 1), m_size, false, png =>
        {
            m_frames.Add(png);
            AddFrameFromPrepare(png);
        });
    }

    public static void AddHistoryStep(byte[] png)
    {
        m_frames.Add(png);
        AddFrameFromPrepare(png);
    }

    public static void CreateVideo(ISavedWorkData savedWork, VideoCreatorWrapper.ShareType typeShare, Action<string> handler)
    {
        _typeShare = typeShare;
        if (isCreatingVideo) return;
        // Cleared only on the permission-denied path and at the end of a coroutine.
        isCreatingVideo = true;
        if (!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            // When permission is granted, the same 3D-or-flat choice as below is made. When it is
            // denied, the flag is cleared so that a later call can try again.
            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, delegate
            {
                if (savedWork.ImageInfo.Is3D)
                {
                    MainManager.Instance.StartCoroutine(CreateVideo3DCoroutine(savedWork, handler));
                }
                else
                {
                    MainManager.Instance.StartCoroutine(CreateVideoCoroutine(savedWork, handler));
                }
            }, delegate
            {
                Debug.LogError("Video Creator Wrapper denied  = WRITE_EXTERNAL_STORAGE");
                isCreatingVideo = false;
            });
        }
        else
        {
            if (savedWork.ImageInfo.Is3D)
            {
                MainManager.Instance.StartCoroutine(CreateVideo3DCoroutine(savedWork, handler));
            }
            else
            {
                MainManager.Instance.StartCoroutine(CreateVideoCoroutine(savedWork, handler));
            }
        }
    }

    void ShowMessage(string text)
    {
        if (_popup != null)
        {
            _popup.Show(LocalizationManager.Instance.GetString(text));
        }
    }

    private static IEnumerator CreateVideoCoroutine(ISavedWorkData savedWork, Action<string> handler)
    {
        VideoCreatorWrapper.Init(handler);

        // A 1×1 texture is enough because LoadImage resizes it to the preview's own size.
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        tex.filterMode = FilterMode.Point;
        tex.LoadImage(savedWork.Preview);
        byte[] resImage = null;

        Texture2D fullTex = null;

        if (!savedWork.Completed)
        {
            // Without the art the video is made without the pale hints.
            bool done = false;
            // done is set whether or not the load succeeded; if it fails, fullTex stays null.
            DataManager.Instance.GetImageAsset(savedWork.ImageInfo, (loaded, id, asset) => { if (loaded) fullTex = asset; done = true; });
            while (!done)
            {
                yield return null;
            }
        }

        // Frames are sent in this order: the filtered preview with count 15, a white frame with
        // count 7, each snapshot with count 1, the last snapshot again with count 15, and the
        // final picture with count 15 and isLast true. Each filtered image comes back through a
        // callback, so the loop polls once per frame until it arrives.
        MainManager.Instance.FreeImageSaver.GetFilteredImage(fullTex, tex, VideoCreatorWrapper.m_filter, new Rect(0, 0, 1, 1),
            m_size, true, (png) => { resImage = png; });
        while (resImage == null)
        {
            yield return null;
        }
        VideoCreatorWrapper.AddFrame(resImage, 15, false);

        tex = new Texture2D(m_size, m_size, TextureFormat.RGB24, false);
        tex.filterMode = FilterMode.Point;
        Color[] pix = new Color[m_size * m_size];

        for (int i = 0, imax = pix.Length; i < imax; i++)
        {
            pix[i] = Color.white;
        }
        tex.SetPixels(pix);
        tex.Apply();
        resImage = tex.EncodeToPNG();
        VideoCreatorWrapper.AddFrame(resImage, 7, false);

        foreach (var png in m_frames)
        {
            VideoCreatorWrapper.AddFrame(png, 1, false);
        }

        // Throws if no history step was added and m_frames is empty.
        VideoCreatorWrapper.AddFrame(m_frames[m_frames.Count - 1], 15, false);

        resImage = null;
        // The closing picture comes from m_lastTex, which is the texture of the last
        // AddHistoryStep(Texture2D, Texture2D) call.
        MainManager.Instance.FreeImageSaver.GetFilteredImage(fullTex, VideoCreatorWrapper.m_lastTex, VideoCreatorWrapper.m_filter, new Rect(0, 0, 1, 1),
           m_size, true, (png) => { resImage = png; });
        while (resImage == null)
        {
            yield return null;
        }

        // isLast marks the end of the stream. The textures made above are released before the
        // conversion is requested.
        VideoCreatorWrapper.AddFrame(resImage, 15, true);
        Resources.UnloadUnusedAssets();
        GC.Collect();
        yield return null;

        VideoCreatorWrapper.CreateVideo();

        // The flag stays set for one more second, so a quick repeat call is still refused.
        yield return new WaitForSeconds(1);
        isCreatingVideo = false;
    }

    private static IEnumerator CreateVideo3DCoroutine(ISavedWorkData savedWork, Action<string> handler)
    {
        VideoCreatorWrapper.Init(handler);
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        tex.filterMode = FilterMode.Point;
        tex.LoadImage(savedWork.Preview);

        byte[] resImage = null;
        UnityEngine.Debug.Log("Phone Wait!!!");
        // 3D works skip loading the art and pass no full texture to the filter.
        MainManager.Instance.FreeImageSaver.GetFilteredImage(null, tex, VideoCreatorWrapper.m_filter, new Rect(0, 0, 1, 1),
            m_size, true, (png) => { resImage = png; });
        while (resImage == null)
        {
            yield return null;
        }
        VideoCreatorWrapper.AddFrame(resImage, 15, false);

        tex = new Texture2D(m_size, m_size, TextureFormat.RGB24, false);
        tex.filterMode = FilterMode.Point;
        Color[] pix = new Color[m_size * m_size];

        for (int i = 0, imax = pix.Length; i < imax; i++)
        {
            pix[i] = Color.white;
        }
        tex.SetPixels(pix);
        tex.Apply();
        resImage = tex.EncodeToPNG();
        VideoCreatorWrapper.AddFrame(resImage, 7, false);

        foreach (var png in m_frames)
        {
            VideoCreatorWrapper.AddFrame(png, 1, false);
        }

        VideoCreatorWrapper.AddFrame(m_frames[m_frames.Count - 1], 15, false);

        resImage = null;
        // Here the closing frame is made by Get3DImage from the last stored snapshot, not from
        // m_lastTex.
        MainManager.Instance.FreeImageSaver.Get3DImage(m_frames[m_frames.Count - 1], m_size,
            true, (png) => { resImage = png; });
        while (resImage == null)
        {
            UnityEngine.Debug.Log("CODEC Wait!!!");
            yield return null;
        }

        VideoCreatorWrapper.AddFrame(resImage, 15, true);
        Resources.UnloadUnusedAssets();
        GC.Collect();
        yield return null;

        VideoCreatorWrapper.CreateVideo();

        yield return new WaitForSeconds(1);
        isCreatingVideo = false;
    }    
}
