/*
 * Photos tab grid: the first cell is an entry with an empty id that opens the creation window, and
 * the rest are the user's photos. A tap continues the save returned for that photo, or starts a
 * new workbook when there is none. A click or long tap shows a large preview and an action sheet
 * whose choices depend on whether the photo has a save. Delete and clean reset the selection and
 * lock, mark all cells unbound and refill the grid from the saved photos.
 */
using System.Linq;
using UnityEngine;

public class PhotosView : ImagesView<PhotoInfo>, IMainMenuSubWindow
{
    /// <summary>
    /// Set when a workbook starts loading; cleared when the grid is rebuilt after a delete, clean
    /// or reinit.
    /// </summary>
    private bool m_lock;
    [SerializeField] private PhotosViewElement m_prefab;

    protected override string WindowName
    {
        get { return "mainMenu_createTab"; }
    }

    public override void Init(System.Collections.Generic.List<PhotoInfo> images)
    {
        // Moves the first entry with an empty id to the front, or inserts a new one there, so
        // index 0 holds the creation cell. For example, [a, "", b] becomes ["", a, b]. The list
        // passed in is changed in place.
        PhotoInfo emptyPhotoInfo = images.FirstOrDefault(a => string.IsNullOrEmpty(a.Id));
        if (emptyPhotoInfo != null)
        {
            if (images.IndexOf(emptyPhotoInfo) > 0)
            {
                images.Remove(emptyPhotoInfo);
                images.Insert(0, emptyPhotoInfo);
            }
        }
        else
        {
            // The inserted entry has an empty id and an Unknown source.
            images.Insert(0, new PhotoInfo(string.Empty, PhotoSource.Unknown));
        }

        base.Init(images);
    }

