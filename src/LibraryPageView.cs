/*
 * Hosts the library sub views and switches between them from the tab buttons. The first Init loads
 * the image counters and fetches the image list asynchronously. The callback initializes the new,
 * popular, bonus and category views and starts a coroutine that waits for a view, builds category
 * tabs for one test group, sets the banners, resolves the category page and calls
 * SetBlockPlane(false). Each tab handler ignores input while buttons are blocked, then sets
 * MainMenu.MenuPage and opens its view. The selected category lives in the static MainMenu.CatID,
 * with -1 meaning none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LibraryPageView : PageViewContainer<LibrarySubPageView>
{
    public Action<string> onClickTab;

    [SerializeField]
    private NewView m_newView;

    [SerializeField]
    private PopularView m_popularView;

    [SerializeField]
    private BonusView m_bonusView;

    [SerializeField]
    private JoinView m_joinView;

    [SerializeField]
    private CategoryView m_сategoryView;

    [SerializeField]
    private CategoryTab m_categoryTab;

    [SerializeField]
    private GameObject m_categoryEmpty;

    [SerializeField]
    private ScrollRect m_categoryScroll;
    [SerializeField]
    private CustomCategoryGrid categoryGrid;

    /// <summary>
    /// Guards the one-time loading in Init; base.Init still runs on every call.
    /// </summary>
    private bool m_inited = false;

    private ImageCounters m_imageCounters;

    private Action m_popupStateHandler;

    protected override string WindowName
    {
        get
        {
            return "";
        }
    }

    public ImageCounters ImageCounters
    {
        get
        {
            return m_imageCounters;
        }
        set
        {
            m_imageCounters = value;
        }
    }

    public List<CategoryTab> ListCategoryTab { get; private set; }
    public ImagesInfo ImagesInfo { get; private set; }


    public override void Init(MainMenuPage page)
    {
        if (!m_inited)
        {
            m_inited = true;
            // A missing file or a null load result both end with a new, empty counter set.
            if (File.Exists(AppPathsConfig.ImageCountersPath))
            {
                m_imageCounters = Serialization.Serializer.LoadFromFile<ImageCounters>(AppPathsConfig.ImageCountersPath);
            }
            if (m_imageCounters == null)
            {
                m_imageCounters = new ImageCounters();
            }
            // The callback runs once the images are ready, and until then ImagesInfo is null. The
            // join view is not given the image list.
            DataManager.Instance.GetImages(false, (list) =>
            {
                ImagesInfo = list;
                m_newView.Init(list, this);
                m_popularView.Init(list, this);
                m_bonusView.Init(list, this);
                m_сategoryView.Init(list, this);
                
                StartCoroutine(WaitInitAndClosePlaneCoroutine(page));
            });
        }

        base.Init(page);
    }

    void SetCategoryChange()
    {
        // Kept in a field so OnDestroy removes the same delegate. On each popup state change, it
        // shows only the tabs whose category CheckVisibleCategory accepts for the current images.
        m_popupStateHandler = () =>
        {
            if (ListCategoryTab != null)
            {
                foreach (CategoryTab category in ListCategoryTab)
                {
                    bool activeState = CategoryHelper.CheckVisibleCategory(ImagesInfo, category.Id);
                    if (category != null && category.gameObject != null)
                    {
                        category.gameObject.SetActive(activeState);
                    }
                }
            }
        };
        AppData.ChangePopupState += m_popupStateHandler;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AppData.ChangePopupState -= m_popupStateHandler;
    }

    void DisableCategoryTab()
    {
        MainMenu.CatID = -1;

        if (ListCategoryTab != null)
        {
            foreach (CategoryTab categoryTab in ListCategoryTab)
            {
                categoryTab.SetHighlighted(false);
                categoryTab.IsClicked = false;
            }
        }
    }

    public void OnClickTab(int id)
    {
        if (ListCategoryTab != null)
        {
            foreach (CategoryTab categoryTab in ListCategoryTab)
            {
                // The highlight is applied before the early return below, so clicking the selected
                // tab again still refreshes it without reopening the view.
                categoryTab.SetHighlighted(categoryTab.Id == id);
                categoryTab.IsClicked = (categoryTab.Id == id);
            }
        }

        if (MainMenu.CatID == id)
        {
            return;
        }
        else
        {
            MainMenu.CatID = id;
        }


        // Opens the category page, then reinitializes the category view for the new id.
        CategoryButtonClick();
        m_сategoryView.Init(ImagesInfo, true);
    }

    public void UpdateLibrary(ImagesInfo imagesInfo)
    {
        // Forwards the call to every sub view, as do the two methods below.
        m_subViews.ForEach((view) =>
        {
            view.AddNewContentIcon();
        });
    }

    public void UpdateSavedWork(string saveId, string id = null)
    {
        m_subViews.ForEach((view) =>
        {
            view.ForceUpdateWork(saveId, id);
        });
    }

    public void UpdateWorksList()
    {
        m_subViews.ForEach((view) =>
        {
            view.ForceUpdateWorksList();
        });
    }

    public void LibraryButtonClick()
    {
        if (m_mainMenu.ButtonsBlocked)
        {
            return;
        }

        // When the container is inactive and no window is current yet, the new view is the
        // default.
        if (!isActiveAndEnabled && m_currentWindow == null)
        {
            m_currentWindow = m_newView;
        }

        // Tapping the tab for the page already shown scrolls that view to the top instead of
        // reopening it.
        switch (m_currentWindow.GetMenuPage())
        {
            case MainMenuPage.Library:
                if (m_mainMenu.MenuPage == MainMenuPage.Library)
                {
                    m_newView.MoveToTop();
                    return;
                }
                break;
            case MainMenuPage.Popular:
                if (m_mainMenu.MenuPage == MainMenuPage.Popular)
                {
                    m_popularView.MoveToTop();
                    return;
                }
                break;
            case MainMenuPage.Bonus:
                if (m_mainMenu.MenuPage == MainMenuPage.Bonus)
                {
                    m_bonusView.MoveToTop();
                    return;
                }
                break;
            case MainMenuPage.Category:
                if (m_mainMenu.MenuPage == MainMenuPage.Category)
                {
                    m_сategoryView.MoveToTop();
                    return;
                }
                
                // Coming from Settings with no valid category, the state resets to the new view
                // and the method calls itself. That inner call finds the Library page already set,
                // scrolls the new view up and returns. This call then breaks out of the switch and
                // opens the new view.
                if (m_mainMenu.MenuPage == MainMenuPage.Settings)
                {
                    if (MainMenu.CatID <= 0 || !CategoryHelper.CheckVisibleCategory(ImagesInfo))
                    {
                        MainMenu.CatID = -1;
                        m_currentWindow = m_newView;
                        m_mainMenu.MenuPage = MainMenuPage.Library;
                        categoryGrid.ShowNewCategory();
                        DisableCategoryTab();
                        LibraryButtonClick();
                    }
                }
                break;
        }

        OpenWindow(m_currentWindow);
    }

    public void NewButtonClick()
    {
        if (m_mainMenu.ButtonsBlocked)
        {
            return;
        }

        // This handler and the three below ignore taps on the page already shown and clear any
        // category selection before switching.
        if (m_mainMenu.MenuPage == MainMenuPage.Library)
        {
            return;
        }

        DisableCategoryTab();

        m_mainMenu.MenuPage = MainMenuPage.Library;
        OpenWindow(m_newView, false);
    }

    public void PopularButtonClick()
    {
        if (m_mainMenu.ButtonsBlocked)
        {
            return;
        }

        if (m_mainMenu.MenuPage == MainMenuPage.Popular)
        {
            return;
        }

        DisableCategoryTab();

        m_mainMenu.MenuPage = MainMenuPage.Popular;
        OpenWindow(m_popularView, false);
    }

    public void BonusButtonClick()
    {
        if (m_mainMenu.ButtonsBlocked)
        {
            return;
        }

        if (m_mainMenu.MenuPage == MainMenuPage.Bonus)
        {
            return;
        }

        DisableCategoryTab();

        m_mainMenu.MenuPage = MainMenuPage.Bonus;
        OpenWindow(m_bonusView, false);
    }
    
    public void JoinButtonClick()
    {
        if (m_mainMenu.ButtonsBlocked)
        {
            return;
        }

        if (m_mainMenu.MenuPage == MainMenuPage.Join)
        {
            return;
        }

        DisableCategoryTab();

        m_mainMenu.MenuPage = MainMenuPage.Join;
        OpenWindow(m_joinView, false);
        // Requests fresh room lists; JoinView receives them through the networker events it
        // subscribes to while enabled.
        m_joinView.Refresh();
    }

    public void CategoryButtonClick()
    {
        if (m_mainMenu.ButtonsBlocked)
        {
            return;
        }

        // There is no same-page check here, so OnClickTab can reopen the category page for a
        // different id.
        m_mainMenu.MenuPage = MainMenuPage.Category;
        OpenWindow(m_сategoryView, false, true);
    }

    public void UpdateBonusTab(bool open)
    {
        DataManager.Instance.GetImages(
            false,
            (ImagesInfo images) =>
            {
                // Reloads the images and reinitializes the bonus view with a null owner; the page
                // switches to Bonus only when open is true.
                m_bonusView.Init(images, null);
                if (open)
                {
                    m_mainMenu.MenuPage = MainMenuPage.Bonus;
                    OpenWindowFast(m_bonusView);
                }
            }
        );
    }

    private IEnumerator WaitInitAndClosePlaneCoroutine(MainMenuPage page)
    {
        // The first-open flag is a static on PageViewContainer<LibrarySubPageView>, shared by
        // every container of that type. On the first open, the coroutine waits until 0.5 seconds
        // pass or any sub view is active and initialized, whichever comes first.
        if (PageViewContainer<LibrarySubPageView>.m_firstOpen)
        {
            PageViewContainer<LibrarySubPageView>.m_firstOpen = false;
            float endWaiting = Time.time + 0.5f;
            yield return new WaitUntil(
                () => Time.time > endWaiting ||
                    m_subViews.Any(
                        (LibrarySubPageView window) => window.isActiveAndEnabled && window.Inited
                    )
            );
        }

        // Category tabs are built only for the test_categories_displayed group; otherwise
        // ListCategoryTab stays null, which every tab loop checks for.
        if (CalroRexPluginWrapper.Instance.GetAbTestCatGroup() == ABTestCatGroup.test_categories_displayed)
        {
            DataManager.Instance.GetCategories(false, (CategoriesInfo categories) =>
            {
                ListCategoryTab = new List<CategoryTab>();
                
                foreach (CategoryInfo entry in categories.CategoriesSorted)
                {
                    // Each tab is cloned from the template under the template's own parent and
                    // hidden when its category has nothing to show. One empty item is appended
                    // after the tabs.
                    CategoryTab category = Instantiate(m_categoryTab, m_categoryTab.transform.parent);
                    ListCategoryTab.Add(category);
                    category.gameObject.SetActive(CategoryHelper.CheckVisibleCategory(ImagesInfo, entry.Id));
                    category.InitCategory(entry, OnClickTab);
                }

                var categoryEmpty = Instantiate(m_categoryEmpty, m_categoryTab.transform.parent);
                categoryEmpty.SetActive(true);
            });
        }

        // Banners are set only when the requested page is not one of the sub views: shown when
        // CurrentIndexAfterUpdateSettings is below 2, hidden otherwise.
        bool isLibraryView = m_subViews.Any((LibrarySubPageView view) => view.GetMenuPage() == page);
        if (!isLibraryView)
        {
        if (m_mainSubView.CurrentIndexAfterUpdateSettings < 2)
            m_mainSubView.TopBanners.ShowBanners();
        else
            m_mainSubView.TopBanners.HideBanners();
        }

        yield return new WaitForSeconds(0.2f);

        // A category page keeps its stored id through SetViewCategoryOrNew; any other page clears
        // it.
        if (page == MainMenuPage.Category)
        {
            SetViewCategoryOrNew();
        }
        else
        {
            MainMenu.CatID = -1;
        }

        // SetBlockPlane(false) runs only after the 0.2 second wait, and the popup handler is
        // attached last.
        m_mainMenu.SetBlockPlane(false);

        SetCategoryChange();
    }

    private bool SetViewCategoryOrNew()
    {
        // Returns true only when the stored category is valid and the tabs already exist. With no
        // tabs yet, it still selects the category but returns false, and an invalid category falls
        // back to the new view.
        if (MainMenu.CatID > 0 && CategoryHelper.CheckVisibleCategory(ImagesInfo))
        {
            OnClickTab(MainMenu.CatID);
            if (ListCategoryTab != null)
            {
                categoryGrid.ShowCategory();
                return true;
            }
            return false;
        }
        MainMenu.CatID = -1;
        categoryGrid.ShowNewCategory();
        NewButtonClick();
        return false;
    }
    
    public void ReInitSubViews()
    {
        // Only the new and popular views are reinitialized here.
        m_newView.ReInitWithSavePosition();
        m_popularView.ReInitWithSavePosition();
    }
}
