/*
 * Generic container window for a main menu page made of several sub-windows; it also acts as a
 * sub-window of the main menu itself. It tracks the current sub-view, closes the previous one when
 * switching, and reports the current view's page and open style outward. Opening a sub-window
 * blocks main menu buttons. Each sub-window's OnStartOpen event, hooked in Awake, runs
 * OnViewStartOpenHandler, which unblocks the buttons and stores the current page in the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PageViewContainer<T> : BaseWindow, IMainMenuSubWindow where T : IMainMenuSubWindow
{
    [SerializeField] protected MainMenu m_mainMenu;
    [SerializeField] protected T m_mainSubView = default(T);
    [SerializeField] protected List<T> m_subViews = new List<T>();
    protected T m_currentWindow = default(T);

    protected static bool m_firstOpen;

    public bool Inited
    {
        // True only when the container is active and at least one active sub-view reports itself
        // initialised.
        get { return isActiveAndEnabled && m_subViews.Any(window => window.isActiveAndEnabled && window.Inited); }
    }

    public MainMenuPage GetMenuPage()
    {
        // Reports None until a sub-view has been chosen.
        return m_currentWindow == null ? MainMenuPage.None : m_currentWindow.GetMenuPage();
    }

    public WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        return m_currentWindow.GetOpenStyle(prevMenuPage);
    }

    protected override string WindowName
    {
        get { return string.Empty; }
    }

    protected virtual void Awake()
    {
        m_subViews.ForEach(window => window.OnStartOpen += OnViewStartOpenHandler);
    }

    protected virtual void OnDestroy()
    {
        foreach (var window in m_subViews)
        {
            IMainMenuSubWindow subWindow = window;
            if (subWindow == null)
                continue;

            subWindow.OnStartOpen -= OnViewStartOpenHandler;
        }
    }

    public virtual void Init(MainMenuPage page)
    {
        // Picks the first sub-view for the page; if none matches, the whole container is hidden
        // because it does not serve that page.
        IMainMenuSubWindow currentView = m_subViews.FirstOrDefault(window => window.GetMenuPage() == page);
        if (currentView == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        // The default sub-view is fast-closed unless it is the one requested, so only the chosen
        // view shows.
        if (m_mainSubView.GetMenuPage() != page)
            m_mainSubView.FastClose();

        FastOpen();
        currentView.FastOpen();
        m_currentWindow = (T)currentView;
        // Unblocks the buttons and syncs the main menu page with the chosen view right away.
        OnViewStartOpenHandler();
    }

    public override void InitCanvas(Canvas canvas, bool setClosePosition = true)
    {
        // The container and the default sub-view are placed without the close position; every
        // other sub-view is set to its close position.
        base.InitCanvas(canvas, false);
        m_mainSubView.InitCanvas(canvas, false);
        m_subViews.ForEach(window =>
        {
            if (window.GetMenuPage() != m_mainSubView.GetMenuPage())
                window.InitCanvas(canvas, true);
        });
    }

    protected virtual void OpenWindowFast(IMainMenuSubWindow window)
    {
        // Switches without animation; the menu page is updated before any view changes.
        m_mainMenu.MenuPage = window.GetMenuPage();
        if (m_currentWindow == null || m_currentWindow.GetMenuPage() != window.GetMenuPage())
        {
            if (m_currentWindow != null)
                m_currentWindow.FastClose();
            window.FastOpen();
        }
        else
        {
            // Choosing the window that is already current just fast-opens it again.
            m_currentWindow.FastOpen();
        }
        m_currentWindow = (T) window;
        AudioManager.Instance.PlayClick();
    }

    // Opens a sub-window with the style for the page it comes from; the current window is set first, because the
    // window's start-open handler reads it. From the tab button the container opens too, with the same style.
    protected void OpenWindow(T window, bool openContainer = true, bool force = false)
    {
        T previous = m_currentWindow;
        // The page being left picks the slide direction. When the container opens, that is the
        // main menu's page; between sub-views, it is the previous sub-view's page. For example,
        // going from InProgress to MyWorks makes MyWorksView slide in from the left.
        MainMenuPage prevPage = openContainer || previous == null ? m_mainMenu.MenuPage : previous.GetMenuPage();
        // Buttons stay blocked until OnViewStartOpenHandler runs.
        m_mainMenu.ButtonsBlocked = true;
        m_currentWindow = window;
        if (openContainer)
        {
            Open(window.GetOpenStyle(prevPage));
        }
        // The previous view closes instantly, and only when it serves a different page.
        if (previous != null && previous.GetMenuPage() != window.GetMenuPage())
        {
            previous.FastClose();
        }
        // When the container animates, or the same view is chosen again without force, the view
        // appears instantly and the handler runs directly. Otherwise the view animates on its own
        // inside the open container.
        if (openContainer || (ReferenceEquals(previous, window) && !force))
        {
            window.FastOpen();
            OnViewStartOpenHandler();
        }
        else
        {
            window.Open(window.GetOpenStyle(prevPage));
        }
        AudioManager.Instance.PlayClick();
    }

    protected virtual void OnViewStartOpenHandler()
    {
        // Runs on each sub-window's start-open event and after instant opens, so it relies on
        // m_currentWindow being set first.
        m_mainMenu.ButtonsBlocked = false;
        m_mainMenu.MenuPage = m_currentWindow.GetMenuPage();
    }
}
