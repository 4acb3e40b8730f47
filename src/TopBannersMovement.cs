/*
 * Snaps the banner area of a vertical scroll open or shut, where a normalized position of 1 is
 * fully open and 0 is closed. When the scroll is released between the ends, or moves on its own, a
 * velocity toward the chosen end is set from a curve of the position. The direction comes from the
 * sign of the last nonzero velocity. Every scroll change also fades a block plane by a second
 * curve and passes the new alpha to OnChanging.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TopBannersMovement : MonoBehaviour
{
    private readonly static Color WHITE_COLOR = new Color(1f, 1f, 1f);
    private readonly static Color TRANSPARENT_COLOR = new Color(1f, 1f, 1f, 0f);

    public event Action<float> OnChanging;

    [SerializeField]
    private LibraryPageScroll m_libraryPageScroll;
    [SerializeField]
    private Image m_blockPlane;

    private RectTransform m_rectTransform;
    /// <summary>
    /// True when the last nonzero vertical velocity was negative, which sends the scroll toward the
    /// open end.
    /// </summary>
    private bool m_isBannerOpening = true;

    [SerializeField]
    private float m_minDelta = 0.0001f;
    [SerializeField]
    private float m_minVelocity = 800f;
    [SerializeField]
    private AnimationCurve m_velocityCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [SerializeField]
    private AnimationCurve m_alfaCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    /// <summary>
    /// With the default m_minDelta of 0.0001, closed means a position below 0.0001 and opened means
    /// above 0.9999.
    /// </summary>
    public bool IsClosed
    {
        get
        {
            return m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition < m_minDelta;
        }
    }

    public bool IsOpened
    {
        get
        {
            return m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition > 1f - m_minDelta;
        }
    }

    public TopBannersController TopBannersControllerPtr { get; set; }

    public void ShowBanners()
    {
        if (TopBannersControllerPtr.ActiveBanners.Count <= 0)
        {
        }

        // Jumps straight to the open end with no motion.
        m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition = 1f;
        UpdateAlpha();
    }
    public void HideBanners()
    {
        m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition = 0f;
        UpdateAlpha();
    }

    /// <summary>
    /// Acts only when the scroll is released almost still, with vertical speed of at most 0.1, and
    /// between 0.001 and 0.999. Otherwise its own motion and the value-changed handler take over.
    /// </summary>
    public void OnEndDragLibraryPage()
    {
        if (m_libraryPageScroll.ScrollRectPtr.velocity.y < -0.1f ||
            m_libraryPageScroll.ScrollRectPtr.velocity.y > 0.1f ||
            m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition > 0.999f ||
            m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition < 0.001)
        {
            return;
        }

        UpdateVelocity();
    }

    private void Awake()
    {
        m_rectTransform = transform as RectTransform;
        // Paired with the removal in OnDestroy, so the scroll stops calling this object once it is
        // destroyed.
        m_libraryPageScroll.ScrollRectPtr.onValueChanged.AddListener(OnScrollLibraryValueChanged);
    }

    private void OnDestroy()
    {
        m_libraryPageScroll.ScrollRectPtr.onValueChanged.RemoveListener(OnScrollLibraryValueChanged);
    }

    private void OnScrollLibraryValueChanged(Vector2 pos)
    {
        if (m_libraryPageScroll.ScrollRectPtr.velocity.y != 0)
        {
            m_isBannerOpening = m_libraryPageScroll.ScrollRectPtr.velocity.y < 0f;
        }

        UpdateAlpha();

        // While dragging or at either end, the velocity is left alone.
        if (m_libraryPageScroll.IsDragging || IsClosed || IsOpened)
        {
            return;
        }
        UpdateVelocity();
    }

    /// <summary>
    /// Target speed is the velocity curve at the current position times m_minVelocity: the default
    /// ease curve at 0.5 gives 0.5 × 800 = 400. Not dragging, an opening scroll gets -400 and a
    /// closing one +400. While dragging, the current speed is kept if it already moves faster
    /// toward that end.
    /// </summary>
    private void UpdateVelocity()
    {
        var velocity = m_libraryPageScroll.ScrollRectPtr.velocity;
        var targetVelocity = m_velocityCurve.Evaluate(m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition) * m_minVelocity;

        if (!m_libraryPageScroll.IsDragging)
        {
            velocity.y = m_isBannerOpening ? -targetVelocity : targetVelocity;
        }
        else
        {
            velocity.y = m_isBannerOpening ? Mathf.Min(velocity.y, -targetVelocity) : Mathf.Max(velocity.y, targetVelocity);
        }

        m_libraryPageScroll.ScrollRectPtr.velocity = velocity;
    }

    /// <summary>
    /// Alpha follows the curve of the position: transparent white at the closed end and opaque
    /// white at the open end with the default curve.
    /// </summary>
    private void UpdateAlpha()
    {
        m_blockPlane.color = Color.Lerp(TRANSPARENT_COLOR, WHITE_COLOR, m_alfaCurve.Evaluate(m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition));
        OnChanging.SafeInvoke(m_blockPlane.color.a);
    }
}
