/*
 * Shows a generic scrolling grid of images through a fixed pool of reused renderers. Init sets the
 * image list and row count, creates the pool on first use or unbinds renderers whose slot no
 * longer matches, then jumps to index 0 and binds around it. Every scroll change calls
 * UpdateContentByRow, which binds the images near the current row to renderers. Update shows a
 * blocking plane during fast scrolls and forces a rebind once the speed drops below the loading
 * limit, so images skipped during a fling are loaded. Subclasses supply the prefab and the click
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class ImagesView<T> : BaseWindow where T : IViewableImage
{
    public Action<T> OnViewableImageClicked;

    protected List<T> m_images;

    /// <summary>
    /// -1 means no row has been bound yet, so the next UpdateContentByRow treats whatever row is
    /// current as new.
    /// </summary>
    protected int m_currentRowIndex = -1;
    [SerializeField]
    protected ScrollRect m_scrollRect;
    [SerializeField]
    protected CustomGrid m_grid;
    [SerializeField]
    [Tooltip("Max speed for loading images")]
    private int m_speedForLoading = 1000;
    [SerializeField]
    [Tooltip("Min speed for clicking")]
    private int m_blockSpeed = 500;
    [SerializeField]
    [Tooltip("Elements in grid")]
    private int m_elementsCount = 20;
    [SerializeField]
    [Tooltip("Update N elements from top row")]
    private int m_topImagesCount = 6;
    [SerializeField]
    [Tooltip("Update N elements from top row")]
    private int m_bottomImagesCount = 14;
    protected List<ViewableImageRenderer<T>> m_elements;
    [SerializeField]
    private GameObject m_blockPlane;
    [SerializeField]
    protected BigPreview m_bigPreview;

    /// <summary>
    /// Reports only the first renderer's Loaded state. Before the pool exists it is false.
    /// </summary>
    public virtual bool Inited
    {
        get
        {
            if (m_elements != null)
            {
                return m_elements[0].Loaded;
            }

            return false;
        }
    }
    /// <summary>
    /// Velocity from the previous frame, used by Update to notice when scrolling slows past
    /// m_speedForLoading.
    /// </summary>
    private Vector2 m_prevVelocity = Vector2.zero;

    protected virtual void Awake()
    {
        m_scrollRect.onValueChanged.AddListener(OnScrollRectScrolled);
    }

    public virtual void Init(List<T> images)
    {
        m_images = images;
        m_currentRowIndex = -1;
        // Row count rounded up, e.g. 5 images in 2 columns give 3 rows, 4 images in 3 columns 2.
        m_grid.RowCount = (images.Count + m_grid.ColumnCount - 1) / m_grid.ColumnCount;
        // The pool is built once and reused by later Init calls.
        if (m_elements == null || m_elements.Count == 0)
        {
            m_elements = new List<ViewableImageRenderer<T>>();
            for (int i = 0; i < m_elementsCount; i++)
            {
                GenerateElement();
            }
        }
        else
        {
            // UpdateContentByRow keeps a renderer found at its index, so one whose index now holds
            // another image, or none, is unbound to be bound again.
            m_elements.FindAll(a => a.Index >= images.Count || a.Index >= 0 && a.ViewableInfo.Id != images[a.Index].Id).ForEach(a => a.Index = -1);
        }
        // Jumping to index 0 before the forced bind makes the binding start from the first row.
        ShowIndex(0);
        UpdateContentByRow(true);
    }

    protected virtual ViewableImageRenderer<T> GenerateElement()
    {
        // Each new renderer starts unbound, with Index -1, under the grid, and sends taps and long
        // taps back to this view.
        ViewableImageRenderer<T> viewableImageRenderer = UnityEngine.Object.Instantiate(GetPrefab());
        viewableImageRenderer.transform.SetParent(m_grid.transform);
        viewableImageRenderer.transform.localScale = Vector3.one;
        viewableImageRenderer.gameObject.SetActive(true);
        viewableImageRenderer.Index = -1;
        viewableImageRenderer.SubscribePointer(this);
        m_elements.Add(viewableImageRenderer);
        return viewableImageRenderer;
    }

    protected abstract ViewableImageRenderer<T> GetPrefab();

    protected abstract void ClickElementHandler(T image, ViewableImageRenderer<T> renderer);

    public virtual void ShowIndex(int index)
    {
        m_grid.ShowIndex(index);
    }

    private void Update()
    {
        // The plane is shown while vertical speed exceeds m_blockSpeed in either direction, e.g.
        // above 500 or below -500 with the defaults.
        m_blockPlane.SetActive(m_scrollRect.velocity.y > m_blockSpeed || m_scrollRect.velocity.y < -m_blockSpeed);
        // Fires on the frame the speed falls past m_speedForLoading, e.g. from 1200 to 900 or from
        // -1200 to -900 with the default of 1000.
        if (
            (m_speedForLoading > 0 && m_prevVelocity.y > m_speedForLoading && m_scrollRect.velocity.y < m_speedForLoading) ||
            (m_prevVelocity.y < -m_speedForLoading && m_scrollRect.velocity.y > -m_speedForLoading)
           )
        {
            UpdateContentByRow(true);
        }
        m_prevVelocity = m_scrollRect.velocity;
    }

    public virtual void MoveToTop()
    {
        m_scrollRect.normalizedPosition = Vector2.up;
        m_scrollRect.velocity = Vector2.zero;
    }

    protected virtual void OnScrollRectScrolled(Vector2 pos)
    {
        UpdateContentByRow();
    }

    protected virtual void UpdateContentByRow(bool force = false)
    {
        int currentRow = m_grid.GetCurrentRow();
        // Rows outside the grid, as during overscroll, are ignored.
        if (currentRow < 0 || currentRow >= m_grid.RowCount)
        {
            return;
        }
        if (currentRow != m_currentRowIndex || force)
        {
            // Chooses which end of the sorted spare list to reuse. Scrolling down takes the lowest
            // indices, which are unbound renderers (-1) and then the rows left above. Otherwise
            // the highest indices are taken. On the first bind after Init the row index is -1, so
            // this counts as scrolling down.
            bool scrollingDown = currentRow > m_currentRowIndex;
            List<ViewableImageRenderer<T>> spare = m_elements.OrderBy((ViewableImageRenderer<T> a) => a.Index).ToList();
            m_currentRowIndex = currentRow;
            int loadDelay = 0;
            // Binds from m_topImagesCount items before the first item of the current row up to
            // m_bottomImagesCount after it. With the defaults of 6 and 14 that is 20 items, which
            // matches the pool size. A larger window would run out of spare renderers.
            for (int i = -m_topImagesCount; i < m_bottomImagesCount; i++)
            {
                // For example, with 2 columns at row 5, i from -6 to 13 covers items 4 to 23.
                int localIndex = m_currentRowIndex * m_grid.ColumnCount + i;
                if (localIndex < 0 || localIndex >= m_images.Count)
                {
                    continue;
                }
                ViewableImageRenderer<T> viewableImageRenderer = m_elements.FirstOrDefault((ViewableImageRenderer<T> a) => a.Index == localIndex);
                if (viewableImageRenderer == null)
                {
                    if (scrollingDown)
                    {
                        viewableImageRenderer = spare[0];
                    }
                    else
                    {
                        viewableImageRenderer = spare[spare.Count - 1];
                    }
                    viewableImageRenderer.Index = localIndex;
                    viewableImageRenderer.Clear();
                    viewableImageRenderer.Init(m_images[localIndex]);
                    viewableImageRenderer.gameObject.SetActive(true);
                    // During a fast scroll the renderer only shows a waiter. Update forces a
                    // rebind once the scroll slows, and that loads it.
                    if (m_scrollRect.velocity.y < m_speedForLoading && m_scrollRect.velocity.y > -m_speedForLoading)
                    {
                        // loadDelay staggers loads: each new load waits one more frame than the previous
                        // one.
                        viewableImageRenderer.LoadContent(loadDelay++);
                    }
                    else
                    {
                        viewableImageRenderer.ShowWaiter();
                    }
                    // Taking the renderer out of spare keeps it from being handed to a second slot
                    // in the same pass.
                    spare.Remove(viewableImageRenderer);
                }
                else
                {
                    if (!viewableImageRenderer.Loaded)
                    {
                        if (m_scrollRect.velocity.y < m_speedForLoading && m_scrollRect.velocity.y > -m_speedForLoading)
                        {
                            viewableImageRenderer.LoadContent(loadDelay++);
                        }
                        else
                        {
                            viewableImageRenderer.ShowWaiter();
                        }
                    }
                    spare.Remove(viewableImageRenderer);
                }
            }
            // Lets the grid place every renderer at the position for its new Index.
            m_grid.RepositionChildren();
        }
    }

    public virtual void LongTapElementHandler(T image, ViewableImageRenderer<T> renderer)
    {

    }

    public virtual void TapElementHandler(T image, ViewableImageRenderer<T> renderer)
    {

    }

    protected virtual void OnDestroy()
    {
    }
}
