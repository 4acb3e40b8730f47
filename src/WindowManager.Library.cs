/*
 * The three builders share one pattern. Create makes the window, SceneLoader adds translated
 * buttons wired to the window's handlers, PlaceButton centres each at a fixed y, and Open shows
 * it. OpenHintWindow also builds a 600x600 mozaic node holding six reference points and four
 * 300x300 image tiles, plus a clickable switcher, and passes them to the window through chained
 * Set calls. It calls window.Init only after Open and returns the window itself rather than Open's
 * result.
 */
using UnityEngine;
using UnityEngine.UI;

// The library's popups: the paywall, the A/B offer for a locked picture and the "hide coloured pictures" setting.
public partial class WindowManager
{
    public TrialInappsWindow OpenTrialInappsWindow(bool fast)
    {
        var window = Create<TrialInappsWindow>("TrialInappsWindow");
        PlaceButton(SceneLoader.TranslatedButton("SubscribeButton", window.transform, "subscribe", window.SubscribeButtonClick), -300f);
        // When fast is true, the paywall opens in place with WindowOpenStyle.None; otherwise it
        // slides in from the bottom.
        return Open(window, true, fast ? WindowOpenStyle.None : WindowOpenStyle.FromBottom);
    }

    public AbTestWindow OpenAbTestWindow()
    {
        var window = Create<AbTestWindow>("AbTestWindow");
        // At 150 and -150, with PlaceButton's 200 height, the video and subscribe buttons leave a
        // 100 gap between them.
        PlaceButton(SceneLoader.TranslatedButton("VideoButton", window.transform, "watch_video", window.WatchVideoButtonClick), 150f);
        PlaceButton(SceneLoader.TranslatedButton("SubscribeButton", window.transform, "subscribe", window.SubscribeButtonClick), -150f);
        return Open(window, true);
    }

    // The setting's picture: in the "on" layout the coloured tiles ("...Enable") are slid out, up and to the left.
    public HintWindow OpenHintWindow()
    {
        var window = Create<HintWindow>("HintWindow");
        RectTransform mozaic = SceneLoader.Node("Mozaic", window.transform, new Vector2(600f, 600f), new Vector2(0f, 300f));
        Transform topPos = SceneLoader.Node("TopPos", mozaic, Vector2.zero, new Vector2(0f, 150f));
        Transform bottomPos = SceneLoader.Node("BottomPos", mozaic, Vector2.zero, new Vector2(0f, -150f));
        // The rest points are half a tile (150) above and below the mozaic's centre. The outer
        // points lie 300 further up or down, or 450 to the side. The two ...Enable tiles start
        // exactly on TopTopPos and BottomLeftPos.
        window.Set("mozaic_top_pos", topPos).Set("mozaic_bottom_pos", bottomPos)
            .Set("mozaic_top_top_pos", SceneLoader.Node("TopTopPos", mozaic, Vector2.zero, new Vector2(0f, 450f)))
            .Set("mozaic_top_right_pos", SceneLoader.Node("TopRightPos", mozaic, Vector2.zero, new Vector2(450f, 150f)))
            .Set("mozaic_bottom_bottom_pos", SceneLoader.Node("BottomBottomPos", mozaic, Vector2.zero, new Vector2(0f, -450f)))
            .Set("mozaic_bottom_left_pos", SceneLoader.Node("BottomLeftPos", mozaic, Vector2.zero, new Vector2(-450f, -150f)))
            .Set("mozaic_right_top", Tile("RightTop", mozaic, new Vector2(0f, 150f)))
            .Set("mozaic_right_top_enable", Tile("RightTopEnable", mozaic, new Vector2(0f, 450f)))
            .Set("mozaic_left_bottom", Tile("LeftBottom", mozaic, new Vector2(0f, -150f)))
            .Set("mozaic_left_bottom_enable", Tile("LeftBottomEnable", mozaic, new Vector2(-450f, -150f)));

        // Adding a Button to the switcher routes its clicks to window.OnClickSwitcher.
        Switcher switcher = SceneLoader.Switcher(window.transform, new Vector2(0f, -300f));
        switcher.gameObject.AddComponent<Button>().onClick.AddListener(window.OnClickSwitcher);
        PlaceButton(SceneLoader.TranslatedButton("MoreButton", window.transform, "more", window.ClickButtonMore), -500f);
        window.Set("switcher", switcher);
        // Init runs only after Open and after every Set above have run.
        Open(window);
        window.Init();
        return window;
    }

    /// <summary>
    /// Makes a 300x300 node named name under parent at position and adds an Image so it is drawn;
    /// two such tiles span one 600 side of the mozaic.
    /// </summary>
    private static Transform Tile(string name, Transform parent, Vector2 position)
    {
        RectTransform tile = SceneLoader.Node(name, parent, new Vector2(300f, 300f), position);
        tile.gameObject.AddComponent<Image>();
        return tile;
    }
}
