/*
 * Builds and maintains the top banner carousel. It fetches banners from DataManager, instantiates
 * each one that should be shown under a container with one pagination dot, and assigns display
 * indexes. The rebuild runs again on purchase, on banners loaded and on a new bonus, with one
 * rebuild at a time. Disposal destroys the banners and shows an opaque cover, and the next rebuild
 * fades that cover out. Opening and closing are delegated to the movement component, which reports
 * progress back to adjust the status bar style or reselect the current banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Shared;

using UnityEngine;
using UnityEngine.UI;

public class TopBannersController : MonoBehaviour
{
    public event Action OnBannersLoaded;

    private bool m_isWaitingDaily;

    private RectTransform m_rectTransform;
    private bool m_isInitCoroutine;

    private readonly List<Image> m_points = new List<Image>();
    private readonly List<TopBanner> m_banners = new List<TopBanner>();

    [SerializeField] private MainMenu m_mainMenu;
    [SerializeField] private TopBannersMovement m_movementComponent;
    [SerializeField] private TopBannersAutoSwitcher m_autoSwitcherComponent;
    [SerializeField] private RectTransform m_topBannerContainer;
    [SerializeField] private Image m_pointPrefab;
    [SerializeField] private RectTransform m_pointsContainer;
    [SerializeField] private GameObject m_blockPlane;
    private float m_lastBannerDestroyed = -1;
    private Coroutine m_hideBlockPlaneCoroutine;

    /// <summary>
    /// Dot colours: white over dark banners, black over light ones.
    /// </summary>
    private Color m_onDarkBanner = Color.white;
    private Color m_onLightBanner = Color.black;

    public bool IsOpened => m_movementComponent.IsOpened;
    public bool IsClosed => m_movementComponent.IsClosed;
    public List<TopBanner> ActiveBanners => m_banners;
    public List<Image> Points => m_points;
    public RectTransform TopBannerContainer => m_topBannerContainer;

    public TopBanner CurrentBanner
    {
        // The auto-switcher's index is checked against m_banners, which includes the clones made
        // for two banners, so it ranges up to 3 in that case.
        get { return m_autoSwitcherComponent.CurrentIndex >= 0 && m_autoSwitcherComponent.CurrentIndex < m_banners.Count ? m_autoSwitcherComponent.PositScrollRect.CurrentBanner : null; }
    }

    public RectTransform PointsContainer => m_pointsContainer;

    public void ShowBanners()
    {
        // Runs on the shared CoroutineController rather than on this component, so the coroutine
        // does not stop when this object is deactivated.
        CoroutineController.Instance.StartCoroutine(DelayShowBanner());
    }

    private IEnumerator DelayShowBanner()
    {
        // One frame passes before the movement component shows the banners.
        yield return null;
        m_movementComponent.ShowBanners();
    }

    public void HideBanners()
    {
        m_movementComponent.HideBanners();
    }

    public void OnEndDragLibraryPage()
    {
        m_movementComponent.OnEndDragLibraryPage();
    }

    public void Reinit()
    {
        CoroutineController.Instance.StartCoroutine(InitCoroutine());
    }

    public void SetPaginationDark(bool isDarkBanner)
    {
        // Only the RGB changes; each dot keeps its own alpha.
        foreach (var point in m_points)
        {
            var alpha = point.color.a;
            point.color = !isDarkBanner
                              ? new Color(m_onLightBanner.r, m_onLightBanner.g, m_onLightBanner.b, alpha)
                              : new Color(m_onDarkBanner.r, m_onDarkBanner.g, m_onDarkBanner.b, alpha);
        }
    }

    private IEnumerator InitCoroutine()
    {
        // Further Reinit calls wait here until the running build clears the flag.
        yield return new WaitUntil(() => { return !m_isInitCoroutine; });
        m_isInitCoroutine = true;

        TopBanner[] topBanners = null;
        var isDone = false;

        // The callback may fire synchronously, in which case topBanners is already set and no
        // frame is waited.
        DataManager.Instance.GetBanners((isUpd, banners) =>
            {
                topBanners = banners;
                isDone = true;
            }, false);
        if (topBanners == null)
        {
            yield return new WaitUntil(() => isDone);
        }

        // A null result ends the build and clears the flag; the existing banners and dots are
        // kept.
        if (topBanners == null || m_banners == null)
        {
            m_isInitCoroutine = false;
            yield break;
        }

        //Copy and destroy existing banners
        for (var i = m_banners.Count - 1; i >= 0; i--)
        {
            // Removal walks backwards so the remaining indexes stay valid. Each dot is removed at
            // its banner's index, and the bounds check covers clones, which have no dot of their
            // own.
            var banner = m_banners[i];
            m_banners.RemoveAt(i);

            if (banner != null && banner.gameObject != null)
                Destroy(banner.gameObject);

            if (i < m_points.Count)
            {
                var point = m_points[i];
                m_points.RemoveAt(i);

                if (point != null && point.gameObject != null)
                    Destroy(point.gameObject);
            }
        }

        //! ++ Create banners - received from banner db

        foreach (var topBanner in topBanners)
        {
            // Null, inactive and not-to-show entries are skipped, and so are ids already added in
            // this pass.
            if (topBanner == null || !topBanner.IsActive || !topBanner.IsNeedToShow)
                continue;
            if (m_banners.Any(b => b.BannerId == topBanner.BannerId))
                continue;
            var bannerInstance                                        = Instantiate(topBanner, m_topBannerContainer);
            // Each instance is stretched to this controller's width and keeps its own height. If
            // m_rectTransform is not yet set from Awake, the instance is skipped but stays in the
            // container.
            if (bannerInstance == null || bannerInstance.transform as RectTransform == null || m_rectTransform == null) continue;
            (bannerInstance.transform as RectTransform).sizeDelta = new Vector2(m_rectTransform.rect.width, (bannerInstance.transform as RectTransform).rect.height);
            bannerInstance.BannersController = this;
            m_banners.Add(bannerInstance);
            var pointInstance = Instantiate(m_pointPrefab, m_pointsContainer);
            pointInstance.gameObject.SetActive(true);
            m_points.Add(pointInstance);
        }
        // With exactly two banners both are cloned, giving four items for the carousel while still
        // only two dots; clones share the Index (the dot) of their source.
        if (m_banners.Count == 2)
        {
            for (var i = 0; i < 2; i++)
            {
                var clone = Instantiate(m_banners[i], m_topBannerContainer);
                if (clone == null || clone.transform as RectTransform == null || m_rectTransform == null) continue;
                (clone.transform as RectTransform).sizeDelta = new Vector2(m_rectTransform.rect.width, (clone.transform as RectTransform).rect.height);
                clone.BannersController                      = this;
                m_banners.Add(clone);
            }
            // Indexes become 0, 1, 0, 1.
            for (var i = 0; i < m_banners.Count; i++) m_banners[i].Index = i % 2;
        }
        else
        {
            // Only Index is ordered, by descending Order; the list itself is not reordered. For
            // example, Orders 5, 9 and 1 get indexes 1, 0 and 2.
            var sorted = m_banners.OrderByDescending(x => x.Order).ToList();
            for (var i = 0; i < sorted.Count; i++) sorted[i].Index = i;
        }

        // The auto-switcher is notified only after the list and indexes are final. The fade handle
        // is stored so ShowBlockPlane can stop the fade.
        m_autoSwitcherComponent.OnInited();
        m_hideBlockPlaneCoroutine = CoroutineController.Instance.StartCoroutine(HideBlockPlaneCoroutine());
        m_isInitCoroutine = false;
    }

    private void Awake()
    {
        m_rectTransform                                   =  transform as RectTransform;
        // The back-references are set before the first Reinit, so both components can reach this
        // controller once the build finishes.
        m_autoSwitcherComponent.TopBannersControllerPtr   =  this;
        m_movementComponent.TopBannersControllerPtr       =  this;
        m_movementComponent.OnChanging                    += OnMovementChanging;
        IAPWrapper.Instance.OnPurchase                    += OnPurchase;
        m_mainMenu.OnTodayPicLoaded                       += OnTodayPicLoaded;
        DataManager.Instance.OnBannersLoaded              += DataManagerOnBannersLoaded;
        DataManager.Instance.OnBannersDisposed            += OnBannersDisposed;
        NotificationsAndDeepLinksReceiver.OnNewBonusOpened += OnNewBonusOpened;
        m_lastBannerDestroyed                              =  Time.timeSinceLevelLoad;

        Reinit();
    }

    private void OnDestroy()
    {
        // The singletons may already be gone during teardown, so each is checked. The static event
        // is always unsubscribed, so that it does not keep calling a destroyed instance.
        if (IAPWrapper.Instance != null)
        {
            IAPWrapper.Instance.OnPurchase -= OnPurchase;
        }
        if (m_mainMenu != null)
        {
            m_mainMenu.OnTodayPicLoaded -= OnTodayPicLoaded;
        }
        if (DataManager.Instance != null)
        {
            DataManager.Instance.OnBannersLoaded -= DataManagerOnBannersLoaded;
        }
        if (DataManager.Instance != null)
        {
            DataManager.Instance.OnBannersDisposed -= OnBannersDisposed;
        }
        NotificationsAndDeepLinksReceiver.OnNewBonusOpened -= OnNewBonusOpened;
    }

    private void OnEnable()
    {
        // An empty carousel is told to hide.
        if (ActiveBanners.Count <= 0)
        {
            HideBanners();
        }

        if (IsClosed)
        {
            SystemToolsWrapper.SetStatusBarStyle(SystemToolsWrapper.StatusBarStyle.DarkContent);
        }
        else if (CurrentBanner != null)
        {
            CurrentBanner.OnSelected(true);
        }

        // A cover that is not fully opaque is hidden on enable. An opaque cover stays until the
        // fade after the next build.
        if (m_blockPlane.GetComponent<Image>().color.a < 1)
        {
            m_blockPlane.SetActive(false);
        }
    }

    private void OnDisable()
    {}

    private void OnPurchase(bool success, SubscriptionType type)
    {
        Reinit();
    }

    private void OnTodayPicLoaded()
    {
    }

    private void DataManagerOnBannersLoaded()
    {
        Reinit();
    }


    private void OnNewBonusOpened(string pack, string pictureId)
    {
        Reinit();
    }

    private void OnBannersDisposed()
    {
        // Does nothing when there is nothing to clear. Otherwise the cover goes up before the
        // banners and dots are destroyed, and it stays up until a later rebuild fades it.
        if (m_banners.Count <= 0)
        {
            return;
        }

        ShowBlockPlane();

        m_lastBannerDestroyed = Time.timeSinceLevelLoad + 0.5f;

        // Copy and destroy existing banners
        for (var i = m_banners.Count - 1; i >= 0; i--)
        {
            var banner = m_banners[i];
            m_banners.RemoveAt(i);
            Destroy(banner.gameObject);

            if (i < m_points.Count)
            {
                var point = m_points[i];
                m_points.RemoveAt(i);
                Destroy(point.gameObject);
            }
        }
    }

    private void OnMovementChanging(float progress)
    {
        if (!isActiveAndEnabled) return;
        // Above 0.6 progress, the status bar is set to dark content; at or below it, the current
        // banner is selected again.
        if (progress > 0.6f)
        {
            SystemToolsWrapper.SetStatusBarStyle(SystemToolsWrapper.StatusBarStyle.DarkContent);
        }
        else if (CurrentBanner != null)
        {
            CurrentBanner.OnSelected(true);
        }
    }

    private IEnumerator HideBlockPlaneCoroutine()
    {
        if (m_blockPlane != null)
        {
            var duration   = 1.5f;
            var timeLeft   = duration;
            var image      = m_blockPlane.GetComponent<Image>();
            var color      = image.color;

            // Alpha falls linearly, reaching 0.5 after 0.75 seconds. The check on each frame stops
            // the fade if the image is destroyed.
            while (timeLeft > 0)
            {
                if (image == null)
                {
                    yield break;
                }

                timeLeft   -= Time.deltaTime;
                color.a    =  timeLeft / duration;
                image.color = color;
                yield return null;
            }

            if (image == null)
            {
                yield break;
            }

            // Alpha is restored to fully opaque before the cover is deactivated, so the next time
            // it is shown it starts opaque.
            color.a     = 1;
            image.color = color;

            m_blockPlane.SetActive(false);
        }
    }

    private void ShowBlockPlane()
    {
        // A fade still running from the last Reinit would uncover the new cover; the next Reinit fades it.
        if (m_hideBlockPlaneCoroutine != null)
            CoroutineController.Instance.StopCoroutine(m_hideBlockPlaneCoroutine);
        // The cover is made fully opaque and active, whatever state the last fade left it in.
        if (m_blockPlane != null)
        {
            var image = m_blockPlane.GetComponent<Image>();
            var color = image.color;
            color.a     = 1;
            image.color = color;
            m_blockPlane.SetActive(true);
        }
    }
}
