/*
 * Shows the daily pictures tab: a today panel with a banner at the top and, below it, a stack of
 * month blocks filled with pooled elements. Init fetches the images and groups them by month. It
 * then builds or reinitializes one block per month, leaving out today's image, and loads today's
 * picture before queuing layout. Layout is deferred and stacks the blocks newest first under the
 * today panel. Taps and long taps are gated by m_lock and lead to opening a work or to an action
 * sheet for a saved work. Today's texture and a colored version decoded from its save are kept for
 * the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers;
using Assets.Scripts.UI.Generators;
using InMobi;
using Stores.Requests;
using UnityEngine;

/// <summary>
/// Builds on ImagesView&lt;ImageInfo&gt;, using its m_elements, m_grid, m_scrollRect and
/// m_bigPreview. The IMainMenuSubWindow members report the Daily page and the slide direction.
/// </summary>
public class DailyView : ImagesView<ImageInfo>, IMainMenuSubWindow
{
    [SerializeField]
    private MainMenu m_mainMenu;

    [SerializeField]
    private RectTransform m_startToday;

    [SerializeField]
    private RectTransform m_todayContainer;

    [SerializeField]
    private GameObject m_toadyPanel;

    /// <summary>
    /// Clone of the daily banner placed in m_todayContainer by ReinitTodayPanel. It is null when no
    /// banner is shown, and DestroyTodayBanner resets it.
    /// </summary>
    private TopBannerDaily m_bannerDaily;

    [SerializeField]
    private GameObject m_whitePlane;

    [SerializeField]
    private DailyViewMonthBlock m_monthBlockPrefab;

    [SerializeField]
    private DailyViewElement m_elementPrefab;

    /// <summary>
    /// True while an image is being opened or the action sheet is being set up. Taps and DrawAction
    /// return early while it is set, and the StartWorkbook callbacks clear it.
    /// </summary>
    private bool m_lock;

    /// <summary>
    /// Makes Init add the internet and library-updated subscriptions only on its first call.
    /// </summary>
    private bool m_subscribed;

    /// <summary>
    /// Daily images grouped by their Month value, taken from the latest GetImages callback in Init.
    /// It is null until that callback first runs. PrepareTodayPicture and TryFindColoredPic search
    /// only its first group.
    /// </summary>
    private IEnumerable<IGrouping<DateTime, DailyImageInfo>> m_groupsByDate;

    /// <summary>
    /// One block per month key. It is kept across Init calls, so a later Init reinitializes
    /// existing blocks instead of cloning new ones.
    /// </summary>
    private Dictionary<DateTime, DailyViewMonthBlock> m_monthBlocks = new Dictionary<DateTime, DailyViewMonthBlock>();

    private Texture2D m_todayPic;

    /// <summary>
    /// Colored version of today's picture, decoded from the preview bytes of its save. It is null
    /// when no save id is found.
    /// </summary>
    private Texture2D m_todayPicColored;

    private DailyImageInfo m_todayImageInfo;

    /// <summary>
    /// Window name to show.
    /// </summary>
    protected override string WindowName
    {
        get
        {
            return "mainMenu_dailyTab";
        }
    }

    /// <summary>
    /// False until the first month block exists. An empty image list leaves it false, and so do
    /// months that hold only today's image.
    /// </summary>
    public override bool Inited
    {
        get
        {
            return m_monthBlocks.Count > 0;
        }
    }

    public Texture2D TodayPic
    {
        get { return m_todayPic; }
    }

    public Texture2D TodayPicColored
    {
        get { return m_todayPicColored; }
    }

    public string TodayPicId
    {
        get { return m_todayImageInfo == null ? null : m_todayImageInfo.Id; }
    }

    public MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Daily;
    }

    /// <summary>
    /// Slides in from the left when coming from Settings, Photos or MyWorks. From any other page it
    /// slides in from the right.
    /// </summary>
    public WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        if (prevMenuPage == MainMenuPage.Settings
            || prevMenuPage == MainMenuPage.Photos
            || prevMenuPage == MainMenuPage.MyWorks)
        {
            return WindowOpenStyle.FromLeft;
        }

        return WindowOpenStyle.FromRight;
    }
    /// <summary>
    /// Banner and work-deleted events are subscribed here and removed in OnDestroy. Internet and
    /// library events are only subscribed once Init runs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        DataManager.Instance.OnBannersLoaded += DataManagerOnBannersLoaded;
        DataManager.Instance.OnBannersDisposed += OnBannersDisposed;
        MainManager.Instance.SavedWorksList.OnWorkDeleted += SavedWorksListOnOnWorkDeleted;

        ReinitTodayPanel();
    }

    /// <summary>
    /// Reruns Init only while today's picture has not been loaded.
    /// </summary>
    private void LibraryUpdatedHandler()
    {
        if (TodayPic == null)
        {
            Init();
        }
    }

    /// <summary>
    /// Retries today's picture when the network becomes reachable and no picture is loaded yet. A
    /// NotReachable status is ignored.
    /// </summary>
    private void InternetStatusChanged(NetworkReachability status)
    {
        if (TodayPic == null && status != NetworkReachability.NotReachable)
        {
            PrepareTodayPicture();
        }
    }


    /// <summary>
    /// Clears the base view with an empty list, then asks DataManager for the images. All block
    /// building happens in the callback.
    /// </summary>
    public void Init()
    {
        Init(new List<ImageInfo>());

        DataManager.Instance.GetImages(false, (list) =>
        {
            m_groupsByDate = list.DailyImages.GroupBy(a => a.Month);

            foreach (var group in m_groupsByDate)
            {
                bool isCurrentMonth = DateTime.Today.Year == group.Key.Year && DateTime.Today.Month == group.Key.Month;
                List<DailyImageInfo> monthImages = group.ToList();
                // Today's image is removed from its month because it belongs to the today panel. A
                // month left empty is skipped; for example, on the first of a month whose only
                // image is today's, that month gets no block.
                DailyImageInfo todayImage = monthImages.FirstOrDefault(a => a.DateTime == DateTime.Today);
                if (todayImage != null)
                {
                    monthImages.Remove(todayImage);
                }

                if (monthImages.Count == 0)
                {
                    continue;
                }

                if (!m_monthBlocks.ContainsKey(group.Key))
                {
                    // The clone is placed under the prefab's parent and activated. Its
                    // OnSizeChanged event triggers a full relayout.
                    var block = Instantiate(m_monthBlockPrefab, m_monthBlockPrefab.transform.parent);
                    block.Init(group.Key, monthImages, m_grid.transform, GetFreeDailyViewElement, isCurrentMonth);
                    block.gameObject.SetActive(true);
                    block.OnSizeChanged += ResizeAll;
                    m_monthBlocks.Add(group.Key, block);
                }
                else
                {
                    m_monthBlocks[group.Key].Init(group.Key, monthImages, m_grid.transform, GetFreeDailyViewElement, isCurrentMonth);
                }
            }

            // The order matters: m_groupsByDate is set just above, so today's picture can be
            // found. Layout is queued next, and then the block of the remembered image is
            // unfolded.
            PrepareTodayPicture();
            ResizeAll();
            ShowCurrentImage();
        });

        if (!m_subscribed)
        {
            m_subscribed = true;
            InternetReachabilityController.Instance.SubscribeToInternetStatusChange(InternetStatusChanged);
            DataManager.Instance.OnLibraryUpdated += LibraryUpdatedHandler;
        }
    }

    /// <summary>
    /// Destroys the colored texture when today's work is deleted. Afterwards TodayPicColored
    /// compares equal to null under Unity's object comparison.
    /// </summary>
    private void SavedWorksListOnOnWorkDeleted(ImageInfo imageInfo)
    {
        if (imageInfo.Id == TodayPicId)
        {
            Destroy(m_todayPicColored);
        }
    }

    /// <summary>
    /// Looks up the image last chosen on the Daily page in MainMenu.CurrentImagesInfo and unfolds
    /// its month block. Nothing happens for a non-daily image or for a month that has no block.
    /// </summary>
    private void ShowCurrentImage()
    {
        ImageInfo imageInfo = null;
        MainMenu.CurrentImagesInfo.TryGetValue(GetMenuPage(), out imageInfo);
        if (imageInfo != null && imageInfo is DailyImageInfo)
        {
            DailyImageInfo dailyImage = (DailyImageInfo)imageInfo;
            if (m_monthBlocks.ContainsKey(dailyImage.Month))
            {
                m_monthBlocks[dailyImage.Month].ChangeFoldState(DailyViewMonthBlock.FoldState.Unfolded);
                ResizeAll();
            }
        }
    }

    /// <summary>
    /// Pool lookup that prefers the first Free element, then the first Hidden one, and otherwise
    /// generates a new one. Every element is cast to DailyViewElement, so the pool must hold only
    /// that type.
    /// </summary>
    public DailyViewElement GetFreeDailyViewElement()
    {
        ViewableImageRenderer<ImageInfo> el = m_elements.FirstOrDefault(a => ((DailyViewElement)a).State == DailyViewElement.BusynessState.Free);
        if (el == null)
        {
            el = m_elements.FirstOrDefault(a => ((DailyViewElement)a).State == DailyViewElement.BusynessState.Hidden);
        }

        if (el == null)
        {
            el = GenerateElement();
        }

        return (DailyViewElement)el;
    }

    /// <summary>
    /// Passes a null renderer, so TapElementHandler skips its loaded check and only m_lock can stop
    /// the tap.
    /// </summary>
    public void OpenTodayPicture()
    {
        TapElementHandler(m_todayImageInfo, null);
    }

    /// <summary>
    /// Uses the texture overload, so the big preview can open from the today area with m_todayPic.
    /// </summary>
    public void LongTapTodayPicture()
    {
        LongTapElementHandler(m_todayImageInfo, null, m_todayPic);
    }

    public bool IsTodayPictureExist()
    {
        return m_todayPic != null && m_todayImageInfo != null;
    }

    /// <summary>
    /// Hands both ids to every pooled element. It does nothing while m_elements is null.
    /// </summary>
    public void ForceUpdateWork(string saveId, string id)
    {
        if (m_elements != null)
        {
            foreach (var element in m_elements)
            {
                ((DailyViewElement)element).ForceUpdateIfThis(saveId, id);
            }
        }
    }

    /// <summary>
    /// Layout runs 0.1 seconds later through Invoke. Each call queues its own ResizeAllInternal.
    /// </summary>
    public void ResizeAll()
    {
        Invoke("ResizeAllInternal", .1f);
    }

    /// <summary>
    /// Fixes the today panel at 510 high and counts it only while it is active, then stacks the
    /// blocks newest month first. For example, with an active panel and blocks of 800 and 600, the
    /// blocks sit at -510 and -1310 and the content is 1910 high.
    /// </summary>
    private void ResizeAllInternal()
    {
        Vector2 oldContentSize = m_scrollRect.content.sizeDelta;
        float contentHeight = 0;

        RectTransform todayRect = m_toadyPanel.GetComponent<RectTransform>();
        todayRect.sizeDelta = new Vector2(todayRect.sizeDelta.x, 510);
        contentHeight = m_toadyPanel.activeSelf ? todayRect.sizeDelta.y : 0;
        var sorted = m_monthBlocks.Keys.OrderByDescending(a => a).ToList();
        for (int i = 0; i < sorted.Count; i++)
        {
            m_monthBlocks[sorted[i]].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -contentHeight);
            contentHeight += m_monthBlocks[sorted[i]].Size;
        }

        // Only the height changes; the width is kept.
        m_scrollRect.content.sizeDelta = new Vector2(oldContentSize.x, contentHeight);

        UpdateContentByRow();

    }

    /// <summary>
    /// Returns pretab of subview
    /// </summary>
    /// <returns>Prefab</returns>
    protected override ViewableImageRenderer<ImageInfo> GetPrefab()
    {
        return m_elementPrefab;
    }

    /// <summary>
    /// Handler of click at image element.
    /// Redirect to show or hide action.
    /// </summary>
    /// <param name="image">ImageInfo</param>
    /// <param name="renderer">elements renderer</param>
    protected override void ClickElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        MainMenu.CurrentImagesInfo[GetMenuPage()] = image;
        MainMenu.CurrentImageInfo = image;
        DrawAction(image, renderer);
    }

    /// <summary>
    /// Without a texture this takes the click path that records the current image. With a texture
    /// it goes straight to DrawAction and records nothing.
    /// </summary>
    protected void ClickElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer, Texture2D tex)
    {
        if (tex == null)
        {
            ClickElementHandler(image, renderer);
            return;
        }
        DrawAction(image, renderer, tex);
    }

    /// <summary>
    /// Long click handler.
    /// </summary>
    /// <param name="image">image info</param>
    /// <param name="renderer">image renderer</param>
    public override void LongTapElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        DrawAction(image, renderer);
    }

    public void LongTapElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer, Texture2D tex)
    {
        DrawAction(image, renderer, tex);
    }

    /// <summary>
    /// Click action.
    /// </summary>
    public override void TapElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        // && binds tighter than ||, so this returns when a renderer exists but has not loaded, or
        // whenever the view is locked.
        if (renderer != null && !renderer.Loaded || m_lock)
        {
            return;
        }
        MainMenu.CurrentImagesInfo[GetMenuPage()] = image;

        // An existing save id means the work is continued; otherwise the image starts fresh.
        string saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(image.Id);
        if (saveId == null)
        {
            StartNewImage(image, ImageOpenType.New);
        }
        else
        {
            LoadSavedImage(image);
        }
    }

    /// <summary>
    /// Concrete action with selected image.
    /// </summary>
    /// <param name="imageInfo">Selected image library item</param>
    /// <param name="preview">image preview</param>
    public void DrawAction(ImageInfo imageInfo, ViewableImageRenderer<ImageInfo> preview, Texture2D tex = null)
    {
        // Offline use is allowed only when the asset is stored locally. An image without a save id
        // from LastSaveOfImageIdWithCompleted returns silently, so no sheet is shown for it.
        if (!InternetConnection.IsAvailable && !DataManager.Instance.CheckLocalAsset(imageInfo))
        {
            DialogToolWrapper.ShowNoInternetDialog();
            return;
        }

        if (m_lock)
        {
            Debug.Log("Library is locked");
            return;
        }

        var lastWorkId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(imageInfo.Id);
        if (lastWorkId == null)
        {
            return;
        }

        m_lock = true;

        // The preview opens before the sheet. It opens from the renderer when there is one, or a
        // frame later from the today area.
        SelectPreview(lastWorkId, preview, tex);

        // Continue loads the save, Restart deletes it and starts again, Delete asks for
        // confirmation, and Cancel closes the big preview.
        ActionSheetWrapper.ShowSavedWorkActionSheet((a) =>
        {
            switch (a)
            {
                case ActionSheetResult.Continue:
                {
                    LoadSavedImage(imageInfo);
                }
                break;
                case ActionSheetResult.Restart:
                {
                    RestartAction(imageInfo, lastWorkId);
                }
                break;
                case ActionSheetResult.Delete:
                {
                    DeleteAction(lastWorkId);
                    break;
                }
                case ActionSheetResult.Cancel:
                {
                    m_bigPreview.Close();
                    break;
                }
            }
        });
        m_lock = false;
        AnalyticsManager.Instance.PictureLongTap();
    }

    /// <summary>
    /// Deletes the given save, then opens the image as new.
    /// </summary>
    private void RestartAction(ImageInfo imageInfo, string saveId)
    {
        AnalyticsManager.Instance.PictureRestarted();
        MainManager.Instance.SavedWorksList.Delete(saveId);
        StartNewImage(imageInfo, ImageOpenType.New);
    }

    /// <summary>
    /// Closes the preview before the dialog. Only on confirmation is the save deleted and the My
    /// Works view refreshed, with saveId passed as both ids to UpdateSavedWork.
    /// </summary>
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

    /// <summary>
    /// Start new image title.
    /// </summary>
    /// <param name="imageInfo">Image info</param>
    public void StartNewImage(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        // Records the Daily page and the image id on MainMenu, then runs the coroutine on
        // CoroutineController rather than on this component.
        MainMenu.LastPage = MainMenuPage.Daily;
        MainMenu.ImageId = imageInfo.Id;
        CoroutineController.Instance.StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
    }

    /// <summary>
    /// Stays locked until StartWorkbook calls back. The single yield only makes this method a
    /// coroutine.
    /// </summary>
    private IEnumerator StartNewImageCoroutine(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        m_lock = true;
        MainManager.Instance.StartWorkbook(imageInfo, imageOpenType, MainMenuPage.Daily, () =>
        {
            m_lock = false;
        });

        yield return null;
    }

    /// <summary>
    /// Ignores force and refreshes the children of every month block.
    /// </summary>
    protected override void UpdateContentByRow(bool force = false)
    {
        if(m_monthBlocks != null)
        {
            var keys = m_monthBlocks.Keys.ToList();
            for(int i = 0; i < keys.Count; i++)
            {
                m_monthBlocks[keys[i]].UpdateChilds();
            }
        }
    }

    /// <summary>
    /// Locks, then loads the save found by LastSaveOfImageIdWithCompleted through its path. It
    /// records the page, image and work ids on MainMenu and unlocks when StartWorkbook calls back.
    /// </summary>
    public void LoadSavedImage(ImageInfo imageInfo)
    {
        m_lock = true;

        string saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(imageInfo.Id);

        ISavedWorkData savedWork = MainManager.Instance.SavedWorksList.Load(SavedWorksList.GetPathToSave(saveId));
        MainMenu.LastPage = MainMenuPage.Daily;
        MainMenu.ImageId = savedWork.ImageInfo.Id;
        MainMenu.WorkId = savedWork.Id;
        MainManager.Instance.StartWorkbook(savedWork, ImageOpenType.Continued, () =>
        {
            m_lock = false;
        });
    }


    /// <summary>
    /// savedWork stays null when saveId is null. With a renderer the big preview opens now from its
    /// rect, texture and lock state; otherwise it opens through SelectPreviewDeferred.
    /// </summary>
    private void SelectPreview(string saveId, ViewableImageRenderer<ImageInfo> preview, Texture2D tex)
    {
        ISavedWorkData savedWork = null;
        if (saveId != null)
        {
            savedWork = MainManager.Instance.SavedWorksList.LoadById(saveId);
        }
        if (preview != null)
        {
            m_bigPreview.Init(preview.transform.GetComponent<RectTransform>(), preview.Texture, preview.Locked, savedWork);
        }
        else
        {            
            CoroutineController.Instance.StartCoroutine(SelectPreviewDeferred(savedWork, preview, tex));
        }
    }

    private IEnumerator SelectPreviewDeferred(ISavedWorkData savedWork,ViewableImageRenderer<ImageInfo> preview, Texture2D tex)
    {
        yield return null;
        if (preview != null)
        {
            m_bigPreview.Init(preview.transform.GetComponent<RectTransform>(), preview.Texture, preview.Locked, savedWork);
        }
        else
        {
            // Without a renderer the preview opens from m_startToday with the given texture and is
            // shown as unlocked.
            m_bigPreview.Init(m_startToday, tex, false, savedWork);
        }
    }

    /// <summary>
    /// Searches only the first group of m_groupsByDate for an image dated today. If none is found,
    /// it clears both textures, notifies the main menu, hides the panel and calls GetImages with
    /// true and no callback.
    /// </summary>
    public void PrepareTodayPicture()
    {
        var group = m_groupsByDate.FirstOrDefault();
        if (group == null)
        {
            return;
        }

        var today = DateTime.Today;

        var imageInfo = group.FirstOrDefault(info => info.DateTime == today);

        if (imageInfo == null)
        {
            m_todayPic = null;
            m_todayPicColored = null;
            m_mainMenu.OnTodayPicLoaded.SafeInvoke();
            HideTodayPanel();
            DataManager.Instance.GetImages(true, null);
            return;
        }

        // The asset loads asynchronously. The texture and info are stored on every callback, but
        // the colored picture, the notification and the banner refresh run only when no picture
        // was held before or today's image id changed.
        DataManager.Instance.GetImageAsset(imageInfo, (loaded, id, tex) =>
        {
            bool needToInvoke = m_todayImageInfo == null || m_todayPic == null || m_todayImageInfo.Id != imageInfo.Id;

            m_todayPic = tex;
            m_todayImageInfo = imageInfo;

            if (!needToInvoke)
            {
                return;
            }

            var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(imageInfo.Id);

            if (!string.IsNullOrEmpty(saveId))
            {
                var savedWork = MainManager.Instance.SavedWorksList.LoadById(saveId);
                if (savedWork != null)
                {
                    Destroy(m_todayPicColored);
                    // Starts as a 1x1 texture that LoadImage resizes to the decoded preview. The
                    // previous colored texture is destroyed first.
                    m_todayPicColored = new Texture2D(1, 1, TextureFormat.RGB24, false) { filterMode = FilterMode.Point };
                    m_todayPicColored.LoadImage(savedWork.Preview);
                }
            }
            else
            {
                m_todayPicColored = null;
            }

            m_mainMenu.OnTodayPicLoaded.SafeInvoke();
            ReinitTodayPanel();
        });
    }

    /// <summary>
    /// Uses the same lookup as PrepareTodayPicture but only rebuilds the colored picture from the
    /// save. It then notifies the main menu without reloading the base texture or the banner.
    /// </summary>
    public void TryFindColoredPic()
    {
        var group = m_groupsByDate.FirstOrDefault();
        if (group == null)
        {
            return;
        }

        var today = DateTime.Today;

        var imageInfo = group.FirstOrDefault(info => info.DateTime == today);

        if (imageInfo == null)
        {
            return;
        }

        var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(imageInfo.Id);

        if (!string.IsNullOrEmpty(saveId))
        {
            var savedWork = MainManager.Instance.SavedWorksList.LoadById(saveId);
            if (savedWork != null)
            {
                Destroy(m_todayPicColored);
                m_todayPicColored = new Texture2D(1, 1, TextureFormat.RGB24, false) { filterMode = FilterMode.Point };
                m_todayPicColored.LoadImage(savedWork.Preview);
            }
        }
        else
        {
            m_todayPicColored = null;
        }

        m_mainMenu.OnTodayPicLoaded.SafeInvoke();
    }

    /// <summary>
    /// Keeps a banner that still needs showing; otherwise it destroys it and requests banners. The
    /// callback checks this against null because the view may be destroyed by then. The wide daily
    /// banner is preferred, and only an active TopBannerDailyForDailyTab is cloned; anything else
    /// hides the panel.
    /// </summary>
    private void ReinitTodayPanel()
    {
        if (m_bannerDaily != null && m_bannerDaily.IsNeedToShow)
        {
            return;
        }

        if (m_bannerDaily != null && !m_bannerDaily.IsNeedToShow)
        {
            DestroyTodayBanner();
        }

        DataManager.Instance.GetBanners((isUpdated, banners) =>
        {
            if (this == null || m_todayContainer == null)
            {
                return;
            }

            if (banners == null)
            {
                HideTodayPanel();
                return;
            }

            var banner = banners.FirstOrDefault(candidate => candidate != null && candidate.BannerType == TopBannerTypes.DailyForDailyTabWide);
            if (banner == null)
            {
                banner = banners.FirstOrDefault(candidate => candidate != null && candidate.BannerType == TopBannerTypes.DailyForDailyTab);  
            }

            var dailyBanner = banner as TopBannerDailyForDailyTab;
            if (dailyBanner == null || !dailyBanner.IsActiveDaily)
            {
                HideTodayPanel();
                return;
            }

            DestroyTodayBanner();

            m_bannerDaily = Instantiate(dailyBanner, m_todayContainer);
            ShowTodayPanel();
        });
    }

    /// <summary>
    /// Newly loaded banners always replace the current one.
    /// </summary>
    private void DataManagerOnBannersLoaded()
    {
        DestroyTodayBanner();
        ReinitTodayPanel();
    }

    private void OnBannersDisposed()
    {
        DestroyTodayBanner();
    }

    /// <summary>
    /// The white plane returns whenever the banner is removed, and ShowTodayPanel hides it again.
    /// </summary>
    private void DestroyTodayBanner()
    {
        if (m_bannerDaily != null)
        {
            Destroy(m_bannerDaily.gameObject);
        }

        m_bannerDaily = null;
        m_whitePlane.SetActive(true);
    }

    private void ShowTodayPanel()
    {
        m_toadyPanel.SetActive(true);
        m_whitePlane.SetActive(false);
        ResizeAll();
    }

    /// <summary>
    /// Layout is queued only when the panel object still exists.
    /// </summary>
    private void HideTodayPanel()
    {
        if (m_toadyPanel != null)
        {
            m_toadyPanel.SetActive(false);
            ResizeAll();
        }
    }

    /// <summary>
    /// Layout is queued every time the view is enabled.
    /// </summary>
    protected void OnEnable()
    {
        ResizeAll();
    }

    /// <summary>
    /// Removes the subscriptions added by Init, but only if Init added them.
    /// </summary>
    public void Unsubscribe()
    {
        if (m_subscribed)
        {
            InternetReachabilityController.Instance.UnsubscribeFromInternetStatusChange(InternetStatusChanged);
            DataManager.Instance.OnLibraryUpdated -= LibraryUpdatedHandler;
        }
    }

    /// <summary>
    /// The instance checks allow teardown when the managers are already gone.
    /// </summary>
    protected override void OnDestroy()
    {
        if (DataManager.Instance != null)
            DataManager.Instance.OnBannersLoaded -= DataManagerOnBannersLoaded;

        if (DataManager.Instance != null)
            DataManager.Instance.OnBannersDisposed -= OnBannersDisposed;

        if (MainManager.Instance != null)
            MainManager.Instance.SavedWorksList.OnWorkDeleted -= SavedWorksListOnOnWorkDeleted;

        base.OnDestroy();
    }
}
