/*
 * Sizes a layout group horizontally around one Text child. Each horizontal pass resets the text to
 * its default font size and turns best-fit off. It then measures the preferred width with a shared
 * TextGenerator and widens the group to that width plus padding. If the result exceeds the limit,
 * the group is clamped to the limit and best-fit lets the text shrink inside it. The limit is
 * either a fixed value or another RectTransform's width, and vertical passes do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonWithMaxTextSize : LayoutGroup
{
    /// <summary>
    /// Shared by every instance and created lazily on the first measurement.
    /// </summary>
    static private TextGenerator m_textGenerator = null;

    [SerializeField]
    [EditorName("Текст")]
    private Text m_text = null;

    [SerializeField]
    [EditorName("Размер текста по умолчанию")]
    private int m_defaultTextSize = 0;

    [SerializeField]
    [EditorName("Масимальный размер при максимальном размере текста по умолчанию")]
    private float m_maxSize = 0;

    [SerializeField]
    [EditorName("RectTransform для расчёта максимального размера текста")]
    private RectTransform m_maxSizeCalculator = null;

    [SerializeField]
    [EditorName("Множитель для расчётов размера")]
    private float m_multiplierForTextGenerator = 1f;

    [SerializeField]
    [EditorName("Использовать фиксированное значениение")]
    private bool m_useStaticMaxSize = true;

    public override void CalculateLayoutInputVertical()
    {
        
    }

    public override void SetLayoutHorizontal()
    {
        m_text.fontSize = m_defaultTextSize;
        m_text.resizeTextForBestFit = false;
        float size = GetSize();
        // Example: text 180 wide with padding 10 and 10 gives 200; with a limit of 150 the group
        // becomes 150 and the text 130.
        if (size > GetMaxSize())
        {
            m_text.resizeTextForBestFit = true;
            m_text.rectTransform.sizeDelta = new Vector2(GetMaxSize() - padding.left - padding.right, m_text.rectTransform.sizeDelta.y);
            m_text.rectTransform.anchoredPosition = new Vector2(padding.left, -padding.top);
            rectTransform.sizeDelta = new Vector2(GetMaxSize(), rectTransform.sizeDelta.y);
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(size, rectTransform.sizeDelta.y);
        }
    }

    public override void SetLayoutVertical()
    {
       
    }

    private float GetMaxSize()
    {
        if (m_useStaticMaxSize && m_maxSize <= 0 || !m_useStaticMaxSize && m_maxSizeCalculator == null)
        {
            // int.MaxValue acts as no limit, so the measured size is used as is.
            return int.MaxValue;
        }
        return m_useStaticMaxSize ? m_maxSize : m_maxSizeCalculator.rect.width;
    }

    private float GetSize()
    {
        if (m_textGenerator == null)
        {
            m_textGenerator = new TextGenerator();
        }
        TextGenerationSettings tgSettings = new TextGenerationSettings
        {
            font = m_text.font,
            fontSize = m_text.fontSize,
            fontStyle = m_text.fontStyle
        };

        float width = m_textGenerator.GetPreferredWidth(m_text.text, tgSettings) * m_multiplierForTextGenerator;

        m_text.rectTransform.sizeDelta = new Vector2(width, m_text.rectTransform.sizeDelta.y);
        m_text.rectTransform.anchoredPosition = new Vector2(padding.left, -padding.top);
        
        // Sizing and positioning the text rect here is what the fitting branch of
        // SetLayoutHorizontal relies on.
        return width + padding.left + padding.right;
    }
}
