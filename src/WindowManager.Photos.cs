/*
 * Builds CreationWindow with album and camera buttons at 150 and -150. PlaceButton, used by every
 * WindowManager builder here, gives a button a centred 700x200 rect at a chosen y.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class WindowManager
{
    public CreationWindow OpenCreationWindow()
    {
        var window = Create<CreationWindow>("CreationWindow");
        PlaceButton(SceneLoader.TranslatedButton("AlbumButton", window.transform, "album", window.AlbumButtonClick), 150f);
        PlaceButton(SceneLoader.TranslatedButton("CameraButton", window.transform, "camera", window.CameraButtonClick), -150f);
        return Open(window);
    }

    private static void PlaceButton(Button button, float y)
    {
        var rect = (RectTransform)button.transform;
        // With both anchors at the parent's centre, sizeDelta is the button's full size and
        // anchoredPosition is an offset from that centre, so y = -150 places the pivot 150 below
        // it.
        rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = new Vector2(700f, 200f);
        rect.anchoredPosition = new Vector2(0f, y);
    }
}
