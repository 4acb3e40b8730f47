/*
 * Plays the fox picture to its win and uses each button of the share window in turn, checking the
 * shared image, the gallery file, the time-lapse file, the return to the menu and the logged share
 * actions.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using ShareTool;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ShareTests : GameTest
{
    // A finished picture's win screen ends in its share window: the picture is shared and saved to the gallery, its
    // time-lapse made from the work's strokes; closing returns to the menu.
    [Fact]
    public void J21_ShareWindowAfterTheWin_SharesSavesAndMakesTheTimeLapse()
    {
        WorkbookTests.OpenFromLibrary("20251201_fox");
        // Errors logged while opening are cleared, so only the win and share steps can fail the
        // last assert.
        Debug.Errors.Clear();
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/ShareWindow") != null);
        Assert.Contains(FB.LoggedEvents, e => e.Name == "ShareScr_opened");

        PointerInput.Tap(GameObject.Find("Canvas/ShareWindow/ShareButton"));
        // The share gets a file URI; dropping its scheme gives the path of the written image.
        string shared = ShareToolNative.Shared.Single().Substring("file://".Length);
        var picture = new Texture2D(1, 1);
        picture.LoadImage(File.ReadAllBytes(shared));
        Assert.Equal(VideoCreatorWrapper.m_size, picture.width);

        PointerInput.Tap(GameObject.Find("Canvas/ShareWindow/SaveButton"));
        EngineLoop.RunSeconds(1f);
        Assert.Single(Directory.GetFiles(ShareToolNative.GalleryPath));

        PointerInput.Tap(GameObject.Find("Canvas/ShareWindow/VideoButton"));
        string video = Path.Combine(DataPath, "AndroidCapture", "video_0", "video.txt");
        // Runs frames until the time-lapse text file exists, with a limit of 100.
        EngineLoop.RunUntil(() => File.Exists(video), 100);
        Assert.Equal((int)VideoCreatorWrapper.ShareType.ShareNative, AndroidCapture.ShareType);
        // The expected count is 15 + 7 + 2 + 15 + 15, that is 54 lines.
        Assert.Equal(15 + 7 + 2 + 15 + 15, File.ReadAllLines(video).Length);
        // Two more frames pass before the video's file URI becomes the last share.
        EngineLoop.RunFrames(2);
        Assert.Equal("file://" + video, ShareToolNative.Shared.Last());

        PointerInput.Tap(GameObject.Find("Canvas/ShareWindow/CloseButton"));
        EngineLoop.RunFrames(2);
        Assert.Null(GameObject.Find("Canvas/Workbook"));
        Assert.NotNull(GameObject.Find("Canvas/MainMenu"));
        // One share_action event per tap, in the order the buttons were tapped.
        Assert.Equal(new[] { "share", "save", "video", "close" },
            FB.LoggedEvents.Where(e => e.Name == "share_action").Select(e => (string)e.Parameters["action"]));
        Assert.Contains(FB.LoggedEvents, e => e.Name == "ShareBtn_tapped");
        Assert.Contains(FB.LoggedEvents, e => e.Name == "SaveBtn_tapped");
        Assert.Empty(Debug.Errors);
    }
}
