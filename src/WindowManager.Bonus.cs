using UnityEngine;

// The popup that tells the user a deep link unlocked a bonus pack or picture and leads to the Bonus tab.
public partial class WindowManager
{
    // A manager whose scene went without OnDestroy (the host's reset) stays subscribed; it opens nothing.
    private void OnNewBonusOpened(string pack, string pictureId)
    {
        if (this != null)
        {
            OpenUnlockBonusWindow(pack, pictureId);
        }
    }

    // The unlock event sends "" for a pack without a picture; the window takes null for that.
    public UnlockBonusWindow OpenUnlockBonusWindow(string pack, string pictureId)
    {
        var window = Create<UnlockBonusWindow>("UnlockBonusWindow");
        window.Set("m_text", SceneLoader.Label("Text", window.transform, string.Empty));
        PlaceButton(SceneLoader.TranslatedButton("GoToLibraryButton", window.transform, "ok", window.GoToLibraryButtonClick), -300f);
        Open(window);
        window.Init(pack, string.IsNullOrEmpty(pictureId) ? null : pictureId);
        return window;
    }

    private void OnDestroy()
    {
        NotificationsAndDeepLinksReceiver.OnNewBonusOpened -= OnNewBonusOpened;
    }
}
