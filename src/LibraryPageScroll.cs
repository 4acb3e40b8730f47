/*
 * Forwards drag events to the ScrollRect while tracking a dragging flag, tells the top banners
 * when a drag ends, and stops the content from being pulled past its top. Start sets fixed banner
 * heights and lowers the header once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class LibraryPageScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private bool m_isDragging;

    [SerializeField]
    private ScrollRect m_scrollRect;

    [SerializeField]
    private TopBannersController m_topBanners;

    [SerializeField]
    private LayoutElement banerFake;

    [SerializeField]
    private RectTransform topBanner;

    [SerializeField]
    private RectTransform header;

    public ScrollRect ScrollRectPtr
    {
        get
        {
            return this.m_scrollRect;
        }
    }

    public bool IsDragging
    {
        get
        {
            return this.m_isDragging;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        this.m_isDragging = true;
        this.m_scrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.m_scrollRect.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        this.m_isDragging = false;
        this.m_scrollRect.OnEndDrag(eventData);
        m_topBanners.OnEndDragLibraryPage();
    }

	void Awake()
	{
		m_scrollRect.onValueChanged.AddListener(OnValueChanged);
	}

	void OnDestroy()
	{
		m_scrollRect.onValueChanged.RemoveListener(OnValueChanged);
	}

	void OnValueChanged(Vector2 pos)
	{
		// A vertical normalized position above 1 means the content is pulled past the top, so it
		// is clamped back to 1 and movement stops. Values up to 1.0001 and any overscroll at the
		// bottom are left alone.
		if (pos.y > 1.0001)
		{
            m_scrollRect.verticalNormalizedPosition = Mathf.Clamp(pos.y, 0, 1);
            m_scrollRect.StopMovement();
        }
	}

	void Start()
	{
		banerFake.minHeight = 360f;
		topBanner.sizeDelta = new Vector2(topBanner.sizeDelta.x, 360f);
		header.localPosition = new Vector3(header.localPosition.x, header.localPosition.y - 15f, header.localPosition.z);
	}
}
