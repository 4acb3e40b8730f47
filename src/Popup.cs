using UnityEngine;
using UnityEngine.UI;

// A short message over the screen that hides itself.
public class Popup : MonoBehaviour
{
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private float m_showTime = 2f;

    public void Show(string text)
    {
        m_text.text = text;
        gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", m_showTime);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