    public MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Photos;
    }

    public WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        // Photos slides in from the left only when coming from Settings, otherwise from the right.
        if (prevMenuPage == MainMenuPage.Settings)
            return WindowOpenStyle.FromLeft;
        return WindowOpenStyle.FromRight;
    }

    protected override void Awake()
    {
        base.Awake();
        if (!AppData.HintRemoveShowed)
        {
            // The removal hint appears at most once, and only after the saved photo list holds at
            // least two entries.
            if (MainManager.Instance.SavedWorksList.GetPhotos().Count >= 2)
            {
                WindowManager.Instance.ShowToast(LocalizationManager.Instance.GetString("hint_remove_title"));
                AppData.HintRemoveShowed = true;
            }
        }
    }

    protected override ViewableImageRenderer<PhotoInfo> GetPrefab()
    {
        return m_prefab;
    }

    protected override void ClickElementHandler(PhotoInfo image, ViewableImageRenderer<PhotoInfo> renderer)
    {
        // An empty id marks the creation cell; its window result starts a new workbook from the
        // created photo.
        if (string.IsNullOrEmpty(image.Id))
        {
            CreationWindow window = WindowManager.Instance.OpenCreationWindow();
            window.Init(info => { StartNewImage(info, ImageOpenType.New); });
        }
        else
        {
            // The save id returned for this image, if any, is loaded so the preview and action
            // sheet can use it; without one, savedWork stays null.
            string savedWorkId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(image.Id);
            ISavedWorkData savedWork = null;
            if (savedWorkId != null)
                savedWork = MainManager.Instance.SavedWorksList.LoadById(savedWorkId);

            SelectPreview(renderer, savedWork);
            DrawAction(image, savedWork);
        }
    }

    public override void TapElementHandler(PhotoInfo image, ViewableImageRenderer<PhotoInfo> renderer)
    {
        // Ignored until the thumbnail has loaded, or after a workbook start has begun.
        if (!renderer.Loaded || m_lock)
            return;

        if (string.IsNullOrEmpty(image.Id))
        {
            CreationWindow window = WindowManager.Instance.OpenCreationWindow();
            window.Init(info => { StartNewImage(info, ImageOpenType.New); });
        }
        else
        {
            string savedWorkId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(image.Id);
            ISavedWorkData savedWork = null;
            if (savedWorkId != null)
                savedWork = MainManager.Instance.SavedWorksList.LoadById(savedWorkId);

            // Without a save a new workbook starts from the photo; with one, that save is
            // continued.
            if (savedWork == null)
                StartNewImage(image, ImageOpenType.New);
            else
                LoadSavedImage(savedWork.Id);
        }
    }

    public override void LongTapElementHandler(PhotoInfo image, ViewableImageRenderer<PhotoInfo> renderer)
    {
        if (string.IsNullOrEmpty(image.Id))
        {
            CreationWindow window = WindowManager.Instance.OpenCreationWindow();
            window.Init(info => { StartNewImage(info, ImageOpenType.New); });
        }
        else
        {
            string savedWorkId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(image.Id);
            ISavedWorkData savedWork = null;
            if (savedWorkId != null)
                savedWork = MainManager.Instance.SavedWorksList.LoadById(savedWorkId);

            SelectPreview(renderer, savedWork);
            DrawAction(image, savedWork);
        }
    }

    private void SelectPreview(ViewableImageRenderer<PhotoInfo> preview, ISavedWorkData savedWork)
    {
        // savedWork may be null for a photo without a save.
        m_bigPreview.Init((RectTransform)preview.transform, preview.Texture, false, savedWork);
    }

    public void DrawAction(PhotoInfo photoInfo, ISavedWorkData savedWork)
    {
        // Shows nothing after a workbook start has begun or when no row is selected
        // (m_currentRowIndex of -1).
        if (!m_lock && m_currentRowIndex >= 0)
        {
            m_lock = true;
            // Without a save the sheet's Continue starts a new workbook and there is no Restart;
            // with a save, Continue resumes it and Restart is offered.
            if (savedWork == null)
            {
                ActionSheetWrapper.ShowEmptyPhotoActionSheet(a =>
                {
                    switch (a)
                    {
                        case ActionSheetResult.Continue:
                            StartNewImage(photoInfo, ImageOpenType.New);
                            break;
                        case ActionSheetResult.Delete:
                            DeleteAction(photoInfo.Id);
                            break;
                        case ActionSheetResult.Cancel:
                            m_bigPreview.Close();
                            break;
                    }
                });
            }
            else
            {
                ActionSheetWrapper.ShowSavedWorkActionSheet(a =>
                {
                    switch (a)
                    {
                        case ActionSheetResult.Continue:
                            LoadSavedImage(savedWork.Id);
                            break;
                        case ActionSheetResult.Restart:
                            RestartAction(photoInfo, photoInfo.Id);
                            break;
                        case ActionSheetResult.Delete:
                            DeleteAction(photoInfo.Id);
                            break;
                        case ActionSheetResult.Cancel:
                            m_bigPreview.Close();
                            break;
                    }
                });
            }
            AnalyticsManager.Instance.PictureLongTap();
            m_lock = false;
        }
    }

    private void RestartAction(PhotoInfo photo, string photoInfoId)
    {
        AnalyticsManager.Instance.PictureRestarted();
        // The new workbook starts before the photo's saved works are removed.
        StartNewImage(photo, ImageOpenType.New);
        MainManager.Instance.SavedWorksList.DeletePhotoSavedWork(photoInfoId);
    }

    private void LoadSavedImage(string saveId)
    {
        m_lock = true;
        ISavedWorkData savedWork = MainManager.Instance.SavedWorksList.LoadById(saveId);
        // Records Photos as the page the workbook was opened from, along with the image id and
        // save id.
        MainMenu.LastPage = MainMenuPage.Photos;
        MainMenu.ImageId = savedWork.ImageInfo.Id;
        MainMenu.WorkId = savedWork.Id;
        MainManager.Instance.StartWorkbook(savedWork, ImageOpenType.Continued);
    }

    private void StartNewImage(PhotoInfo photoInfo, ImageOpenType imageOpenType)
    {
        m_lock = true;
        // The photo id becomes the image id, and the source enum's name in lower case is passed as
        // the second argument; PhotoSource.Unknown gives "unknown".
        MainManager.Instance.StartWorkbook(
            new ImageInfo(photoInfo.Id, photoInfo.Source.ToString().ToLower()), imageOpenType,
            MainMenuPage.Photos);
    }

    public void DeleteAction(string photoId)
    {
        m_bigPreview.Close();
        DialogToolWrapper.ShowDeleteDialog(confirmed =>
        {
            if (confirmed)
            {
                AnalyticsManager.Instance.PictureDeleted();
                // After the photo is deleted, the selection is cleared, the lock is released and
                // every cell is marked unbound (Index -1) before the grid is refilled; the works
                // page is then reinitialised too.
                MainManager.Instance.SavedWorksList.DeletePhoto(photoId);
                m_currentRowIndex = -1;
                m_lock = false;
                if (m_elements != null)
                    foreach (var element in m_elements)
                        element.Index = -1;
                Init(MainManager.Instance.SavedWorksList.GetPhotos());
                WindowManager.Instance.GetMainMenu().MyWorksViewReinit();
            }
        });
    }

    public void ReInit()
    {
        // Same reset as after a deletion, without deleting anything.
        m_currentRowIndex = -1;
        m_lock = false;
        if (m_elements != null)
            foreach (var element in m_elements)
                element.Index = -1;
        Init(MainManager.Instance.SavedWorksList.GetPhotos());
    }

    public void CleanAction(string photoId)
    {
        m_bigPreview.Close();
        DialogToolWrapper.ShowDeleteDialog(confirmed =>
        {
            if (confirmed)
            {
                // Cleaning removes the photo's saved works but keeps the photo itself, then
                // rebuilds the grid.
                MainManager.Instance.SavedWorksList.DeletePhotoSavedWork(photoId);
                m_currentRowIndex = -1;
                m_lock = false;
                foreach (var element in m_elements)
                    element.Index = -1;
                Init(MainManager.Instance.SavedWorksList.GetPhotos());
            }
        });
    }

    public void ForceUpdateWork(string workId, string id = null)
    {
        // Each cell refreshes only if it shows the given save.
        if (m_elements != null)
            foreach (var element in m_elements)
            {
                ((PhotosViewElement)element).ForceUpdateIfThis(workId, id);
            }
    }
}
