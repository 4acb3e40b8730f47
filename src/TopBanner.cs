/*
 * Provides the common base for the clickable carousel banners. Awake localizes the header and
 * description, sends the Button's clicks to Click, and re-translates whenever localization
 * updates; OnDestroy removes that subscription. Click sends analytics and plays a sound before
 * handing off to the subclass's ClickInternal. The auto-switcher calls OnSelected, which sets the
 * status bar style and pagination darkness to match the banner on certain main-menu pages.
 * OnPrefabUpdatedHandler shows the "separator" child only over a near-white "background".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[RequireComponent(typeof(Button))]
public abstract class TopBanner : MonoBehaviour, IPrefabUpdatedHandler
{
    [SerializeField] protected bool m_isActive = true;
    /// <summary>
    /// Subclasses may override BannerId and AnalyticName instead of using these serialized values.
    /// </summary>
    [SerializeField] protected string m_bannerId;
    [SerializeField] protected string m_analyticName;
    [SerializeField] protected Text m_header;
    [SerializeField] protected Text m_description;
    [SerializeField] protected string m_headerString = string.Empty;
    [SerializeField] protected string m_descriptionString = string.Empty;
    [SerializeField] private int m_order;
    [SerializeField] protected bool m_isDarkBanner = true;

    private int m_index;
    protected Button m_button;

    public abstract TopBannerTypes BannerType { get; }
    public abstract bool IsNeedToShow { get; }

    protected abstract void ClickInternal();

    public bool IsActive
    {
        get { return m_isActive; }
    }

    public virtual string BannerId
    {
        get { return m_bannerId; }
    }

    protected virtual string AnalyticName
    {
        get { return m_analyticName; }
    }

    /// <summary>
    /// Must be assigned before OnSelected runs without isForce, since that path reads IsOpened from
    /// it.
    /// </summary>
    public TopBannersController BannersController { get; set; }

    protected Button ButtonPtr
    {
        get
        {
            // Fetches the Button lazily on first use and caches it, so it also works when read
            // before Awake.
            if (m_button == null)
            {
                m_button = GetComponent<Button>();
            }

            return m_button;
        }
    }

    public int Order
    {
        get { return m_order; }
    }

    public int Index
    {
        get { return m_index; }
        set { m_index = value; }
    }

    public void Click()
    {
        AnalyticsManager.Instance.SendLibraryBannerAction(AnalyticName);
        AudioManager.Instance.PlayClick();
        ClickInternal();
    }

    public void OnDeselected(bool isForce = false)
    {
    }

    public void OnSelected(bool isForce = false)
    {
        // isForce skips both the controller-opened check and the active-and-enabled check.
        if (!BannersController.IsOpened && !isForce)
        {
            return;
        }

        if (!isActiveAndEnabled && !isForce)
        {
            return;
        }

        var mainMenu = WindowManager.Instance.GetMainMenu();
        if (mainMenu != null && (mainMenu.MenuPage == MainMenuPage.Library ||
            mainMenu.MenuPage == MainMenuPage.Popular || mainMenu.MenuPage == MainMenuPage.Bonus ||
            mainMenu.MenuPage == MainMenuPage.Category))
        {
            // A dark banner gets the DEFAULT status bar style and dark pagination; otherwise
            // LIGHT_CONTENT is used.
            SystemToolsWrapper.SetStatusBarStyle(m_isDarkBanner
                ? SystemToolsWrapper.StatusBarStyleProxy.DEFAULT
                : SystemToolsWrapper.StatusBarStyleProxy.LIGHT_CONTENT);
            BannersController.SetPaginationDark(m_isDarkBanner);
        }
    }

    protected virtual void Awake()
    {
        // Texts are filled immediately, and the handler added below keeps them current when the
        // language changes.
        TranslateTexts();
        ButtonPtr.onClick.AddListener(Click);
        LocalizationManager.Instance.LockitUpdated += TranslateTexts;
    }

    protected virtual void TranslateTexts()
    {
        m_header.text = LocalizationManager.Instance.GetString(m_headerString);
        m_description.text = LocalizationManager.Instance.GetString(m_descriptionString);
    }

    public void OnPrefabUpdatedHandler()
    {
        var bgObj = transform.Find("background");
        if (bgObj == null)
        {
            Debug.LogError("child 'background' not found!");
            return;
        }

        var separatorObj = transform.Find("separator");
        var bgImg = bgObj.GetComponent<Image>();
        // A background counts as white when its grayscale exceeds 0.95. Only a white background
        // needs a visible separator.
        var isWhite = bgImg.color.grayscale > 0.95f;
        if (isWhite && separatorObj == null)
        {
            Debug.LogError("'background' is white but child 'separator' not found!");
            return;
        }

        if (separatorObj != null)
        {
            separatorObj.gameObject.SetActive(isWhite);
        }
    }

    protected virtual void OnDestroy()
    {
        LocalizationManager.Instance.LockitUpdated -= TranslateTexts;
    }
}
