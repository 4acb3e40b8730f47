/*
 * Hosts the saved-works tab page and switches between its two sub-views: one lists all saved works
 * and one lists works in progress. Each sub-view is filled from the saved works list just before
 * it opens. Page-level calls such as reinit, forced updates and the "no works" block are passed on
 * to every sub-view. The tab button and both segment buttons do nothing while the main menu blocks
 * buttons. Opening goes through the container's OpenWindow, which blocks buttons until the
 * sub-window starts opening.
 */
using UnityEngine;

public class MyWorksPageView : PageViewContainer<MyWorksSubPageView>
{
    [SerializeField] private MyWorksView m_myWorksView;
    [SerializeField] private InProgressView m_inProgressView;

    public override void Init(MainMenuPage page)
    {
        // Sub-views are filled before base.Init, so the view that base.Init fast-opens already
        // holds the current saved works.
        m_subViews.ForEach(view => view.Init(MainManager.Instance.SavedWorksList.GetSavedWorkInfos()));
        base.Init(page);
    }

    public void Reinit()
    {
        m_subViews.ForEach(window => window.ReInit());
    }

    protected override void Awake()
    {
        base.Awake();
        // The removal hint toast appears at most once. The flag is set only when the toast is
        // actually shown, so with no saved works the check runs again on a later Awake.
        if (!AppData.HintRemoveShowed)
        {
            if (MainManager.Instance.SavedWorksList.GetSavedImagesCount() >= 1)
            {
                WindowManager.Instance.ShowToast(LocalizationManager.Instance.GetString("hint_remove_title"));
                AppData.HintRemoveShowed = true;
            }
        }
    }

    public void MyWorkButtonClick()
    {
        if (m_mainMenu.ButtonsBlocked)
            return;

        // Before the page has ever been shown there is no current window, so the first tab press
        // falls back to the all-works view.
        if (!isActiveAndEnabled && m_currentWindow == null)
            m_currentWindow = m_myWorksView;

        // Pressing the tab while one of its pages is already shown scrolls that page back to the
        // top instead of reopening it.
        if (m_mainMenu.MenuPage == MainMenuPage.MyWorks)
        {
            m_myWorksView.MoveToTop();
            return;
        }

        if (m_mainMenu.MenuPage == MainMenuPage.InProgress)
        {
            m_inProgressView.MoveToTop();
            return;
        }

        // Only the sub-view about to open is refilled with the current saved works.
        switch (m_currentWindow.GetMenuPage())
        {
            case MainMenuPage.MyWorks:
                m_myWorksView.Init(MainManager.Instance.SavedWorksList.GetSavedWorkInfos());
                break;
            case MainMenuPage.InProgress:
                m_inProgressView.Init(MainManager.Instance.SavedWorksList.GetSavedWorkInfos());
                break;
        }

        // openContainer is true here, so the whole page slides in with the style chosen from the
        // page being left, and the sub-view fast-opens inside it.
        OpenWindow(m_currentWindow, true, false);
    }

    public void MyWorksSegmentedClick()
    {
        // A segment press is ignored when its page is already shown, which avoids a reload and
        // reopen of the same view.
        if (m_mainMenu.ButtonsBlocked || m_mainMenu.MenuPage == MainMenuPage.MyWorks)
            return;

        m_myWorksView.Init(MainManager.Instance.SavedWorksList.GetSavedWorkInfos());
        m_mainMenu.MenuPage = MainMenuPage.MyWorks;

        // openContainer is false, so the page container stays as it is and only the sub-view opens
        // with its own slide style.
        OpenWindow(m_myWorksView, false, false);
    }

    public void InProgressSegmentedClick()
    {
        if (m_mainMenu.ButtonsBlocked || m_mainMenu.MenuPage == MainMenuPage.InProgress)
            return;

        m_inProgressView.Init(MainManager.Instance.SavedWorksList.GetSavedWorkInfos());
        m_mainMenu.MenuPage = MainMenuPage.InProgress;

        OpenWindow(m_inProgressView, false, false);
    }

    public void ForceUpdateWork(string workId, string id = null)
    {
        m_subViews.ForEach(view => view.ForceUpdateWork(workId, id));
    }

    public void SetActiveNoWorksBlock(bool active)
    {
        m_subViews.ForEach(view => view.SetActiveNoWorksBlock(active));
    }
}
