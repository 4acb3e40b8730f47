/*
 * Runs the main menu's tab bar. Static properties carry the chosen page, image, work and category
 * across instances. Each tab click either swaps the current sub-page through SwitchPage, which
 * fast-closes the previous one, or goes through OpenPage. OpenPage sets ButtonsBlocked until the
 * opening page raises OnStartOpen. The MenuPage setter keeps the tab highlights in step with the
 * page. Awake subscribes to support-count, cloud-settings and library-update events, and OnDestroy
 * removes them. Init must run before the tabs, because it sets the current page and the block
 * plane.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu: the bottom tabs (Library, Daily, My Works, Create, Settings), the page each opens, and the state
/// that the pages share. Buttons stay blocked while a page opens.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public static MainMenuPage LastPage { get; set; }
    /// <summary>
    /// Static, so these values outlive any one MainMenu and are shared by every page.
    /// </summary>
    public static Dictionary<MainMenuPage, ImageInfo> CurrentImagesInfo = new Dictionary<MainMenuPage, ImageInfo>();
    public static Dictionary<int, ImageInfo> CurrentImagesInfoCategory = new Dictionary<int, ImageInfo>();
    public static ImageInfo CurrentImageInfo { get; set; }
    public static string ImageId { get; set; }
    public static string WorkId { get; set; }
    public static int CatID { get; set; } = -1;
    public static float CatScroll { get; set; }

    public Action OnTodayPicLoaded;

    [SerializeField] private Canvas m_canvas;
    [SerializeField] private LibraryPageView m_libraryPage;
    [SerializeField] private DailyView m_dailyView;
    [SerializeField] private MyWorksPageView m_myWorksPage;
    [SerializeField] private PhotosView m_photosView;
    [SerializeField] private LibraryTabButton m_libraryTab;
    [SerializeField] private LibraryTabButton m_dailyTab;
    [SerializeField] private LibraryTabButton m_myWorksTab;
    [SerializeField] private LibraryTabButton m_createTab;
    [SerializeField] private SettingsView m_settingsView;
    [SerializeField] private LibraryTabButton m_settingsTab;
    [SerializeField] private GameObject m_blockPlane;
    [SerializeField] private GameObject m_updatingImage;
    [SerializeField] private Text m_supportBadge;

    private MainMenuPage m_menuPage;
    private bool m_inited;
    /// <summary>
    /// Null until Init; SwitchPage allows for that.
    /// </summary>
    private IMainMenuSubWindow m_currentPage;

    public MainMenuPage MenuPage
    {
        get { return m_menuPage; }
        set
        {
            m_menuPage = value;
            // The Library tab stays lit for any of the five library sub-pages, and the My Works
            // tab for both MyWorks and InProgress.
            m_libraryTab.SetHighlighted(IsLibraryPage(value));
            m_dailyTab.SetHighlighted(value == MainMenuPage.Daily);
            m_myWorksTab.SetHighlighted(value == MainMenuPage.MyWorks || value == MainMenuPage.InProgress);
            m_createTab.SetHighlighted(value == MainMenuPage.Photos);
            m_settingsTab.SetHighlighted(value == MainMenuPage.Settings);
        }
    }

    /// <summary>
    /// Set by OpenPage and cleared only when the Daily, Photos or Settings view raises OnStartOpen.
    /// The Library and My Works tabs check it but never set it.
    /// </summary>
    public bool ButtonsBlocked { get; set; }

    public Texture TodayPic
    {
        get { return m_dailyView.TodayPic; }
    }

    public Texture TodayPicColored
    {
        get { return m_dailyView.TodayPicColored; }
    }

    public string TodayPicId
    {
        get { return m_dailyView.TodayPicId; }
    }

    private static bool IsLibraryPage(MainMenuPage page)
    {
        // These five pages all live inside the library page view.
        return page == MainMenuPage.Library || page == MainMenuPage.Popular || page == MainMenuPage.Bonus
            || page == MainMenuPage.Join || page == MainMenuPage.Category;
    }

    private void Awake()
    {
        // Only these three views report the start of their opening, which is what unblocks the
        // buttons.
        m_dailyView.OnStartOpen += () => OnPageStartOpen(m_dailyView);
        m_photosView.OnStartOpen += () => OnPageStartOpen(m_photosView);
        m_settingsView.OnStartOpen += () => OnPageStartOpen(m_settingsView);
        ZenDeskWrapper.OnCountChanged += OnSupportCountChanged;
        ICloudConnector.Instance.OnGetSettings += OnCloudSettings;
        DataManager.Instance.OnLibraryUpdated += OnLibraryUpdated;
    }

    private void OnDestroy()
    {
        ZenDeskWrapper.OnCountChanged -= OnSupportCountChanged;
        ICloudConnector.Instance.OnGetSettings -= OnCloudSettings;
        DataManager.Instance.OnLibraryUpdated -= OnLibraryUpdated;
    }

    // A forced read found the catalogue changed: the library's views offer the new content.
    private void OnLibraryUpdated()
    {
        // The fresh image list goes straight to the library page's UpdateLibrary.
        DataManager.Instance.GetImages(false, m_libraryPage.UpdateLibrary);
    }

    // Settings merged from the cloud: the bonus packs they open show on the Bonus tab.
    private void OnCloudSettings(Dictionary<string, string> settings)
    {
        // The settings themselves are unused; false refreshes the tab without switching to it.
        UpdateBonusTab(false);
    }

    // The help button shows how many support replies are unread.
    private void OnSupportCountChanged(long count)
    {
        m_supportBadge.text = count.ToString();
        // Hidden at zero or below, so the badge only appears with unread replies.
        m_supportBadge.gameObject.SetActive(count > 0);
    }

    // Opens the menu on the given page; the first time, the block plane stays until the library is ready.
    public void Init(MainMenuPage page)
    {
        // Shown on the first Init and cleared on later ones.
        SetBlockPlane(!m_inited);
        m_inited = true;
        m_libraryTab.SetTabButtonText("mainMenu_library");
        m_dailyTab.SetTabButtonText("mainMenu_daily");
        m_myWorksTab.SetTabButtonText("mainMenu_myWorks");
        m_createTab.SetTabButtonText("mainMenu_create");
        m_settingsTab.SetTabButtonText("mainMenu_settings");
        m_libraryPage.InitCanvas(m_canvas);
        m_dailyView.InitCanvas(m_canvas);
        m_myWorksPage.InitCanvas(m_canvas);
        m_photosView.InitCanvas(m_canvas);
        m_settingsView.InitCanvas(m_canvas);
        m_dailyView.Init();
        m_photosView.Init(MainManager.Instance.SavedWorksList.GetPhotos());
        // Both the library and My Works views get the requested page, so each can decide what to
        // show.
        m_libraryPage.Init(page);
        m_myWorksPage.Init(page);
        // For library pages the method returns before MenuPage is set or the block plane cleared.
        if (IsLibraryPage(page))
        {
            m_currentPage = m_libraryPage;
            return;
        }
        // Any page that is not Daily, Photos or a library page goes to My Works.
        m_currentPage = page == MainMenuPage.Daily ? m_dailyView : page == MainMenuPage.Photos ? m_photosView : m_myWorksPage;
        if (page == MainMenuPage.Daily || page == MainMenuPage.Photos)
        {
            // Daily and Photos open instantly, and My Works is only made current.
            m_currentPage.FastOpen();
        }
        MenuPage = m_currentPage.GetMenuPage();
        SetBlockPlane(false);
    }

    private void OnPageStartOpen(IMainMenuSubWindow page)
    {
        // The page has started opening, so the tabs take input again and the highlight follows it.
        ButtonsBlocked = false;
        MenuPage = page.GetMenuPage();
    }

    private void SwitchPage(IMainMenuSubWindow page)
    {
        // Reselecting the current page does not close it.
        if (m_currentPage != null && m_currentPage != page)
        {
            m_currentPage.FastClose();
        }
        m_currentPage = page;
    }

    public void LibraryTabClick()
    {
        // These tabs switch without blocking, so a tap during another page's opening still reaches
        // them.
        if (!ButtonsBlocked)
        {
            SwitchPage(m_libraryPage);
            m_libraryPage.LibraryButtonClick();
        }
    }

    public void MyWorksTabClick()
    {
        if (!ButtonsBlocked)
        {
            SwitchPage(m_myWorksPage);
            m_myWorksPage.MyWorkButtonClick();
        }
    }

    public void DailyTabClick()
    {
        OpenPage(m_dailyView, m_dailyView.MoveToTop);
    }

    public void CreateTabClick()
    {
        OpenPage(m_photosView, m_photosView.MoveToTop);
    }

    public void SettingsTabClick()
    {
        OpenPage(m_settingsView, () => { });
    }

    // A second tap on the current tab scrolls its page to the top.
    private void OpenPage(IMainMenuSubWindow page, Action moveToTop)
    {
        if (ButtonsBlocked)
        {
            return;
        }
        if (MenuPage == page.GetMenuPage())
        {
            moveToTop();
            return;
        }
        // Captured before the switch, so the opening style is chosen by the page being left.
        MainMenuPage prevPage = MenuPage;
        // Stays blocked until the new page raises OnStartOpen.
        ButtonsBlocked = true;
        SwitchPage(page);
        page.Open(page.GetOpenStyle(prevPage));
        AudioManager.Instance.PlayClick();
    }

    public void UpdateBonusTab(bool open)
    {
        if (open)
        {
            // Opening the bonus tab makes the library the current page and activates it before it
            // updates.
            SwitchPage(m_libraryPage);
            m_libraryPage.gameObject.SetActive(true);
        }
        m_libraryPage.UpdateBonusTab(open);
    }

    public void MyWorksViewReinit()
    {
        m_myWorksPage.Reinit();
    }

    public void UpdateLibraryWorksList()
    {
        m_libraryPage.UpdateWorksList();
    }

    public void UpdateSavedWork(string saveId, string id)
    {
        // Every view that may show this work refreshes it.
        m_libraryPage.UpdateSavedWork(saveId, id);
        m_dailyView.ForceUpdateWork(saveId, id);
        m_myWorksPage.ForceUpdateWork(saveId, id);
        m_photosView.ForceUpdateWork(saveId, id);
    }

    public void PhotosReinit()
    {
        m_photosView.ReInit();
    }

    public void LibraryReinit()
    {
        m_libraryPage.UpdateWorksList();
    }

    public void TodayPicClicked()
    {
        m_dailyView.OpenTodayPicture();
    }

    public void TodayPicLongTapped()
    {
        m_dailyView.LongTapTodayPicture();
    }

    public void SetBlockPlane(bool active)
    {
        m_blockPlane.SetActive(active);
    }

    // The menu's icon and the My Works views' updating block show while the cloud syncs.
    public void SetActiveUpdatingImage(bool active)
    {
        m_updatingImage.SetActive(active);
        // My Works' no-works block follows the same flag as the updating icon.
        m_myWorksPage.SetActiveNoWorksBlock(active);
    }

    public void QuestionButtonClick()
    {
        AudioManager.Instance.PlayClick();
        ZenDeskWrapper.OpenHelp();
    }
}
