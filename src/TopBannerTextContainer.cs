/*
 * Vertical layout for a banner's header and description that picks one of two modes after every
 * horizontal layout pass. While both texts are narrower than the parent width minus the overflow
 * offsets, the container sizes to its content with the standard side padding. Once either text
 * reaches that width, it stops fitting horizontally, switches to the overflow padding and gives
 * both texts a fixed width.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class TopBannerTextContainer : VerticalLayoutGroup
{
    private bool m_isFullWidth;

    [SerializeField]
    private RectTransform m_parentTransform;
    [SerializeField]
    private ContentSizeFitter m_sizeFitter;
    [SerializeField]
    private Text m_headerText;
    [SerializeField]
    private Text m_descrText;

    /// <summary>
    /// Offsets start at zero; x is used as the left padding and y as the right padding.
    /// </summary>
    public TopBannerTextContainer()
    {
        m_standartOffset = Vector2.zero;
        m_overflowOffset = Vector2.zero;
    }

    public override void SetLayoutHorizontal()
    {
        base.SetLayoutHorizontal();
        CheckMaxSizeTexts();
    }

    /// <summary>
    /// Each enable starts again in fitting mode, and the next horizontal pass decides whether to
    /// switch.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        m_isFullWidth = false;
        m_sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        childControlWidth = true;
        padding.left = (int)m_standartOffset.x;
        padding.right = (int)m_standartOffset.y;
        SetLayoutVertical();
    }

    private void CheckMaxSizeTexts()
    {
        if (m_isFullWidth)
        {
            return;
        }

        // Each width is measured with only the text's font, style, size and line spacing copied
        // into the settings.
        var generator = new TextGenerator();

        var settings = new TextGenerationSettings()
        {
            fontStyle = m_headerText.fontStyle,
            font = m_headerText.font,
            fontSize = m_headerText.fontSize,
            lineSpacing = m_headerText.lineSpacing
        };

        float headerWidth = generator.GetPreferredWidth(m_headerText.text, settings);

        settings = new TextGenerationSettings()
            {
                fontStyle = m_descrText.fontStyle,
                font = m_descrText.font,
                fontSize = m_descrText.fontSize,
                lineSpacing = m_descrText.lineSpacing
            };

        float descrWidth = generator.GetPreferredWidth(m_descrText.text, settings);

        // Example: a parent width of 600 with overflow offsets of 20 and 20 gives a limit of 560,
        // so a header of 580 or a description of 560 switches to overflow mode.
        if (headerWidth >= m_parentTransform.rect.width - m_overflowOffset.x - m_overflowOffset.y 
            || descrWidth >= m_parentTransform.rect.width - m_overflowOffset.x - m_overflowOffset.y)
        {
            m_sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            childControlWidth = false;
            padding.left = (int)m_overflowOffset.x;
            padding.right = (int)m_overflowOffset.y;

            // Both texts take the container width minus the overflow offsets, and the zero width
            // delta makes the container exactly as wide as its anchor span.
            float newWidth = rectTransform.rect.width - m_overflowOffset.x - m_overflowOffset.y;
            m_headerText.rectTransform.sizeDelta = new Vector2(newWidth, m_headerText.rectTransform.sizeDelta.y);
            m_descrText.rectTransform.sizeDelta = new Vector2(newWidth, m_descrText.rectTransform.sizeDelta.y);

            rectTransform.sizeDelta = new Vector2(0f, rectTransform.sizeDelta.y);

            SetLayoutVertical();
        }
        else
        {
            m_sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            childControlWidth = true;
            padding.left = (int)m_standartOffset.x;
            padding.right = (int)m_standartOffset.y;

            SetLayoutVertical();
        }
    }
}
