using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The looping banner carousel: a horizontal ScrollRect whose content children are pages of the view's width. The
// pages sit around the view in a ring, so past the last page comes the first again; a drag or a move ends on a
// whole page. Page p shows at content x = -p * width; the content is kept at pages n..2n-1 while still.
public class PositScrollRectInfinity : ScrollRect
{
    [SerializeField] private float m_moveTime = 0.3f;

    private readonly List<RectTransform> m_elements = new List<RectTransform>();
    private bool m_isDragging;
    private bool m_isMoving;
    private float m_moveFrom;
    private float m_moveTo;
    private float m_moveElapsed;

    public bool Moving => m_isDragging || m_isMoving;

    public int CurrentElement => Count == 0 ? 0 : Wrap(Mathf.RoundToInt(Page));

    public TopBanner CurrentBanner => Count == 0 ? null : m_elements[CurrentElement].GetComponent<TopBanner>();

    public int CurrentBannerIndex => CurrentBanner != null ? CurrentBanner.Index : 0;

    private int Count
    {
        get
        {
            m_elements.RemoveAll(e => e == null);
            return m_elements.Count;
        }
    }

    private float PageWidth => ((RectTransform)transform).rect.width;

    private float Page
    {
        get { return PageWidth > 0f ? -content.anchoredPosition.x / PageWidth : 0f; }
        set { content.anchoredPosition = new Vector2(-value * PageWidth, content.anchoredPosition.y); }
    }

    // Takes the content's children as the pages, in order, and shows the one at index.
    public void Reinit(int index, bool animate)
    {
        m_elements.Clear();
        for (int i = 0; i < content.childCount; i++)
        {
            m_elements.Add((RectTransform)content.GetChild(i));
        }
        if (animate)
        {
            MoveToIndex(index);
        }
        else
        {
            SetIndex(index);
        }
    }

    public void SetIndex(int index)
    {
        m_isMoving = false;
        if (Count > 0)
        {
            Page = Count + Wrap(index);
            Place();
        }
    }

    // Moves the shortest way round to the page of index (wrapped), forward on a tie.
    public void MoveToIndex(int index)
    {
        if (Count == 0)
        {
            return;
        }
        int step = Wrap(index - CurrentElement);
        if (step > Count / 2)
        {
            step -= Count;
        }
        StartMove(Mathf.Round(Page) + step);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        m_isDragging = IsActive();
        m_isMoving = false;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        Place();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        if (m_isDragging)
        {
            m_isDragging = false;
            StartMove(Mathf.Round(Page));
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_isDragging = false;
        m_isMoving = false;
    }

    protected override void LateUpdate()
    {
        if (content != null && Count > 0)
        {
            if (m_isMoving)
            {
                m_moveElapsed += Time.deltaTime;
                float t = m_moveTime > 0f ? Mathf.Clamp01(m_moveElapsed / m_moveTime) : 1f;
                Page = Mathf.Lerp(m_moveFrom, m_moveTo, Mathf.SmoothStep(0f, 1f, t));
                m_isMoving = t < 1f;
            }
            if (!Moving)
            {
                Page = Count + Mathf.Repeat(Page, Count);
            }
            Place();
        }
        base.LateUpdate();
    }

    private void StartMove(float page)
    {
        m_moveFrom = Page;
        m_moveTo = page;
        m_moveElapsed = 0f;
        m_isMoving = true;
    }

    // Each page goes to the slot of its index nearest the view, so there are pages on both sides of it.
    private void Place()
    {
        float page = Page;
        for (int i = 0; i < Count; i++)
        {
            float slot = i + Count * Mathf.Floor((page - i) / Count + 0.5f);
            m_elements[i].anchoredPosition = new Vector2(slot * PageWidth, m_elements[i].anchoredPosition.y);
        }
    }

    private int Wrap(int index)
    {
        return (index % Count + Count) % Count;
    }
}
