using UnityEngine;
using UnityEngine.UI;

// Sits next to a Text: shrinks the font from its first size until the text fits the rect.
[RequireComponent(typeof(Text))]
public class BestFit : MonoBehaviour
{
    [SerializeField] private int m_minSize = 10;

    private int m_maxSize;

    public void Refit()
    {
        var text = GetComponent<Text>();
        if (m_maxSize == 0)
        {
            m_maxSize = text.fontSize;
        }
        Rect rect = text.rectTransform.rect;
        text.fontSize = m_maxSize;
        while (text.fontSize > m_minSize && (text.preferredHeight > rect.height
            || (text.horizontalOverflow == HorizontalWrapMode.Overflow && text.preferredWidth > rect.width)))
        {
            text.fontSize--;
        }
    }
}
