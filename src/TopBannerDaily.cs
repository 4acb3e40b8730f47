/*
 * Shows the main menu's picture of the day, with a waiter object visible while no texture is set.
 * Taps and long taps go to the main menu through an added ButtonPointer, and ClickInternal does
 * nothing. Start subscribes to picture loads and saved-work deletions, and OnDestroy removes both
 * subscriptions and destroys the banner's own material.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBannerDaily : TopBanner
{
    [SerializeField] private RawImage m_todayPic;
    [SerializeField] private GameObject m_imageWaiter;

    /// <summary>
    /// Cached by GetMainMenu and fetched from WindowManager again only while null.
    /// </summary>
    private MainMenu m_mainMenu;
    /// <summary>
    /// Id of the picture on display, compared against deleted works in OnWorkDeleted.
    /// </summary>
    private string m_shownPic = string.Empty;
    private Material m_material;

    public override TopBannerTypes BannerType
    {
        get { return TopBannerTypes.Daily; }
    }

    public override bool IsNeedToShow
    {
        get { return true; }
    }

    protected override void ClickInternal()
    {
    }

    protected override void Awake()
    {
        // Runs the base setup (localization and button listener) before adding the tap handlers.
        base.Awake();

        var tap = gameObject.AddComponent<ButtonPointer>();
        tap.InitLongTap(OnLongTap);
        tap.InitTap(OnTap);
    }

    public void OnLongTap()
    {
        GetMainMenu().TodayPicLongTapped();
    }

    public void OnTap()
    {
        GetMainMenu().TodayPicClicked();
    }

    protected void Start()
    {
        MainMenu mainMenu = GetMainMenu();
        if (mainMenu != null) 
        {
            mainMenu.OnTodayPicLoaded += SetTodayPic;
        }

		// Each banner gets its own material instance, so setting _ResTex affects only this banner; it goes with the banner.
		m_todayPic.material = m_material = new Material( Shader.Find("My/GrayAndResComposeShader") );

        // Applies any picture already loaded, since the load event may have fired before this
        // subscription.
        SetTodayPic();
        MainManager.Instance.SavedWorksList.OnWorkDeleted += OnWorkDeleted;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(m_material);
        if (MainManager.Instance != null)
        {
            MainManager.Instance.SavedWorksList.OnWorkDeleted -= OnWorkDeleted;
        }

        var mainMenu = GetMainMenu();
        if (mainMenu != null)
        {
            mainMenu.OnTodayPicLoaded -= SetTodayPic;
        }
    }

    private void OnWorkDeleted(ImageInfo imageInfo)
    {
        // When the displayed work is deleted, its colored overlay texture is destroyed and
        // cleared, and only the gray base stays.
        if (imageInfo.Id == m_shownPic)
        {
            Destroy(m_todayPic.material.GetTexture("_ResTex"));
            m_todayPic.material.SetTexture("_ResTex", null);
        }
    }

    private MainMenu GetMainMenu()
    {
        if (m_mainMenu == null)
        {
            m_mainMenu = WindowManager.Instance.GetMainMenu();
        }

        return m_mainMenu;
    }

    private void SetTodayPic()
    {
        var mainMenu = GetMainMenu();
        if (mainMenu != null)
        {
            m_todayPic.texture = mainMenu.TodayPic;
            m_shownPic = mainMenu.TodayPicId;

			// The colored texture is set only when present, so an earlier _ResTex is kept
			// otherwise.
			if (mainMenu.TodayPicColored != null) {
				m_todayPic.material.SetTexture ("_ResTex", mainMenu.TodayPicColored);
			}
        }

        // The waiter is visible exactly while there is no base texture.
        if (m_todayPic.texture != null)
        {
            if (m_imageWaiter != null)
            {
                m_imageWaiter.SetActive(false);
            }
        }
        else
        {
            if (m_imageWaiter != null)
            {
                m_imageWaiter.SetActive(true);
            }
        }
    }
}
