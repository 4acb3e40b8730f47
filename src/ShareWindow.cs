using System;
using System.IO;
using UnityEngine;

// After a finished picture's win screen: the work is shared as a picture, saved to the gallery or made into its
// time-lapse video and shared; closing the window leaves the colouring screen.
public class ShareWindow : BaseWindow
{
    private ISavedWorkData m_work;
    private Action m_onClose;

    protected override string WindowName
    {
        get { return null; }
    }

    public void Init(ISavedWorkData work, Action onClose)
    {
        m_work = work;
        m_onClose = onClose;
        AnalyticsManager.Instance.ShareScreenOpened();
    }

    public void ShareButtonClick()
    {
        AnalyticsManager.Instance.ShareAction("share");
        WritePicture(path => ShareWrapper.ShareImage(string.Empty, string.Empty, ShareText, path, transform.position, null));
    }

    public void SaveButtonClick()
    {
        AnalyticsManager.Instance.ShareAction("save");
        WritePicture(path => ShareWrapper.SaveIntoGallery(path, string.Empty, string.Empty, null));
    }

    public void VideoButtonClick()
    {
        AnalyticsManager.Instance.ShareAction("video");
        VideoCreatorWrapper.CreateVideo(m_work, VideoCreatorWrapper.ShareType.ShareNative,
            path => ShareWrapper.ShareVideo(string.Empty, string.Empty, ShareText, path, transform.position, null));
    }

    public override void CloseButtonClick()
    {
        AnalyticsManager.Instance.ShareAction("close");
        m_onClose.SafeInvoke();
        base.CloseButtonClick();
    }

    private static string ShareText
    {
        get { return LocalizationManager.Instance.GetString("share_app_text"); }
    }

    // The work's picture, with its filter, as a PNG in the data folder.
    private void WritePicture(Action<string> done)
    {
        var progress = new Texture2D(1, 1);
        progress.LoadImage(m_work.Preview);
        MainManager.Instance.FreeImageSaver.GetFilteredImage(null, progress, MainManager.Instance.FilterManager.GetFilter(m_work.FilterId),
            new Rect(0, 0, 1, 1), VideoCreatorWrapper.m_size, false, png =>
            {
                string path = Path.Combine(Application.persistentDataPath, m_work.Id + ".png");
                File.WriteAllBytes(path, png);
                done(path);
            });
    }
}
