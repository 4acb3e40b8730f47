using System;
using System.IO;
using ElicitIce;
using UnityEngine;

// Makes a new photo to colour: the device's picker gives a picture from the album or the camera; it is
// copied into the data folder as a new photo, kept in the photo list and handed to the caller.
public class CreationWindow : BaseWindow
{
    private Action<PhotoInfo> m_onCreated;
    private PhotoSource m_source;

    protected override string WindowName
    {
        get { return "createWindow"; }
    }

    public void Init(Action<PhotoInfo> onCreated)
    {
        m_onCreated = onCreated;
    }

    public void AlbumButtonClick()
    {
        Pick(PhotoSource.Album);
    }

    public void CameraButtonClick()
    {
        Pick(PhotoSource.Camera);
    }

    private void Pick(PhotoSource source)
    {
        AudioManager.Instance.PlayClick();
        m_source = source;
        ImageResultFunc onPicked = OnImagePicked;
        ImagePicker.Open(source == PhotoSource.Camera, onPicked.Invoke);
    }

    // An empty path is a cancelled pick; a file that is no picture is refused. The window stays open
    // for another try in both cases.
    private void OnImagePicked(string pathToImg)
    {
        if (this == null || string.IsNullOrEmpty(pathToImg) || !File.Exists(pathToImg))
        {
            return;
        }
        byte[] bytes = File.ReadAllBytes(pathToImg);
        var check = new Texture2D(2, 2);
        bool isImage = check.LoadImage(bytes);
        Destroy(check);
        if (!isImage)
        {
            Debug.LogWarning("CreationWindow: not a picture: " + pathToImg);
            return;
        }

        // The photo's picture lives where the cloud sync and the picture loader look for it.
        var photo = new PhotoInfo(Guid.NewGuid().ToString("N"), m_source);
        File.WriteAllBytes(AppPathsConfig.DownloadsPath + photo.Id + ".ast", bytes);
        SavedWorksList savedWorks = MainManager.Instance.SavedWorksList;
        savedWorks.PhotoList.Add(photo);
        savedWorks.SavePhotos(false);
        WindowManager.Instance.CloseMe(this);
        m_onCreated.SafeInvoke(photo);
    }
}
