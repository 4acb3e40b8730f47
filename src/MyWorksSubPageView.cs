/*
 * Base for the grids of saved works on the works page. It fills an image grid from saved-work
 * records, shows a "no works" or "updating" placeholder, and turns taps into actions. A short tap
 * on a loaded cell continues the work in the workbook. A click or long tap opens a large preview
 * and an action sheet to continue, restart, delete or cancel. Deletion also refreshes other main
 * menu lists through the main menu window.
 */
using UnityEngine;

public abstract class MyWorksSubPageView : ImagesView<SavedWorkInfo>, IMainMenuSubWindow
{
    /// <summary>
    /// True while the updating indicator is shown; the "no works" block then stays hidden even for
    /// an empty list.
    /// </summary>
    private bool m_updatingIsActive;
    /// <summary>
    /// Set when a workbook starts loading, so further taps on cells are ignored.
    /// </summary>
    private bool m_lock;
    [SerializeField] protected MyWorksViewElement m_prefab;

    [SerializeField] protected GameObject m_noWorksBlock;
    [SerializeField] protected GameObject m_updatingImage;

    public abstract MainMenuPage GetMenuPage();
    public abstract WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage);

    public override void Init(System.Collections.Generic.List<SavedWorkInfo> images)
    {
        base.Init(images);
        // The empty block shows only when no update is running and the list has no items; an empty
        // list during an update shows only the updating image.
        m_noWorksBlock.SetActive(!m_updatingIsActive && m_images.Count == 0);
    }

    public virtual void Init(System.Collections.Generic.List<SavedWorkInfo> images, bool isForce)
    {
        // With isForce, every existing cell is marked as holding no item (Index -1) before the
        // grid is filled again, so no cell keeps its old binding.
        if (isForce && m_elements != null)
        {
            foreach (var element in m_elements)
                if (element != null)
                    element.Index = -1;
        }

        Init(images);
    }

    public void ReInit()
    {
        // Only a view that was filled at least once reloads here; a view never initialised stays
        // empty until its page Init runs.
        if (m_images != null)
        {
            m_images = MainManager.Instance.SavedWorksList.GetSavedWorkInfos();
            Init(m_images, true);
        }
    }

    public virtual void ForceUpdateWork(string workId, string id = null)
    {
        // Nothing to update before the grid has created its cells.
        if (m_elements == null)
            return;

        // Each cell checks whether it shows the given save and refreshes only in that case.
        foreach (var element in m_elements)
        {
            ((MyWorksViewElement)element).ForceUpdateIfThis(workId, id);
        }
    }

    public void SetActiveNoWorksBlock(bool active)
    {
        m_updatingImage.SetActive(active);
        m_updatingIsActive = active;
        // A null list counts as empty, the same as a list with zero items.
        m_noWorksBlock.SetActive(!m_updatingIsActive && (m_images == null || m_images.Count == 0));
        if (m_updatingIsActive)
        {
            // With the indicator on, its first child shows only when the list already has items;
            // for an empty list the indicator appears without it.
            if (m_images != null)
                m_updatingImage.transform.GetChild(0).gameObject.SetActive(m_images.Count != 0);
            m_noWorksBlock.SetActive(false);
        }
    }

    protected override ViewableImageRenderer<SavedWorkInfo> GetPrefab()
    {
        return m_prefab;
    }

    protected override void ClickElementHandler(SavedWorkInfo image, ViewableImageRenderer<SavedWorkInfo> renderer)
    {
        SelectPreview(image, renderer);
        // Click and long tap behave the same way: first the large preview, then the action sheet.
        DrawAction(image.Id);
    }

    public override void LongTapElementHandler(SavedWorkInfo image, ViewableImageRenderer<SavedWorkInfo> renderer)
    {
        SelectPreview(image, renderer);
        DrawAction(image.Id);
    }

    public override void TapElementHandler(SavedWorkInfo image, ViewableImageRenderer<SavedWorkInfo> renderer)
    {
        // Taps on cells whose texture has not loaded yet, or made after a workbook start has
        // begun, are dropped.
        if (!renderer.Loaded || m_lock)
            return;

        LoadSavedImage(image.Id);
    }

    private void SelectPreview(SavedWorkInfo info, ViewableImageRenderer<SavedWorkInfo> preview)
    {
        // Loads the full save by id so the large preview can show it together with the cell's
        // current texture.
        ISavedWorkData savedWork = MainManager.Instance.SavedWorksList.LoadById(info.Id);
        ImageInfo imageInfo = savedWork.ImageInfo;

        m_bigPreview.Init(preview.transform as RectTransform, preview.Texture,
            false, savedWork);
    }

    private void DrawAction(string saveId)
    {
        // The sheet opens only when no workbook start is pending and a row is selected;
        // m_currentRowIndex of -1 means no row.
        if (!m_lock && m_currentRowIndex >= 0)
        {
            m_lock = true;
            ActionSheetWrapper.ShowSavedWorkActionSheet(a =>
            {
                switch (a)
                {
                    // Continue reopens the save, Restart starts the image fresh and removes this
                    // save, Delete asks for confirmation first, and Cancel only closes the
                    // preview.
                    case ActionSheetResult.Continue:
                        LoadSavedImage(saveId);
                        break;
                    case ActionSheetResult.Restart:
                        RestartAction(saveId);
                        break;
                    case ActionSheetResult.Delete:
                        DeleteAction(saveId);
                        break;
                    case ActionSheetResult.Cancel:
                        m_bigPreview.Close();
                        break;
                }
            });
            m_lock = false;
            AnalyticsManager.Instance.PictureLongTap();
        }
    }

    private void RestartAction(string saveId)
    {
        AnalyticsManager.Instance.PictureRestarted();
        // The new workbook starts before the save is deleted, because StartNewImage still loads
        // the save by id to read its image info.
        StartNewImage(saveId);
        MainManager.Instance.SavedWorksList.Delete(saveId);
    }

    private void LoadSavedImage(string saveId)
    {
        m_lock = true;
        ISavedWorkData savedWork = MainManager.Instance.SavedWorksList.LoadById(saveId);
        // These static fields record the page, image id and save id that the workbook was opened
        // from.
        MainMenu.LastPage = GetMenuPage();
        MainMenu.ImageId = savedWork.ImageInfo.Id;
        MainMenu.WorkId = savedWork.Id;
        MainManager.Instance.StartWorkbook(savedWork, ImageOpenType.Continued);
    }

    private void StartNewImage(string saveId)
    {
        ISavedWorkData savedWork = MainManager.Instance.SavedWorksList.LoadById(saveId);
        // The image info from the data manager is preferred; the copy stored in the save is used
        // when the data manager returns null for that id.
        ImageInfo imageInfo = DataManager.Instance.GetImageInfo(savedWork.ImageInfo.Id);
        if (imageInfo == null)
            imageInfo = savedWork.ImageInfo;
        if (imageInfo.CustomAccessStatus == AccessStatus.Premium && !IAPWrapper.Instance.Subscribed &&
            !AppData.UnlockedImages.Contains(imageInfo.Id))
        {
            m_lock = true;
            ISavedWorkData swd = MainManager.Instance.SavedWorksList.LoadById(saveId);
            MainManager.Instance.StartWorkbook(swd.ImageInfo, ImageOpenType.Reopened, GetMenuPage());
        }
        else
        {
            m_lock = true;
            ISavedWorkData swd = MainManager.Instance.SavedWorksList.LoadById(saveId);
            MainManager.Instance.StartWorkbook(swd.ImageInfo, ImageOpenType.Reopened, GetMenuPage());
        }
    }

    private void DeleteAction(string saveId)
    {
        // The preview closes before the confirmation dialog appears.
        m_bigPreview.Close();
        DialogToolWrapper.ShowDeleteDialog(confirmed =>
        {
            if (confirmed)
            {
                AnalyticsManager.Instance.PictureDeleted();
                ImageInfo info = MainManager.Instance.SavedWorksList.LoadById(saveId).ImageInfo;
                // A save whose image has no URL is handled as a photo: the photo is deleted by its
                // image id and the photos list is refreshed. Otherwise only this save is removed,
                // its cells are updated, and the library is refreshed. Both paths reinitialise the
                // works page.
                if (string.IsNullOrEmpty(info.Url))
                {
                    MainManager.Instance.SavedWorksList.DeletePhoto(info.Id);
                    WindowManager.Instance.GetMainMenu().PhotosReinit();
                    WindowManager.Instance.GetMainMenu().MyWorksViewReinit();
                }
                else
                {
                    MainManager.Instance.SavedWorksList.Delete(saveId);
                    WindowManager.Instance.GetMainMenu().UpdateSavedWork(saveId, saveId);
                    WindowManager.Instance.GetMainMenu().LibraryReinit();
                    WindowManager.Instance.GetMainMenu().MyWorksViewReinit();
                }
            }
        });
    }
}
