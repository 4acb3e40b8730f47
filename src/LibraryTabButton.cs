using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab button of the main menu: its label and icon take the active colour while its page is shown.
/// </summary>
public class LibraryTabButton : MonoBehaviour
{
    [SerializeField] protected Color m_activeColor = new Color(0.2f, 0.6f, 1f);
    [SerializeField] protected Color m_nonactiveColor = Color.gray;
    [SerializeField] protected Text m_text;
    [SerializeField] protected Image m_icon;

    public bool Highlighted { get; private set; }

    public virtual void SetHighlighted(bool value)
    {
        Highlighted = value;
        Color color = value ? m_activeColor : m_nonactiveColor;
        m_text.color = color;
        if (m_icon != null)
        {
            m_icon.color = color;
        }
    }

    public void SetTabButtonText(string lockey)
    {
        m_text.text = LocalizationManager.Instance.GetString(lockey);
    }
}
