/*
 * Routes pointer drags and momentum between two vertical scrollers, an outer one (m_scrollRect)
 * and the library page's own ScrollRect, so that only one of them is enabled at a time. The drag
 * handlers forward each event to whichever one is enabled. OnDrag and the two value-changed
 * listeners decide when to hand over, using the drag direction, whether the banners report opened
 * or closed, and the outer content's offset. SetScrollActiveAndTranslateVelocity performs the
 * handover and carries the old scroller's velocity across. m_isDragging and m_lastEventData are
 * shared by all of these paths.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Assets.Scripts.Shared;

public class TopBannerScrolling : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private ScrollRect m_scrollRect;
    [SerializeField] private LibraryPageScroll m_libraryPageScroll;
    [SerializeField] private TopBannersController m_topBanners;

    private         bool m_isFirst     = true;
    private         bool m_isDragging;
    /// <summary>
    /// Minimum upward library velocity that lets OnScrollLibraryValueChanged re-enable the outer
    /// scroller; the default is 500.
    /// </summary>
    [SerializeField] private int m_minVelToChangeScroll = 500;
    private PointerEventData m_lastEventData;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_lastEventData = eventData;
        m_isDragging = true;
        if (m_scrollRect.enabled)
        {
            m_scrollRect.OnBeginDrag(eventData);
        }
        else
        {
            m_libraryPageScroll.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        m_lastEventData = eventData;
        // A handover sets m_isDragging to false, so the next drag event ends the drag on the
        // now-enabled scroller and starts a fresh one there. The new scroller then has its own
        // drag start point.
        if (!m_isDragging) {
            OnEndDrag (eventData);
            OnBeginDrag (eventData);
        }
        DebugLogger.Log("OnDrag delta " + eventData.delta.y + " closed " + m_topBanners.IsClosed + " opened " + m_topBanners.IsOpened + " offsetMin " + m_scrollRect.content.offsetMin.y + " sizeDelta " + m_scrollRect.content.sizeDelta.y);
        // Checked in order, so the first match wins. A downward delta with the outer content's
        // offsetMin.y below 1 minus its height hands over to the library; the handover is forced
        // only when the banners are closed. An upward delta re-enables the outer scroller when the
        // banners are closed. With the banners open, it forces the library back on.
        if (eventData.delta.y < 0 && m_topBanners.IsOpened && m_scrollRect.content.offsetMin.y < 1 - m_scrollRect.content.sizeDelta.y)
        {
            SetScrollActiveAndTranslateVelocity(false);
        }
        else if (eventData.delta.y < 0 && m_topBanners.IsClosed && m_scrollRect.content.offsetMin.y < 1 - m_scrollRect.content.sizeDelta.y)
        {
                SetScrollActiveAndTranslateVelocity(false, true);
        }
        else if (eventData.delta.y > 0 && m_topBanners.IsClosed && !m_scrollRect.enabled)
        {
                SetScrollActiveAndTranslateVelocity(true, true);
        }
        else if (eventData.delta.y > 0 && m_topBanners.IsOpened && (m_scrollRect.enabled || !m_libraryPageScroll.ScrollRectPtr.enabled))
        {
            SetScrollActiveAndTranslateVelocity(false, true);
        }
        else if (m_scrollRect.enabled)
        {
            m_scrollRect.OnDrag(eventData);
        }
        else
        {
            m_libraryPageScroll.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_lastEventData = eventData;
        if (m_scrollRect.enabled)
        {
            m_scrollRect.OnEndDrag(eventData);
        }
        else
        {
            m_libraryPageScroll.OnEndDrag(eventData);
        }
        m_isDragging = false;
    }

    public void SetScrollActiveAndTranslateVelocity(bool isActive, bool isForce = false)
    {
        // With no banners, the arguments are ignored: the outer scroller stays enabled at the top
        // and the library stays disabled at the bottom.
        if (m_topBanners.ActiveBanners.Count <= 0)
        {
            m_scrollRect.enabled = true;
            m_scrollRect.verticalNormalizedPosition = 1;
            m_libraryPageScroll.ScrollRectPtr.enabled = false;
            m_libraryPageScroll.ScrollRectPtr.verticalNormalizedPosition = 0;
            return;
        }
        
        // Without isForce, a request for the state that already holds does nothing.
        if (m_scrollRect.enabled == isActive && !isForce) return;

        // With isActive true, control moves from the library to the outer scroller; with false, it
        // moves the other way.
        var oldScrollRect                                             = isActive ? m_libraryPageScroll.ScrollRectPtr : m_scrollRect;
        var newScrollRect                                             = isActive ? m_scrollRect : m_libraryPageScroll.ScrollRectPtr;
        var velocity                                                  = oldScrollRect.velocity;
        // The velocity is read before StopMovement clears it. The scroller being left is parked at
        // its end: the library at the bottom, the outer scroller at the top.
        oldScrollRect.verticalNormalizedPosition = isActive ? 0 : 1;
        oldScrollRect.StopMovement();
        oldScrollRect.enabled                                         = false;
        newScrollRect.enabled                                         = true;

        // This is one frame of movement. For example, a velocity.y of 1200 at a deltaTime of 0.016
        // gives 19.2. A forced handover moves at least 1 unit up when activating, or 1 unit down
        // otherwise, even at zero velocity.
        var translateDelta = velocity.y * Time.deltaTime;
        if (isForce)
        {
            translateDelta = isActive ? Mathf.Max(translateDelta, 1) : Mathf.Min(translateDelta, -1);
        }

        // During momentum there is no live drag, so the newly enabled scroller gets a begin/end
        // pair built from the last pointer event.
        if (!m_isDragging)
        {
            if (m_lastEventData != null)
            {
                if (isActive)
                {
                    m_scrollRect.OnBeginDrag(m_lastEventData);
                    m_scrollRect.OnEndDrag(m_lastEventData);
                }
                else
                {
                    m_libraryPageScroll.OnBeginDrag(m_lastEventData);
                    m_libraryPageScroll.OnEndDrag(m_lastEventData);
                }
            }
        }

        // During momentum, activating the outer scroller stops here, without the offset or the
        // copied velocity.
        if (!m_isDragging && isActive)
        {
            return;
        }

        newScrollRect.content.anchoredPosition += new Vector2(0, translateDelta);
        newScrollRect.velocity                 =  velocity;
        // Cleared so the next OnDrag restarts the drag on the new scroller.
        m_isDragging = false;
    }

    private void Awake()
    {
        m_scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        m_libraryPageScroll.ScrollRectPtr.onValueChanged.AddListener(OnScrollLibraryValueChanged);
    }

    private void OnDestroy()
    {
        m_scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
        m_libraryPageScroll.ScrollRectPtr.onValueChanged.RemoveListener(OnScrollLibraryValueChanged);
    }

    private void OnEnable()
    {
        // Skipped on the first enable. Later, if the outer scroller's enabled state disagrees with
        // IsClosed, it is reset to the top and its listeners are told of the new position before
        // the state is applied.
        var isWaitOneFrame = m_scrollRect.enabled != m_topBanners.IsClosed && !m_isFirst;

        if (isWaitOneFrame)
        {
            m_scrollRect.verticalNormalizedPosition = 1;
            m_scrollRect.onValueChanged.Invoke(m_scrollRect.normalizedPosition);
        }

        // Closed banners enable the outer scroller; open banners enable the library.
        SetScrollActiveAndTranslateVelocity(m_topBanners.IsClosed);

        m_isFirst = false;
    }

    private void OnScrollValueChanged(Vector2 pos)
    {
        if (m_isDragging) return;
        // Only a position above 1 is handled; during an active drag, OnDrag decides instead.
        if (pos.y <= 1)
        {
            return;
        }
        
        if (m_topBanners.IsClosed && m_scrollRect.content.offsetMin.y < 1 - m_scrollRect.content.sizeDelta.y)
        {
            SetScrollActiveAndTranslateVelocity(false);
        }
    }

    private void OnScrollLibraryValueChanged(Vector2 pos)
    {
        // This listener acts only while this component is active and the library moves upward at
        // or above the threshold.
        if (!isActiveAndEnabled || m_libraryPageScroll.ScrollRectPtr.velocity.y < m_minVelToChangeScroll) return;
        if (m_libraryPageScroll.ScrollRectPtr.velocity.y > 0 && m_topBanners.IsClosed)
        {
            SetScrollActiveAndTranslateVelocity(true);
        }
    }
}
