using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The share window that a finished picture's win screen opens, made as its prefab would be.
public partial class WindowManager
{
    public ShareWindow OpenShareWindow(ISavedWorkData work, Action onClose)
    {
        var window = Create<ShareWindow>("ShareWindow");
        TranslatedButton("ShareButton", window.transform, "share_picture", window.ShareButtonClick, 250f);
        TranslatedButton("SaveButton", window.transform, "share_save", window.SaveButtonClick, 0f);
        TranslatedButton("VideoButton", window.transform, "share_video", window.VideoButtonClick, -250f);
        Open(window);
        window.Init(work, onClose);
        return window;
    }

    // A button of a fixed size at height y over the window's centre; its label is a key of the language table.
    private static Button TranslatedButton(string name, Transform parent, string key, UnityAction onClick, float y)
    {
        Button button = SceneLoader.Button(name, parent, key, onClick);
        var rect = (RectTransform)button.transform;
        rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = new Vector2(700f, 180f);
        rect.anchoredPosition = new Vector2(0f, y);
        button.transform.Find("Text").gameObject.AddComponent<TranslatableText>();
        return button;
    }
}
