using System;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The start: the object that the host creates first. It brings up the services that nothing else starts,
/// makes the main scene and opens the main menu; it opens the colouring screen and brings the menu back.
/// </summary>
public partial class MainManager : MonoBehaviour
{
    public static MainManager Instance { get; private set; }

    private Canvas m_canvas;
    private MainMenu m_mainMenu;
    private static Transform s_templates;

    public SavedWorksList SavedWorksList { get; private set; }
    public FilterManager FilterManager { get; private set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Each launch is a new session, counted before the log and the session-start event read it.
        AppData.SessionId++;
        AppData.SessionIdException++;
        ExceptionHandler.Instance.Initialize();
        ExceptionHandler.Instance.GetSystemInfo();
        LocalizationManager.Instance.Init();
        SavedWorksList = new SavedWorksList();
        FilterManager = new FilterManager();
        gameObject.AddComponent<IAPWrapper>().Init();
        CalroRexPluginWrapper.Instance.Init();
        gameObject.AddComponent<AdsWrapper>();
        ZenDeskWrapper.Instance.Init();
        ShareWrapper.Init();
        AnalyticsManager.Instance.Init();
        gameObject.AddComponent<ICloudConnector>();
        new GameObject("NotificationsAndDeepLinksReceiver").AddComponent<NotificationsAndDeepLinksReceiver>();
        BuildMainScene();
        CalroRexPluginWrapper.Instance.SubscribeAdsBadge();
    }

    // The menu opens once the language table has loaded, as the scene that loads the main one would wait: its
    // pages and banners translate their texts as they come up.
    private System.Collections.IEnumerator Start()
    {
        yield return new WaitUntil(() => LocalizationManager.Instance.Inited);
        StartLibrary(MainMenuPage.Library, false);
        ICloudConnector.Instance.Init();
    }

    // Back in the app, the support replies that came while the help screens were open show on the badge.
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            ZenDeskWrapper.Instance.UpdateMessagesIfWaiting();
        }
    }

    // Opens the main menu on a page. Over the colouring screen it stands for the menu scene's load: the screen is
    // left as its Back leaves it, and the popups over it go.
    public void StartLibrary(MainMenuPage page, bool fromWorkbook)
    {
        if (!fromWorkbook && NewWorkbookManager.Instance != null)
        {
            NewWorkbookManager.Instance.GetComponent<NewWorkbook>().Leave();
            StartLibrary(page, true);
            WindowManager.Instance.CloseAll();
            return;
        }
        if (fromWorkbook)
        {
            int index = m_mainMenu.transform.GetSiblingIndex();
            DestroyImmediate(m_mainMenu.gameObject);
            BuildMenu(index);
            // The menu scene decides the ad banner again, which the win screen hid on the game scene.
            AdsWrapper.Instance.UpdateBannerState();
        }
        m_mainMenu.gameObject.SetActive(true);
        m_mainMenu.Init(page);
    }

    public void StartWorkbook(ImageInfo imageInfo, ImageOpenType openType, MainMenuPage fromPage, Action onStarted = null)
    {
        MainMenu.CurrentImageInfo = imageInfo;
        if (fromPage != MainMenuPage.Editor)
        {
            MainMenu.LastPage = fromPage;
        }
        OpenWorkbook(imageInfo, null, openType, onStarted);
    }

    public void StartWorkbook(ISavedWorkData savedWork, ImageOpenType openType, Action onStarted = null)
    {
        MainMenu.CurrentImageInfo = savedWork.ImageInfo;
        OpenWorkbook(savedWork.ImageInfo, savedWork, openType, onStarted);
    }

    // The caller hears the open is over also when the picture's art can't be had, so its view takes taps again.
    private void OpenWorkbook(ImageInfo imageInfo, ISavedWorkData savedWork, ImageOpenType openType, Action onStarted)
    {
        if (BuildWorkbook(imageInfo, savedWork, openType) != null)
        {
            m_mainMenu.gameObject.SetActive(false);
        }
        onStarted.SafeInvoke();
    }

    // The main scene as the scene file would give it: the event system, the canvas, the window manager
    // and the main menu with its pages and tabs.
    private void BuildMainScene()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        BuildNetwork();
        m_canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        m_canvas.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        new GameObject("WindowManager").AddComponent<WindowManager>().Set("m_canvas", m_canvas);
        BuildMenu(0);
    }

    // The menu at its place under the canvas. Back from the colouring screen it comes fresh, as loading its scene
    // gave it; what it keeps in statics and saves carries over.
    private void BuildMenu(int index)
    {
        RectTransform menu = SceneLoader.Node("MainMenu", m_canvas.transform);
        menu.SetSiblingIndex(index);
        menu.gameObject.SetActive(false);
        m_mainMenu = menu.gameObject.AddComponent<MainMenu>();
        WindowManager.Instance.Set("m_mainMenu", m_mainMenu);
        // The menu's cell templates go with it, so a rebuilt menu leaves none behind.
        s_templates = SceneLoader.Node("Prefabs", menu);
        s_templates.gameObject.SetActive(false);
        BuildMainMenu(menu);
    }
}
