/*
 * Fills a scrolling grid from an ImagesInfo, filtered by the hide-3D and hide-completed settings,
 * with locally generated images moved to a set position. It restores the scroll position after the
 * list changes and routes taps to continuing a save, starting an image, or a trial or test window.
 * LibraryViewElement draws one cell: it fetches the icon asynchronously, overlays a saved-work
 * preview and filter, picks lock badges per access status and test group, and reports one
 * impression once visible and loaded. Impression counters persist between the constructor and
 * OnDestroy. m_lock blocks a second open while one is running. Both classes carry Obsolete with
 * error set, so any reference fails to compile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Obsolete("Use NewView instead", true)]
public class LibraryView : ImagesView<ImageInfo>, IMainMenuSubWindow, IBaseWindow
{
    /// <summary>
    /// Keeps the OnImpressed handler from being attached again on later Init calls, which would
    /// count each impression more than once.
    /// </summary>
    private bool m_subscribed;
    /// <summary>
    /// Unfiltered source from the last Init. ReInit, OnEnable and
    /// GetCurrentIndexAfterUpdateSettings work from it.
    /// </summary>
    private ImagesInfo m_imagesInfo;
    /// <summary>
    /// True while an image is being opened or gated; DrawAction ignores taps meanwhile. It is
    /// cleared by StartWorkbook callbacks, by the gating branches, or right after the action sheet
    /// is shown.
    /// </summary>
    private bool m_lock;
    /// <summary>
    /// Settings as they were at the last Init; OnEnable compares them with AppData to decide
    /// whether to rebuild.
    /// </summary>
    private bool m_hideCompleted;
    private bool m_hide3D;
    /// <summary>
    /// Per-image impression counters, loaded in the constructor and written back in OnDestroy.
    /// </summary>
    private ImageCounters m_imageCounters;

    [SerializeField]
    private LibraryViewElement m_prefab;

    [SerializeField]
    private GameObject m_newContentButton;
    [SerializeField]
    TopBannersController m_topBanners;

    protected override string WindowName { get { return "mainMenu_libraryTab"; } }

    /// <summary>
    /// False only while ShowIndex runs, so scroll callbacks raised by programmatic scrolling can be
    /// told apart from user scrolling.
    /// </summary>
    private bool isNeedSendEvent = true;

    /// <summary>
    /// Deepest row reached so far; SendEventRow6View only reacts to rows beyond it.
    /// </summary>
    private int maxIndexForEvent = 1;

	/// <summary>
	/// A missing file or a null load result both end in a fresh ImageCounters, so m_imageCounters
	/// is never null afterwards.
	/// </summary>
	public LibraryView()
	{
		if (System.IO.File.Exists(AppPathsConfig.ImageCountersPath))
		{
			m_imageCounters = Serializer.LoadFromFile<ImageCounters>(AppPathsConfig.ImageCountersPath);
		}

		if (m_imageCounters == null)
		{
			m_imageCounters = new ImageCounters();
		}
	}

    public MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Library;
    }

    public WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        return WindowOpenStyle.FromLeft;
    }

    protected override void Awake()
    {
        base.Awake();

        IAPWrapper.Instance.OnPurchase += OnPurchaseHandler;
    }

    public void Init(ImagesInfo imagesInfo, bool isForce)
    {
        if (isForce)
        {
            if (m_elements != null)
            {
                // Every pooled element gets Index -1 before the rebuild, so none keeps the
                // position it held in the previous list.
                m_elements.ForEach((el) => { el.Index = -1; });
            }
        }

        Init(imagesInfo);
    }
    
    public void Init(ImagesInfo imagesInfo)
    {
        m_imagesInfo = imagesInfo;
        List<ImageInfo> actualImages = new List<ImageInfo>();
        
        // The four branches cover every combination of the two settings. Each builds a new list,
        // so the reordering in InsertLocalImages never touches imagesInfo.Images.
        if (!AppData.Hide3D && !AppData.HideCompleted)
        {
            actualImages.AddRange(imagesInfo.Images);
        }
        else if (AppData.Hide3D && !AppData.HideCompleted)
        {
            actualImages = imagesInfo.Images.FindAll(a => { return !a.Is3D; });
        }
        else if (!AppData.Hide3D && AppData.HideCompleted)
        {
            // Hiding completed works drops every image for which CheckSaveOfImageId reports any
            // save, whether or not that save is finished.
            actualImages = imagesInfo.Images.FindAll(a => { return !MainManager.Instance.SavedWorksList.CheckSaveOfImageId(a.Id); });
        }
        else if (AppData.Hide3D && AppData.HideCompleted)
        {
            actualImages = imagesInfo.Images.FindAll(a => { return !a.Is3D && !MainManager.Instance.SavedWorksList.CheckSaveOfImageId(a.Id); });
        }
        
        // Reordering must happen before the base Init so the grid is built in the new order; the
        // index lookup below runs after it because it searches m_images.
        InsertLocalImages(actualImages);
        Init(actualImages);
        m_hideCompleted = AppData.HideCompleted;
        m_hide3D = AppData.Hide3D;

        int index = GetCurrentIndexAfterUpdateSettings();
        if (index < 0)
        {
            index = 0;
        }

        if (MainMenu.LastPage == GetMenuPage() || MainMenu.LastPage == MainMenuPage.None)//Когда последняя страница была MainMenu.LastPage == GetMenuPage() или текущая страница - MainMenu.LastPage == MainMenuPage.None
        {
            // Banners show only when landing on the first item; coming from another page leaves
            // their state unchanged.
            if (index == 0)
            {
                m_topBanners.ShowBanners();
            }
            else
            {
                m_topBanners.HideBanners();
            }
        }
        
        ShowIndex(index);
        UpdateContentByRow(true);      
    }

    /// <summary>
    /// Does nothing before the first Init, since there is no stored source yet.
    /// </summary>
    public void ReInit()
    {
        if (m_imagesInfo != null)
        {
            Init(m_imagesInfo);
        }
    }

    private void InsertLocalImages(List<ImageInfo> actualImages)//Вставляем локально сгенерированные картинки
    {    
        if (AppData.DateOnFirstLauch == 0 || AppData.IsFirstLaunchInNewVersion)//Если поле DateOnFirstLauch не заполнено или это первый запуск в обновленной версии
        {
            // A yyyyMMdd string parsed as an int sorts in calendar order, which the numeric
            // comparison with Id prefixes below depends on.
            string currentDate = DateTime.Now.ToString("yyyyMMdd");//Берем дату
            int date = int.Parse(currentDate);
            AppData.DateOnFirstLauch = date;//И заполняем 
        }      

        if (DataManager.Instance.LocalImagesInfo != null)
        {
            ImagesInfo localImages = DataManager.Instance.LocalImagesInfo;
            int positionInJson = 0;
            int dateOnFirstLaunch = AppData.DateOnFirstLauch;

            // Each Id must begin with eight digits, or Remove or int.Parse throws. If no prefix is
            // at or below the first-launch value, positionInJson stays 0 and matches go to the
            // front.
            for (int i = 0; i < actualImages.Count; i++)//В актуальных картинках с сервера поиск индекса, где картинка старее либо равна дате первого запуска
            {
                string imageId = actualImages[i].Id;
                string date = imageId.Remove(8);
                int dateInt = int.Parse(date);
                
                if (dateInt <= dateOnFirstLaunch)
                {
                    positionInJson = i;
                    break;
                }
            }
            
            // Each match is moved to the same position, so later matches end up ahead of earlier
            // ones. With local images A then B, both after position 2, B ends at 2 and A at 3.
            for (int i = 0; i < localImages.Images.Count; i++)//Проверка на соответствие локальных и сервернных картинок
            {
                ImageInfo imageInfo = actualImages.Find(x => x.Id == localImages.Images[i].Id);
                
                if (imageInfo != null)//Если в локальном наборе картинок и серверном есть совпадения, то картинка с сервера вырезается и вставляется в новое место 
                {
                    actualImages.Remove(imageInfo);
                    actualImages.Insert(positionInJson, imageInfo);
                }
            }
        }
        
    }

    public override void Init(List<ImageInfo> images)
    {
        base.Init(images);

        if (!m_subscribed)
        {
            foreach (LibraryViewElement element in m_elements)
            {
                element.OnImpressed += MarkAsImpressed;
            }

            m_subscribed = true;
        }

        // Every Init hides the new-content icon; AddNewContentIcon shows it again until the next
        // Init.
        m_newContentButton.SetActive(false);
    }

    public void AddNewContentIcon()
    {
        m_newContentButton.SetActive(true);
    }

    public override void ShowIndex(int index)
    {
        // The flag wraps only the base call, so scroll events raised inside it see false and
        // normal scrolling sees true.
        isNeedSendEvent = false;
        base.ShowIndex(index);
        isNeedSendEvent = true;
    }

    protected override ViewableImageRenderer<ImageInfo> GetPrefab()
    {
        return m_prefab;
    }

    protected override void ClickElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        DrawAction(image, renderer);
    }

    protected override void OnScrollRectScrolled(Vector2 pos)
    {
        base.OnScrollRectScrolled(pos);

        SendEventRow6View(m_currentRowIndex);
        // The factor of two means two images per row. Row 3 stores m_images[6], the row's first
        // image, which GetCurrentIndexAfterUpdateSettings later uses to restore the position.
        MainMenu.CurrentImageInfo = m_images[m_currentRowIndex * 2];
        Debug.Log(m_currentRowIndex);
    }

    /// <summary>
    /// Only rows deeper than any seen so far update maxIndexForEvent; scrolling back up leaves it
    /// unchanged.
    /// </summary>
    private void SendEventRow6View(int index)
    {
        if (index > maxIndexForEvent)
        {
            maxIndexForEvent = index;
            if (maxIndexForEvent % 6 == 0 && isNeedSendEvent)
            {
                
            }
        }
    }

    /// <summary>
    /// Opens the large preview anchored on the tapped cell with its texture and lock state;
    /// workData stays null when there is no save id.
    /// </summary>
    private void SelectPreview(string saveId, ViewableImageRenderer<ImageInfo> preview)
    {
        ISavedWorkData workData = null;

        if (saveId != null)
        {
            workData = MainManager.Instance.SavedWorksList.LoadById(saveId);
        }

        m_bigPreview.Init(preview.transform as RectTransform, preview.Texture, preview.Locked, workData);
    }

    public void DrawAction(ImageInfo imageInfo, ViewableImageRenderer<ImageInfo> preview)
    {
        // Offline, only images whose asset is stored locally can be opened; anything else shows
        // the no-internet dialog.
        if (!InternetConnection.IsAvailable && !DataManager.Instance.CheckLocalAsset(imageInfo))
            DialogToolWrapper.ShowNoInternetDialog();
        else if (!m_lock)
        {
            m_lock = true;
            string saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(imageInfo.Id);

            // With no save the image starts fresh and the start path clears the lock. Otherwise
            // the preview and action sheet appear, and the lock is released as soon as the sheet
            // is shown, before the user picks.
            if (saveId == null)
            {
                StartNewImage(imageInfo, ImageOpenType.New);
            }
            else
            {
                SelectPreview(saveId, preview);
                
                ActionSheetWrapper.ShowImagePreviewActionSheet((a) =>
                {
                    switch (a)
                    {
                        // Continue resumes the latest save, New reopens the image as Reopened, and
                        // Cancel only closes the preview.
                        case ActionSheetResult.Continue:
                            LoadSavedImage(imageInfo);
                            break;
                        case ActionSheetResult.New:
                            StartNewImage(imageInfo, ImageOpenType.Reopened);
                            break;
                        case ActionSheetResult.Cancel:
                            m_bigPreview.Close();
                            break;
                    }
                });

                m_lock = false;
            }
        }
        else
        {
            Debug.Log("Library is locked");
        }
    }

    public void StartNewImage(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        // Always goes through the Android variant on every platform.
        StartNewImageAndroid(imageInfo, imageOpenType);
    }

    public void StartNewImageIOS(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {

        // Here an image is open to free access, a subscription or an unlock. The click is reported
        // only for images that open.
        if (imageInfo.CustomAccessStatus == AccessStatus.Free || IAPWrapper.Instance.Subscribed
        || AppData.UnlockedImages.Contains(imageInfo.Id))
        {
            SendFirstImageClick(imageInfo);
            StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
        }
        else
        {
            ABTestGroup group = CalroRexPluginWrapper.Instance.GetAbTestGroup();
            if (group == ABTestGroup.RewardedNo_ContentMedium_Old)
            {
                var abTestWindow = WindowManager.Instance.OpenTrialInappsWindow(false);
                abTestWindow.Init("image", () =>
                {
                    m_bigPreview.Close();//И на любой результат закрываем окно
                },false,false,false);
            }
            else
            {
                AbTestWindow abTestWindow = WindowManager.Instance.OpenAbTestWindow();
                abTestWindow.Init(imageInfo);
                m_bigPreview.Close();
            }

            m_lock = false;
        }
    }

    /// <summary>
    /// The click is reported before the access check, so locked images are counted too.
    /// </summary>
    public void StartNewImageAndroid(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        SendFirstImageClick(imageInfo);

        // Here NoAds counts as access, not a subscription as in the iOS variant.
        if (imageInfo.CustomAccessStatus == AccessStatus.Free || IAPWrapper.Instance.NoAds
            || AppData.UnlockedImages.Contains(imageInfo.Id))
        {
            StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
        }
        else
        {
            // These three groups open the image even when it is locked.
            if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.None || //Если тестовая группа не присвоена
                CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Old ||//Или присвоена Rewarded Фаза 2 сплита (Старый) - No_ContentMedium_Old
                CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Revealed)//Или присвоена Rewarded Фаза 2 сплита - No_ContentMedium_Revealed
            {
                StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
            }
            else
            {
                // Only groups other than the three above reach here. Medium and Hard get the trial
                // window; any other group gets the test window and the preview closes at once.
                ABTestGroup group = CalroRexPluginWrapper.Instance.GetAbTestGroup();
                switch (group)
                {
                    case ABTestGroup.None:
                    case ABTestGroup.RewardedNo_ContentMedium_Old:
                    case ABTestGroup.RewardedNo_ContentMedium_Revealed:
                        {
                            var abTestWindow = WindowManager.Instance.OpenTrialInappsWindow(false);
                            abTestWindow.Init("image", () =>
                            {
                                m_bigPreview.Close();
                            }, false, false, false);
                          break;
                        }
                    case ABTestGroup.RewardedNo_ContentMedium:
                    case ABTestGroup.RewardedNo_ContentHard:
                        {
                            var abTestWindow = WindowManager.Instance.OpenTrialInappsWindow(false);
                            abTestWindow.Init("image", () =>
                            {
                                m_bigPreview.Close();
                            }, false, false, false);
                            break;
                        }
                    default:
                        AbTestWindow window = WindowManager.Instance.OpenAbTestWindow();
                        window.Init(imageInfo);
                        m_bigPreview.Close();
                        break;
                }
            }

            // Gated paths release the lock here; paths that open an image leave it to the
            // StartWorkbook callback.
            m_lock = false;
        }
    }

    /// <summary>
    /// Takes the lock, names Library as the page to return to, and releases the lock only when
    /// StartWorkbook calls back; the coroutine yields once after the call.
    /// </summary>
    private IEnumerator StartNewImageCoroutine(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        m_lock = true;
        Debug.Log("LibraryView.StartWorkbook");
        MainManager.Instance.StartWorkbook(imageInfo, imageOpenType, MainMenuPage.Library, () =>
        {
            m_lock = false;
        });
        yield return null;
    }

    private void SendFirstImageClick(ImageInfo imageInfo)
    {
        int impressionsCount = m_imageCounters.GetImpressionsCount(imageInfo.Id);

        // Reports only when the counter is zero or more, then marks the Id as sent. Example: an
        // image at m_images[7] while row 2 is current gives actualIndex 8 and inListIndex 8 − 4 =
        // 4.
        if (impressionsCount >= 0)
        {
            int actualIndex = m_images.IndexOf(imageInfo) + 1;
            int inListIndex = actualIndex - m_currentRowIndex * 2;

            AnalyticsManager.Instance.SendFirstImageClick(imageInfo, impressionsCount, inListIndex, actualIndex);
            m_imageCounters.MarkAsSent(imageInfo.Id);
        }
    }

    public void LoadSavedImage(ImageInfo imageInfo)
    {
        m_lock = true;
        // Always resumes the newest save of the image. LastPage, ImageId and WorkId are recorded
        // in MainMenu before the workbook starts.
        string saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(imageInfo.Id);
        ISavedWorkData data = MainManager.Instance.SavedWorksList.Load(SavedWorksList.GetPathToSave(saveId));
        MainMenu.LastPage = MainMenuPage.Library;
        MainMenu.ImageId = data.ImageInfo.Id;
        MainMenu.WorkId = data.Id;
        MainManager.Instance.StartWorkbook(data, ImageOpenType.Continued, () =>
        {
            m_lock = false;
        });
    }

    private int GetCurrentIndexAfterUpdateSettings()
    {
        // Restores a position only when returning to Library with a remembered image; any other
        // case returns 0.
        if (MainMenu.CurrentImageInfo != null && MainMenu.LastPage == MainMenuPage.Library)
        {
            if (m_images.Contains(MainMenu.CurrentImageInfo))
            {
                return m_images.IndexOf(MainMenu.CurrentImageInfo);
            }
            else
            {
                // The remembered image was filtered out, so the scan walks forward in the
                // unfiltered list to the next image that survived. With full list A,B,C,D,
                // filtered A,D and B remembered, C is skipped and D gives 1. If the image is
                // absent from the full list, IndexOf gives -1 and the increment starts the scan at
                // 0.
                int index = m_imagesInfo.Images.IndexOf(MainMenu.CurrentImageInfo);
                index++;
                for (; index < m_imagesInfo.Images.Count; index++)
                {
                    int findIndex = m_images.IndexOf(m_imagesInfo.Images[index]);
                    if (findIndex >= 0)
                    {
                        return findIndex;
                    }
                }
            }
        }

        return 0;
    }

    private void OnPurchaseHandler(bool res, SubscriptionType subscription)
    {
        // Ignores the purchase result and type and recomputes locks on every cell. The cast relies
        // on every element coming from the LibraryViewElement prefab.
        foreach (ViewableImageRenderer<ImageInfo> element in m_elements)
        {
            (element as LibraryViewElement).ReinitLocks();
        }
    }

    /// <summary>
    /// Заполняет статистику просмотров
    /// </summary>
    public void MarkAsImpressed(ImageInfo imageInfo)
    {
        m_imageCounters.NewImpression(imageInfo.Id);
    }

    /// <summary>
    /// Обновить контент, вызывается при нажатии на иконку New Content
    /// </summary>
    public void NewContentButtonClick()
    {
        DataManager.Instance.GetImages(false, list =>
        {
            // Init already scrolls to a restored index; ShowIndex(0) then sends the grid back to
            // the top.
            Init(list, true);
            ShowIndex(0);
        });
    }

    /// <summary>
    /// Актуализирует иконки
    /// </summary>
    public void ForceUpdateWork(string workId, string id = null)
    {
        // Each cell compares workId with its own save id, so only cells showing that work redraw.
        if (m_elements != null)
        {
            foreach (ViewableImageRenderer<ImageInfo> element in m_elements)
            {
                (element as LibraryViewElement).ForceUpdateIfThis(workId, id);
            }
        }
    }

    public void ForceUpdateWorksList()
    {
        // Forces every cell to fetch its icon and save preview again, for example after the filter
        // settings change.
        if (m_elements != null)
        {
            foreach (ViewableImageRenderer<ImageInfo> element in m_elements)
            {
                (element as LibraryViewElement).ReloadContent();
            }
        }
    }

    protected override void OnDestroy()
    {
        // Unsubscribes from the long-lived purchase event and writes the counters that were
        // gathered.
        IAPWrapper.Instance.OnPurchase -= OnPurchaseHandler;
        Serializer.SaveToFile(AppPathsConfig.ImageCountersPath, m_imageCounters, false);
    }    

    private void OnEnable()
    {
        if (Inited)
        {
            // A settings change made while the tab was hidden triggers a forced rebuild and a
            // reload of every cell.
            if (m_hideCompleted != AppData.HideCompleted || m_hide3D != AppData.Hide3D)
            {
                Init(m_imagesInfo, true);
                ForceUpdateWorksList();
            }
        }
        else if (m_elements != null)
        {
            // Not yet initialised but with cells present, only the visible rows are refreshed.
            UpdateContentByRow(true);
        }
    }
}




[Obsolete("Use NewViewElement instead", true)]
public class LibraryViewElement : ViewableImageRenderer<ImageInfo>
{
    /// <summary>
    /// Raised once per Init from Update when the cell first counts as seen; LibraryView subscribes
    /// MarkAsImpressed.
    /// </summary>
    public Action<ImageInfo> OnImpressed;
    [SerializeField]
    protected RawImage m_image;
    [SerializeField]
    protected RawImage m_filterImage;
    [SerializeField]
    private GameObject m_locked;
    [SerializeField]
    private GameObject m_adLocked;
    [SerializeField]
	private GameObject m_adLocked_mozaic;
	[SerializeField]
	private GameObject m_adLocked_mozaic_other_group;
    [SerializeField]
    private GameObject m_adLocked_icon;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private GameObject m_completedMark;
    [SerializeField]
    private GameObject m_3dMark;
    /// <summary>
    /// Set while an icon request is in flight, so LoadContentInternal does not start a second one.
    /// </summary>
    private bool m_loadIcon;
    /// <summary>
    /// Set once an icon or save preview is applied; Loaded exposes it and impressions wait for it.
    /// </summary>
    private bool m_loadedIcon;
    private bool m_materialsInited;
    /// <summary>
    /// Newest save id looked up at load time; ForceUpdateIfThis and OnEnable compare against it.
    /// </summary>
    private string m_saveId;
    /// <summary>
    /// Prevents a second impression until the next Init.
    /// </summary>
    private bool m_counted;
    /// <summary>
    /// Records a change that arrived while the cell was disabled, so OnEnable reloads.
    /// </summary>
    private bool m_needReload;

    public override bool Loaded { get { return m_loadedIcon; } }

    /// <summary>
    /// Only the m_adLocked badge counts here; the trial-group m_locked badge does not.
    /// </summary>
    public override bool Locked { get { return m_adLocked.activeSelf; } }

    /// <summary>
    /// Returns null when the shown texture is not a Texture2D.
    /// </summary>
    public override Texture2D Texture { get { return m_image.texture != null ? m_image.texture as Texture2D : null; } }


    private void Awake()
    {
        DebugController.Instance.OnEnableDebugTexts += OnEnableDebugTextsHandler;

        AppData.UnlockedImagesChanged += ReinitLocks;
        InitMaterials();
    }

    /// <summary>
    /// Each cell gets its own material copies, so SetTexture and mainTextureScale below do not
    /// change the shared material. The flag keeps Awake and Init from cloning twice.
    /// </summary>
    private void InitMaterials()
    {
        if (!m_materialsInited)
        {
            m_filterImage.material = new Material(m_filterImage.material);
            m_image.material = new Material(m_image.material);
            m_materialsInited = true;
        }
    }

    public override void Init(ImageInfo imageInfo)
    {
        // Stops any pending coroutines from the previous image so they cannot write into a cell
        // that now shows another one.
        StopAllCoroutines();

        base.Init(imageInfo);

        // The cell destroys its old icon and any preview texture on each Init; a texture handed
        // out elsewhere must not be used after that.
        if (m_image.texture != null)
        {
            Destroy(m_image.texture);
        }
        
        InitMaterials();

        Texture resTex = m_image.material.GetTexture("_ResTex");
        if (resTex != null)
        {
            Destroy(resTex);
            m_image.material.SetTexture("_ResTex", null);
        }

        if (m_title != null)
        {
            m_title.text = imageInfo.Id;
            m_title.gameObject.SetActive(DebugController.Instance.EnableDebugTexts);
        }

        // Clearing these flags lets LoadContentInternal fetch again and lets the next view count
        // as a new impression.
        m_image.texture = null;
        m_loadIcon = false;
        m_loadedIcon = false;
        m_counted = false;
        m_completedMark.SetActive(false);
        m_3dMark.SetActive(imageInfo.Is3D);
    }

    private void Update()
    {
        if (!m_counted)
        {
            RectTransform thisTransform = transform as RectTransform;
            // Adds the parent's offset to get a position in the viewport. Example: pos.y −100 with
            // height 200 in a 600-high viewport gives −300 > −600, so the cell's bottom is inside
            // and it counts once loaded.
            Vector2 pos = thisTransform.anchoredPosition + (thisTransform.parent as RectTransform).anchoredPosition;

            if (pos.y < 0)
            {
                if (pos.y - thisTransform.sizeDelta.y > -(thisTransform.parent.parent as RectTransform).rect.height)
                {
                    if (Loaded)
                    {
                        m_counted = true;
                        OnImpressed.Invoke(m_viewableInfo);
                    }
                }
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
    }

    public void ReloadContent()
    {
        // Has no effect while a request is already in flight, since m_loadIcon still blocks
        // LoadContentInternal.
        m_loadedIcon = false;
        LoadContentInternal();
    }

    protected override void LoadContentInternal()
    {
        if (!m_loadedIcon && m_viewableInfo != null)
        {
            if (!m_loadIcon)
            {
                m_loadIcon = true;
                m_imageWaiter.SetActive(true);
                ReinitLocks();
                m_saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(m_viewableInfo.Id);
                // A 3D image with a save skips the icon fetch and shows the save preview straight
                // away.
                if (m_viewableInfo.Is3D && m_saveId != null)
                {
                    m_imageWaiter.SetActive(false);
                    m_image.gameObject.SetActive(true);
                    StartCoroutine(LoadSaveCoroutine());
                    m_loadIcon = false;
                    return;
                }
                DataManager.Instance.GetImageAsset(m_viewableInfo, (loaded, id, tex) =>
                {
                    if (loaded && this != null && isActiveAndEnabled)
                    {
                        try
                        {
                            // The cell was re-initialised for another image before this download
                            // finished, so the texture is ignored.
                            if (m_viewableInfo.Id != id)
                            {
                                Debug.Log("ImagePreview: m_imageInfo.Id != id  " + m_viewableInfo.Id + " " + id);
                                return;
                            }

                            m_loadedIcon = true;

                            m_image.texture = tex;
                            m_imageWaiter.SetActive(false);

                            m_image.gameObject.SetActive(true);

                            if (m_saveId != null)
                            {
                                StartCoroutine(LoadSaveCoroutine());
                            }
                            else
                            {
                                m_filterImage.enabled = false;
                                m_image.uvRect = new Rect(0, 0, 1, 1);
                                m_filterImage.uvRect = m_image.uvRect;
                            }
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.Log(e.Message);
                        }

                    }

                    // Runs on every outcome, including failure or a disabled cell, so a later call
                    // can request again.
                    m_loadIcon = false;
                });
                // A 3D image without a save reaches here and also requests its 3D asset.
                if (m_viewableInfo.Is3D)
                {
                    DataManager.Instance.GetImageAsset3D(m_viewableInfo);
                }
            }
        }
        else
        {
            // Already loaded, so only the image object is shown again.
            m_image.gameObject.SetActive(true);
        }
    }

    private IEnumerator LoadSaveCoroutine()
    {
        // Waits a single frame if inactive, then continues either way.
        if (!isActiveAndEnabled)
        {
            yield return null;
        }

        // LoadImage resizes this 1×1 texture to the preview's size. Point filtering keeps 3D
        // previews sharp at the pixel level.
        Texture2D resTex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        resTex.filterMode = m_viewableInfo.Is3D ? FilterMode.Point : FilterMode.Bilinear;

        if (m_saveId != null)
        {
            m_imageWaiter.SetActive(true);
            m_3dMark.SetActive(false);
            ISavedWorkData swd = MainManager.Instance.SavedWorksList.LoadById(m_saveId, (save) =>
            {
                // The this != null check covers a cell destroyed before the save loaded.
                if (save != null && this != null)
                {
                    m_imageWaiter.SetActive(false);
                    m_3dMark.SetActive(save.ImageInfo.Is3D);
                    resTex.LoadImage(save.Preview);
                    m_image.material.SetTexture("_ResTex", resTex);
                    m_completedMark.SetActive(save.Completed);

                    Texture2D filter = MainManager.Instance.FilterManager.GetFilter(save.FilterId);
                    if (filter != null)
                    {
                        // Scaling by the preview's pixel size repeats the filter texture once per
                        // preview pixel.
                        m_filterImage.material.mainTextureScale = new Vector2(resTex.width, resTex.height);
                        m_filterImage.texture = filter;
                        m_filterImage.enabled = true;
                    }
                    else
                    {
                        m_filterImage.enabled = false;
                    }

                    m_loadedIcon = true;
                }
                else
                {
                    // Reached when the save is missing or the cell was destroyed; the unused
                    // preview texture is freed.
                    Destroy(resTex);
                }

                // With no save, the cell falls back to the plain icon with no filter and the
                // original 3D mark.
                if (save == null)
                {
                    m_imageWaiter.SetActive(false);
                    m_3dMark.SetActive(m_viewableInfo.Is3D);
                    m_filterImage.enabled = false;
                    m_image.uvRect = new Rect(0, 0, 1, 1);
                    m_filterImage.uvRect = m_image.uvRect;
                }
            });
        }
    }

    public void ReinitLocks()
    {
        if (m_viewableInfo == null)
            return;

        // Paying users see no lock badge of any kind.
        if (IAPWrapper.Instance.NoAds || IAPWrapper.Instance.Subscribed)
        {
            m_adLocked_mozaic.SetActive(false);//Для группы С (Rewarded No_Content Medium)
            m_adLocked.SetActive(false);//Для группы B (Rewarded No_Content Soft)
            m_adLocked_mozaic_other_group.SetActive(false);//Для группы C (Rewarded No_Content Medium/Hard)
            m_locked.SetActive(false);
        }

        else if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.None ||
            CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Old)//Старый сплит
        {
            {
                // Old groups use AccessStatus and only the ad badge; the trial branch below uses
                // CustomAccessStatus, as LibraryView's gating does.
                m_adLocked.SetActive(!(m_viewableInfo.AccessStatus == AccessStatus.Free ||
                IAPWrapper.Instance.Subscribed ||
                AppData.UnlockedImages.Contains(m_viewableInfo.Id)));
            }
        }
        else if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Revealed)//Новый раскрывающий сплит
        {
            m_adLocked.SetActive(!(m_viewableInfo.AccessStatus == AccessStatus.Free ||
                IAPWrapper.Instance.Subscribed ||
                AppData.UnlockedImages.Contains(m_viewableInfo.Id)));

            // The mosaic is only cleared here, never turned on.
            if (!m_adLocked.activeInHierarchy)
            {
                m_adLocked_mozaic.SetActive(false);
            }
        }
        else//Новый сплит ТРИАЛЫ
        {

            // Trial groups use m_locked and the other-group mosaic instead of m_adLocked, so
            // Locked stays whatever it was before.
            bool locked = !(m_viewableInfo.CustomAccessStatus == AccessStatus.Free ||
                IAPWrapper.Instance.Subscribed ||
                AppData.UnlockedImages.Contains(m_viewableInfo.Id));

            m_locked.SetActive(locked);

            m_adLocked_mozaic_other_group.SetActive(locked);
        }
    }

    public override void ShowWaiter()
    {
        // Stopping by name before starting restarts the delay instead of running two at once; a
        // name-based stop only affects coroutines started by name.
        StopCoroutine("ShowWaiterDelay");
        StartCoroutine("ShowWaiterDelay");
    }

    /// <summary>
    /// Вызывает перерисовку иконки если изменилась работа с тегом saveId
    /// </summary>
    /// <param name="saveId">Тег работы, если работа удалена этот тег надо принудительно выставить в null</param>
    public void ForceUpdateIfThis(string saveId, string id)
    {
        if (m_saveId == saveId)
        {
            // A reload happens only if the cell had drawn something. After Init clears it, the
            // cell reloads now if active, or OnEnable reloads it later.
            bool needReload = m_image.texture != null || m_image.material.GetTexture("_ResTex") != null;
            Init(m_viewableInfo);
            if (needReload)
            {
                if (isActiveAndEnabled)
                {
                    LoadContentInternal();
                }
                else
                {
                    m_needReload = true;
                }                
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // && binds tighter than ||, so a pending reload bypasses the info and save-id checks.
        if (m_viewableInfo != null && m_saveId != null || m_needReload)
        {
            string saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(m_viewableInfo.Id);
            // Redraws when the newest save changed while the cell was disabled, or when a reload
            // was deferred.
            if (m_saveId != saveId || m_needReload)
            {
                bool needReload = m_image.texture != null || m_image.material.GetTexture("_ResTex") != null;
                Init(m_viewableInfo);
                if (needReload || m_needReload)
                {
                    LoadContentInternal();
                }
            }
        }
        // Cleared on every enable, whether or not a reload ran.
        m_needReload = false;
    }

    private void OnEnableDebugTextsHandler(bool show)
    {
        if (m_title != null)
        {
            m_title.gameObject.SetActive(show);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes from both long-lived events so a destroyed cell is not called back.
        DebugController.Instance.OnEnableDebugTexts -= OnEnableDebugTextsHandler;
        AppData.UnlockedImagesChanged -= ReinitLocks;
    }
}
