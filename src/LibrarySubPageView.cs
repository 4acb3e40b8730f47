using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Shared;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class LibrarySubPageView : ImagesView<ImageInfo>, IMainMenuSubWindow
{
    protected LibraryPageView         m_libraryPageView;
    protected ImagesInfo              m_imagesInfo;
    private   bool                    m_lock = false;
    protected bool                    m_hideCompleted;
    protected bool                    m_hide3D;
    
    [SerializeField] protected LibrarySubPageViewElement m_prefab;
    [SerializeField] protected GameObject                m_newContentButton;
    [SerializeField] protected TopBannersController      m_topBanners;

    protected int m_currentIndexAfterUpdateSettings = 0;

    public int CurrentIndexAfterUpdateSettings
    {
        get { return m_currentIndexAfterUpdateSettings; }
    }

    public TopBannersController TopBanners
    {
        get { return m_topBanners; }
    }

    public abstract MainMenuPage GetMenuPage();
    public abstract WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage);

    public override void Init(List<ImageInfo> images)
    {
        base.Init(images);
        m_newContentButton.SetActive(false);
    }

    public void Init(ImagesInfo imagesInfo, bool isForce)
    {
        if (isForce && m_elements != null)
            m_elements.ForEach(el => el.Index = -1);
        Init(imagesInfo);
    }

    public virtual void Init(ImagesInfo imagesInfo, LibraryPageView libraryPageView = null)
    {
        if (libraryPageView != null)
            m_libraryPageView = libraryPageView;
        m_imagesInfo = imagesInfo;
        Init(FilterAndOrderImages(imagesInfo));
        m_hideCompleted = AppData.HideCompleted;
        m_hide3D = AppData.Hide3D;

        m_currentIndexAfterUpdateSettings = GetCurrentIndexAfterUpdateSettings();
        if (m_currentIndexAfterUpdateSettings < 0)
            m_currentIndexAfterUpdateSettings = 0;

        if (MainMenu.LastPage == GetMenuPage() || MainMenu.LastPage == MainMenuPage.None)
        {
            MainMenu.LastPage = MainMenuPage.Library;
            if (m_currentIndexAfterUpdateSettings < 2)
                m_topBanners.ShowBanners();
            else
                m_topBanners.HideBanners();
        }

        ShowIndex(m_currentIndexAfterUpdateSettings);
        UpdateContentByRow(true);
    }

    public virtual void ReInit()
    {
        if (m_imagesInfo != null)
        {
            MainMenu.CurrentImagesInfo[GetMenuPage()] = null;
            MainMenu.CurrentImageInfo = null;
            Init(m_imagesInfo, true);
            ForceUpdateWorksList();
        }
    }

    public virtual void ReInitWithSavePosition()
    {
        if (m_imagesInfo != null)
        {
            Init(m_imagesInfo, true);
            ForceUpdateWorksList();
        }
    }

    public virtual void AddNewContentIcon()
    {
        m_newContentButton.SetActive(true);
    }

    public void NewContentButtonClick()
    {
        DataManager.Instance.GetImages(false, list =>
        {
            Init(list, true);
            ShowIndex(0);
        }, false);
    }
    
    public void ForceUpdateWork(string workId, string id = null)
    {
        if (m_elements != null)
        {
            foreach (var element in m_elements)
            {
                (element as LibrarySubPageViewElement).ForceUpdateIfThis(workId, id);
            }
        }
    }

    public void ForceUpdateWorksList()
    {
        if (m_elements != null)
        {
            foreach (var element in m_elements)
            {
                (element as LibrarySubPageViewElement).ReloadContent();
            }
        }
    }
    
    public override void MoveToTop()
    {
        base.MoveToTop();

        m_topBanners.ShowBanners();
    }

    protected override void Awake()
    {
        base.Awake();
        AppData.ChangePopupState += ReInit;
        IAPWrapper.Instance.OnPurchase += OnPurchaseHandler;
    }

    protected virtual void OnEnable()
    {
        if (Inited)
        {
            if (m_hideCompleted != AppData.HideCompleted || m_hide3D != AppData.Hide3D)
            {
                Init(m_imagesInfo, true);
                ForceUpdateWorksList();
            }
        }
        else if (m_elements != null)
        {
            UpdateContentByRow(true);
        }
    }

    protected override void OnDestroy()
    {
        AppData.ChangePopupState -= ReInit;

        if (IAPWrapper.Instance != null)
            IAPWrapper.Instance.OnPurchase -= OnPurchaseHandler;
    }

    protected override ViewableImageRenderer<ImageInfo> GetPrefab()
    {
        return m_prefab;
    }

    protected virtual List<ImageInfo> FilterAndOrderImages(ImagesInfo imagesInfo)
    {
        List<ImageInfo> images = new List<ImageInfo>();
        if (!AppData.Hide3D && !AppData.HideCompleted)
        {
            images.AddRange(imagesInfo.Images);
        }
        else if (AppData.Hide3D && !AppData.HideCompleted)
        {
            images = imagesInfo.Images.FindAll((a) => !a.Is3D);
        }
        else if (!AppData.Hide3D && AppData.HideCompleted)
        {
            images = imagesInfo.Images.FindAll((a) => !MainManager.Instance.SavedWorksList.CheckSaveOfImageId(a.Id));
        }
        else if (AppData.Hide3D && AppData.HideCompleted)
        {
            images = imagesInfo.Images.FindAll((a) => !a.Is3D && !MainManager.Instance.SavedWorksList.CheckSaveOfImageId(a.Id));
        }
        return images;
    }

    protected override void ClickElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(image.Id);
        if (saveId == null)
        {
            StartNewImage(image, ImageOpenType.New);
        }
        else
        {
            LoadSavedImage(image);
        }
    }

    public override void LongTapElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        DrawAction(image, renderer);
    }

    public override void TapElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        if (!renderer.Loaded || m_lock)
            return;

        var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(image.Id);
        if (saveId == null)
        {
            StartNewImage(image, ImageOpenType.New);
        }
        else
        {
            MainManager.Instance.SavedWorksList.LoadById(saveId, null);
            LoadSavedImage(image);
        }
    }

    protected override void OnScrollRectScrolled(Vector2 pos)
    {
        base.OnScrollRectScrolled(pos);
        if (m_images.Count <= m_currentRowIndex * 2 || m_currentRowIndex < 0)
            return;
        
        MainMenu.CurrentImagesInfo[GetMenuPage()] = m_images[m_currentRowIndex * 2];
        if (GetMenuPage() == MainMenuPage.Category)
            MainMenu.CurrentImagesInfoCategory[MainMenu.CatID] = m_images[m_currentRowIndex * 2];
        MainMenu.CurrentImageInfo = m_images[m_currentRowIndex * 2];
    }

    protected void DrawAction(ImageInfo imageInfo, ViewableImageRenderer<ImageInfo> preview)
    {
        Debug.Log("draw action");
        var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(imageInfo.Id);
        if (saveId == null)
            return;
        
        MainMenu.CurrentImagesInfo[GetMenuPage()] = m_images[m_currentRowIndex * 2];
        MainMenu.CurrentImageInfo = m_images[m_currentRowIndex * 2];
        
        if (!InternetConnection.IsAvailable && !DataManager.Instance.CheckLocalAsset(imageInfo))
        {
            DialogToolWrapper.ShowNoInternetDialog();
            return;
        }
        
        if (!m_lock)
        {
            m_lock = true;
            SelectPreview(saveId, preview);

            ActionSheetWrapper.ShowSavedWorkActionSheet((ActionSheetResult result) =>
            {
                switch (result)
                {
                    case ActionSheetResult.Continue:
                        LoadSavedImage(imageInfo);
                        break;
                    case ActionSheetResult.Restart:
                        RestartAction(imageInfo, saveId);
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
        else
        {
            Debug.Log("LibrarySubPageView is locked");
        }
    }

    private void RestartAction(ImageInfo imageInfo, string saveId)
    {
        AnalyticsManager.Instance.PictureRestarted();
        MainManager.Instance.SavedWorksList.Delete(saveId);
        StartNewImage(imageInfo, ImageOpenType.New);
    }

    private void DeleteAction(string saveId)
    {
        m_bigPreview.Close();
        DialogToolWrapper.ShowDeleteDialog((confirmed) =>
        {
            if (confirmed)
            {
                AnalyticsManager.Instance.PictureDeleted();
                MainManager.Instance.SavedWorksList.Delete(saveId);
                WindowManager.Instance.GetMainMenu().MyWorksViewReinit();
                WindowManager.Instance.GetMainMenu().UpdateSavedWork(saveId, saveId);
            }
        });
    }

    protected virtual void StartNewImage(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        m_libraryPageView.ImageCounters.MarkAsSent(imageInfo.Id);
#if UNITY_IOS
        StartNewImageIOS(imageInfo, imageOpenType);
#else
        StartNewImageAndroid(imageInfo, imageOpenType);
#endif
    }

    protected virtual void StartNewImageIOS(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        if (imageInfo.CustomAccessStatus == AccessStatus.Free || IAPWrapper.Instance.Subscribed
            || AppData.UnlockedImages.Contains(imageInfo.Id))
        {
            StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
        }
        else
        {
            var abTestGroup = CalroRexPluginWrapper.Instance.GetAbTestGroup();
            if (abTestGroup == ABTestGroup.RewardedNo_ContentMedium_Old)
            {
                var window = WindowManager.Instance.OpenTrialInappsWindow(false);
                window.Init("image", () => m_bigPreview.Close(), false);
            }
            else
            {
                var window = WindowManager.Instance.OpenAbTestWindow();
                window.Init(imageInfo);
                m_bigPreview.Close();
            }

            m_lock = false;
        }
    }

    protected virtual void StartNewImageAndroid(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        if (imageInfo.CustomAccessStatus == AccessStatus.Free
            || IAPWrapper.Instance.NoAds || AppData.UnlockedImages.Contains(imageInfo.Id))
        {
            StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
        }
        else
        {
            if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.None
                || CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Old
                || CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Revealed)
            {
                StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
            }
            else
            {
                switch (CalroRexPluginWrapper.Instance.GetAbTestGroup())
                {
                    case ABTestGroup.None:
                    case ABTestGroup.RewardedNo_ContentMedium_Old:
                    case ABTestGroup.RewardedNo_ContentMedium_Revealed:
                    {
                        var window = WindowManager.Instance.OpenTrialInappsWindow(false);
                        window.Init("image", () => m_bigPreview.Close(), false);
                    }
                        break;
                    case ABTestGroup.RewardedNo_ContentMedium:
                    case ABTestGroup.RewardedNo_ContentHard:
                    {
                        var window = WindowManager.Instance.OpenTrialInappsWindow(false);
                        window.Init("image", () => m_bigPreview.Close(), false);
                    }
                        break;
                    default:
                    {
                        var window = WindowManager.Instance.OpenAbTestWindow();
                        window.Init(imageInfo);
                        m_bigPreview.Close();
                    }
                        break;
                }
            }

            m_lock = false;
        }
    }

    protected void SendFirstImageClick(ImageInfo imageInfo)
    {
        int impressions = m_libraryPageView.ImageCounters.GetImpressionsCount(imageInfo.Id);
        if (impressions >= 0)
        {
            int index = m_images.IndexOf(imageInfo) + 1;
            int rowNumber = index - m_currentRowIndex * 2;
            AnalyticsManager.Instance.SendFirstImageClick(imageInfo, impressions, rowNumber, index);
        }
    }

    protected virtual void LoadSavedImage(ImageInfo imageInfo)
    {
        m_lock = true;
        var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(imageInfo.Id);
        var data = MainManager.Instance.SavedWorksList.Load(SavedWorksList.GetPathToSave(saveId));
        
        if (data == null)
        {
            m_lock = false;
            return;
        }
        
        MainMenu.LastPage = GetMenuPage();
        MainMenu.ImageId = data.ImageInfo.Id;
        MainMenu.WorkId = data.Id;

        MainManager.Instance.StartWorkbook(data, ImageOpenType.Continued, () =>
        {
            m_lock = false;
        });
    }

    protected void InsertLocalImages(List<ImageInfo> actualImages)
    {
        DebugLogger.Log($"InsertLocalImages AppData.DateOnFirstLauch == {AppData.DateOnFirstLauch}");
        if (AppData.DateOnFirstLauch == 0)
        {
            string currentDate = DateTime.Now.ToString("yyyyMMdd");
            var date = int.Parse(currentDate);
            AppData.DateOnFirstLauch = date;
        }

        if (DataManager.Instance.LocalImagesInfo != null)
        {
            var localImages = DataManager.Instance.LocalImagesInfo;
            var insertIndex = 0;
            var cutDate = AppData.DateOnFirstLauch;
            for (int i = 0; i < actualImages.Count; i++)
            {
                string imageId = actualImages[i].Id;
                var idDate = imageId.Remove(8);
                var date = int.Parse(idDate);
                if (date <= cutDate)
                {
                    insertIndex = i;
                    break;
                }
            }
                
            for (int i = 0; i < localImages.Images.Count; i++)
            {
                ImageInfo imageInfo = actualImages.Find(x => x.Id == localImages.Images[i].Id);
                if (imageInfo != null)
                {
                    actualImages.Remove(imageInfo);
                    actualImages.Insert(insertIndex, imageInfo);
                }
            }
        }
    }

    private void SelectPreview(string saveId, ViewableImageRenderer<ImageInfo> preview)
    {
        ISavedWorkData save = null;
        if (saveId != null)
        {
            save = MainManager.Instance.SavedWorksList.LoadById(saveId, null);
        }

        m_bigPreview.Init((RectTransform)preview.transform, preview.Texture, preview.Locked, save);
    }

    private IEnumerator StartNewImageCoroutine(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        m_lock = true;
        MainManager.Instance.StartWorkbook(imageInfo, imageOpenType, GetMenuPage(), () =>
        {
            m_lock = false;
        });

        yield return null;
    }

    protected int GetCurrentIndexAfterUpdateSettings()
    {
        ImageInfo currentImage = null;
        var menuPage = GetMenuPage();
        if (GetMenuPage() == MainMenuPage.Category)
        {
            MainMenu.CurrentImagesInfoCategory.TryGetValue(MainMenu.CatID, out currentImage);
        }
        else
        {
            MainMenu.CurrentImagesInfo.TryGetValue(menuPage, out currentImage);
        }
        
        if (currentImage != null)
        {
            if (m_images.Contains(currentImage))
                return m_images.IndexOf(currentImage);
            int index = m_imagesInfo.Images.IndexOf(currentImage);
            index++;
            for (; index < m_imagesInfo.Images.Count; index++)
            {
                int newIndex = m_images.IndexOf(m_imagesInfo.Images[index]);
                if (newIndex >= 0)
                    return newIndex;
            }
        }
        return 0;
    }
    
    private void OnPurchaseHandler(bool res, SubscriptionType subscription)
    {
        if (m_elements == null)
            return;
        foreach (var element in m_elements)
        {
            (element as LibrarySubPageViewElement).ReinitLocks();
        }
    }
}
