using System.IO;
using ShareTool;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ShareTests : GameTest
{
    [Fact]
    public void J21_TimeLapseOfTheWorkReachesTheEncoder_ImageSharedSavedToGalleryCopied()
    {
        WorkbookTests.OpenFromLibrary("20251201_fox");
        Debug.Errors.Clear();
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/MainMenu") != null);
        SavedWorksList works = MainManager.Instance.SavedWorksList;
        ISavedWorkData work = works.LoadById(works.LastSaveOfImageIdWithCompleted("20251201_fox"));

        string video = null;
        VideoCreatorWrapper.CreateVideo(work, VideoCreatorWrapper.ShareType.SaveToDisk, path => video = path);
        EngineLoop.RunUntil(() => video != null, 100);
        string[] frames = File.ReadAllLines(video);
        Assert.Equal(15 + 7 + 2 + 15 + 15, frames.Length);
        string first = Path.Combine(Path.GetDirectoryName(video), frames[0]);
        var picture = new Texture2D(1, 1);
        picture.LoadImage(File.ReadAllBytes(first));
        Assert.Equal(VideoCreatorWrapper.m_size, picture.width);

        bool? saved = null;
        ShareWrapper.SaveIntoGallery(first, "fox", "", ok => saved = ok);
        EngineLoop.RunSeconds(1f);
        Assert.True(saved);
        Assert.Single(Directory.GetFiles(ShareToolNative.GalleryPath));

        string sheet = null;
        ShareWrapper.ShareImage("", "fox", "", first, Vector3.zero, (ok, app) => sheet = app);
        ShareWrapper.ShareApp();
        ShareWrapper.CopyToClipboard("fox");
        EngineLoop.Post(() => GameObject.Find("ShareWrapper").SendMessage("ShareImageCallback", "mail"));
        EngineLoop.RunFrames(2);
        Assert.Equal(new[] { "file://" + first, LocalizationManager.Instance.GetString("share_app_text") }, ShareToolNative.Shared);
        Assert.Equal("mail", sheet);
        Assert.Equal("fox", ShareToolNative.Clipboard);
        Assert.Empty(Debug.Errors);
    }
}
