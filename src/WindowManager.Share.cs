using System;

// The share window that a finished picture's win screen opens, made as its prefab would be.
public partial class WindowManager
{
    public ShareWindow OpenShareWindow(ISavedWorkData work, Action onClose)
    {
        var window = Create<ShareWindow>("ShareWindow");
        PlaceButton(SceneLoader.TranslatedButton("ShareButton", window.transform, "share_picture", window.ShareButtonClick), 250f);
        PlaceButton(SceneLoader.TranslatedButton("SaveButton", window.transform, "share_save", window.SaveButtonClick), 0f);
        PlaceButton(SceneLoader.TranslatedButton("VideoButton", window.transform, "share_video", window.VideoButtonClick), -250f);
        Open(window);
        window.Init(work, onClose);
        return window;
    }
}
