using Assets.Scripts;
using UnityEngine;

/// <summary>
/// The settings page, the main menu's last tab: switches that hide coloured and 3D pictures and turn the cloud
/// backup on, and buttons for support, sharing the app and mailing the diagnostics log.
/// </summary>
public class SettingsView : BaseWindow, IMainMenuSubWindow
{
    [SerializeField] private Switcher m_hideColored;
    [SerializeField] private Switcher m_hide3D;
    [SerializeField] private Switcher m_backup;

    protected override string WindowName
    {
        get { return "mainMenu_moreTab"; }
    }

    public bool Inited
    {
        get { return true; }
    }

    public MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Settings;
    }

    // Every other page lies to the left of the last tab.
    public WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        return WindowOpenStyle.FromRight;
    }

    private void OnEnable()
    {
        m_hideColored.UpdateState(AppData.HideCompleted, true);
        m_hide3D.UpdateState(AppData.Hide3D, true);
        m_backup.UpdateState(AppData.GPServiceEnable, true);
    }

    public void HideColoredClick()
    {
        AudioManager.Instance.PlayClick();
        AppData.HideCompleted = !AppData.HideCompleted;
        SwitchChanged(m_hideColored, AppData.HideCompleted, AnalyticsEvents.moreTab_hideColored_on, AnalyticsEvents.moreTab_hideColored_off);
    }

    public void Hide3DClick()
    {
        AudioManager.Instance.PlayClick();
        AppData.Hide3D = !AppData.Hide3D;
        SwitchChanged(m_hide3D, AppData.Hide3D, AnalyticsEvents.moreTab_hide3D_on, AnalyticsEvents.moreTab_hide3D_off);
    }

    // Backup turns on through the sign-in, which syncs with the cloud at once, and stays off when the sign-in fails.
    // A user already signed in gets no sign-in answer, only the sync.
    public void BackupClick()
    {
        AudioManager.Instance.PlayClick();
        if (AppData.GPServiceEnable)
        {
            SetBackup(false);
            return;
        }
        if (Social.localUser.authenticated)
        {
            SetBackup(true);
        }
        ICloudConnector.Instance.InitGP(success =>
        {
            if (success)
            {
                SetBackup(true);
            }
        });
    }

    private void SetBackup(bool on)
    {
        AppData.GPServiceEnable = on;
        SwitchChanged(m_backup, on, AnalyticsEvents.moreTab_backupEnabled, AnalyticsEvents.moreTab_backupDisabled);
    }

    private void SwitchChanged(Switcher switcher, bool on, AnalyticsEvents onEvent, AnalyticsEvents offEvent)
    {
        switcher.UpdateState(on, false);
        AnalyticsManager.Instance.SendSettingsEvent(on ? onEvent : offEvent);
    }

    public void SupportClick()
    {
        AudioManager.Instance.PlayClick();
        AnalyticsManager.Instance.SendSettingsEvent(AnalyticsEvents.moreTab_support);
        ZenDeskWrapper.OpenHelp();
    }

    public void ShareAppClick()
    {
        AudioManager.Instance.PlayClick();
        AnalyticsManager.Instance.SendSettingsEvent(AnalyticsEvents.moreTab_share_app);
        ShareWrapper.ShareApp();
    }

    public void SendLogClick()
    {
        AudioManager.Instance.PlayClick();
        ExceptionHandler.Instance.SendLogToEmail();
    }
}
