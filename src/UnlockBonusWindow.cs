/*
 * Shows a popup saying that a bonus picture or bonus pack was unlocked. Init stores the pack name
 * and picture id and fills the text. Fill runs again whenever the localization table updates: it
 * is subscribed in Start and removed in OnDestroy. The library button switches an open main menu
 * to its bonus tab, or starts the library on the bonus page when no menu is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockBonusWindow : BaseWindow
{
    protected override string WindowName
    {
        get
        {
            return "unlockBonusWindow";
        }
    }

    [SerializeField]
    private Text m_text;

    private string m_packName;
    private string m_pictureId;


    private void Start()
    {
        LocalizationManager.Instance.LockitUpdated += Fill;
    }

    public override bool EnableBanner
    {
        get
        {
            return false;
        }
    }

    public void Init(string packName, string pictureId)
    {
        m_packName = packName;
        m_pictureId = pictureId;
        

        Fill();
    }

    private void Fill()
    {
        // A picture id takes precedence, and the pack name is used only when no picture id is set.
        // If both are null, the text is left as it was.
        if (m_pictureId != null)
        {
            m_text.text = LocalizationManager.Instance.GetString("bonus_image_unlocked");
        }
        else if (m_packName != null)
        {
            m_text.text = string.Format(LocalizationManager.Instance.GetString("bonus_unlocked"), LocalizationManager.Instance.GetString(m_packName));
        }
    }

    public void GoToLibraryButtonClick()
    {
        MainMenu mainMenu = WindowManager.Instance.GetMainMenu();
        if(mainMenu != null)
        {
            mainMenu.UpdateBonusTab(true);
            WindowManager.Instance.CloseMe(this);
        }
        else
        {
            MainManager.Instance.StartLibrary(MainMenuPage.Bonus, false);
        }

        AudioManager.Instance.PlayClick();
    }

    public override void CloseButtonClick()
    {
        WindowManager.Instance.CloseMe(this);
        AudioManager.Instance.PlayClick();
    }

    private void OnDestroy()
    {
        LocalizationManager.Instance.LockitUpdated -= Fill;
    }
}
