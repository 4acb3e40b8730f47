using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens the popups over the main menu, each made the way its prefab would be, keeps them in a stack and
/// closes them again.
/// </summary>
public partial class WindowManager : MonoBehaviour
{
    public static WindowManager Instance { get; private set; }

    // Raised with true when a popup opens and with false when one closes.
    public Action<bool> ChangePopupState;

    [SerializeField] private Canvas m_canvas;
    [SerializeField] private MainMenu m_mainMenu;

    private readonly List<BaseWindow> m_windows = new List<BaseWindow>();
    private readonly HashSet<BaseWindow> m_inappWindows = new HashSet<BaseWindow>();

    public int OpenedWindowsCount
    {
        get { return m_windows.Count; }
    }

    private void Awake()
    {
        Instance = this;
        NotificationsAndDeepLinksReceiver.OnNewBonusOpened += OnNewBonusOpened;
    }

    public MainMenu GetMainMenu()
    {
        return m_mainMenu != null && m_mainMenu.isActiveAndEnabled ? m_mainMenu : null;
    }

    // The base screen counts as one, and the main menu over the colouring screen as another.
    public int GetCountActiveWindows()
    {
        return m_windows.Count + (GetMainMenu() != null ? 2 : 1);
    }

    public bool IsAnyInappWindow()
    {
        return m_inappWindows.Count > 0;
    }

    private T Open<T>(T window, bool inapp = false, WindowOpenStyle style = WindowOpenStyle.FromBottom) where T : BaseWindow
    {
        window.transform.SetParent(m_canvas.transform, false);
        window.InitCanvas(m_canvas, false);
        m_windows.Add(window);
        if (inapp)
        {
            m_inappWindows.Add(window);
        }
        UpdateBanner(window);
        window.Open(style);
        ChangePopupState.SafeInvoke(true);
        return window;
    }

    // A popup made as its prefab would be: a full-screen panel with a close button at its top right corner.
    private static T Create<T>(string name) where T : BaseWindow
    {
        RectTransform panel = SceneLoader.Node(name, null);
        panel.gameObject.AddComponent<Image>();
        var window = panel.gameObject.AddComponent<T>();
        var close = (RectTransform)SceneLoader.Button("CloseButton", panel, "X", window.CloseButtonClick).transform;
        close.anchorMin = close.anchorMax = Vector2.one;
        close.sizeDelta = new Vector2(120f, 120f);
        close.anchoredPosition = new Vector2(-80f, -80f);
        return window;
    }

    // While a window that turns the ad banner off is open, the banner is hidden.
    private void UpdateBanner(BaseWindow window)
    {
        if (!window.EnableBanner)
        {
            AdsWrapper.Instance.SetWindowHidesBanner(m_windows.Any(w => !w.EnableBanner));
        }
    }

    public void CloseMe(BaseWindow window)
    {
        if (!m_windows.Remove(window))
        {
            return;
        }
        m_inappWindows.Remove(window);
        UpdateBanner(window);
        window.OnClose += () => Destroy(window.gameObject);
        if (!window.Close(WindowOpenStyle.FromBottom))
        {
            Destroy(window.gameObject);
        }
        ChangePopupState.SafeInvoke(false);
    }

    // A scene load takes every popup with it.
    public void CloseAll()
    {
        foreach (BaseWindow window in m_windows.ToList())
        {
            CloseMe(window);
        }
    }

    public void ShowToast(string text)
    {
        RectTransform panel = SceneLoader.Node("Toast", m_canvas.transform, new Vector2(900f, 160f), new Vector2(0f, -700f));
        panel.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
        var toast = panel.gameObject.AddComponent<HintRemoveWindow>();
        toast.Set("uiText", SceneLoader.Label("Text", panel, ""));
        SceneLoader.Button("CloseButton", panel, "X", toast.CloseButtonClick);
        toast.Show(text);
        Destroy(panel.gameObject, 6f);
    }
}
