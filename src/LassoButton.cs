using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The lasso tool: while on, the next tap colours every pixel of the tapped number.
public class LassoButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Graphic m_icon;

    private bool m_isOn;

    public bool IsOn
    {
        get { return m_isOn; }
        set
        {
            m_isOn = value;
            if (m_icon != null)
            {
                m_icon.color = value ? new Color(0.28f, 0.86f, 0.3f, 1f) : Color.white;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        IsOn = !IsOn;
    }
}
