/*
 * Runs the top-banner carousel. After m_deltaTimeNextBanner seconds without scroll movement it
 * advances to the next index via MoveToIndex. It tracks the current element of the infinite scroll
 * rect, calls OnSelected on the banner nearest the view when that changes, and highlights the
 * matching pagination point. TopBannersControllerPtr must be set before OnInited and before
 * disable, pause or scroll callbacks, which read it without a null check. An in-app window open
 * suspends scroll handling and auto-advance, and the current banner is reselected once the window
 * closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class TopBannersAutoSwitcher : MonoBehaviour
{
	/// <summary>
	/// Last banner reported through OnSelected; a change triggers a new selection.
	/// </summary>
	TopBanner nearestBanner;
    int nearestIndex;
    private float minDistance = 0;
    
	[SerializeField] private PositScrollRectInfinity m_positScrollRect;
	[SerializeField] private int m_deltaTimeNextBanner = 3;
	/// <summary>
	/// Time.time after which auto-advance fires; pushed forward on every movement or index change.
	/// </summary>
	private float m_timeNextBanner = -1;
	/// <summary>
	/// Last seen CurrentBannerIndex, used to detect a banner change while the element index stays
	/// the same.
	/// </summary>
	private int m_currentBannerOrder = 0;
	public PositScrollRectInfinity PositScrollRect
	{
		get
		{
			return m_positScrollRect;
		}
	}

	
	private int m_currentIndex;
	public int CurrentIndex
	{
		get
		{
			return m_currentIndex;
		}
	}
	
	public TopBannersController TopBannersControllerPtr
	{
		get;
		set;
	}
	
	public void OnInited()
	{
		CoroutineController.Instance.StartCoroutine(InitCoroutine());
	}
	
	private IEnumerator InitCoroutine()
	{
		// Runs on CoroutineController and yields a frame before each step, deferring the point
		// update and the reinit to later frames.
		yield return null;
		
		UpdatePoint();
		
		yield return null;
		
		if (TopBannersControllerPtr.ActiveBanners.Count > 0 && m_positScrollRect!=null)
		{
			m_positScrollRect.Reinit(0,false);
			// Forced so the first banner is selected even though the index is already 0.
			OnIndexChanged(0,true);
		}
	}
    
    private void Awake()
    {
        m_positScrollRect.onValueChanged.AddListener(OnScrollChanged);
    }

    public void OnScrollChanged(Vector2 pos)
    {
        OnScrollValueChanged();
    }
    
    private void OnScrollValueChanged(bool force = false)
    {
		if (TopBannersControllerPtr.ActiveBanners.Count < 1)
		{
			return;
		}

		if (m_currentIndex < 0 || m_currentIndex > TopBannersControllerPtr.ActiveBanners.Count - 1)
		{
			return;
		}

		if (!isActiveAndEnabled)
        {
            return;
        }
        
        if (WindowManager.Instance.IsAnyInappWindow())
        {
            return;
        }
        
        if (nearestBanner == null)
        {
            nearestBanner = TopBannersControllerPtr.ActiveBanners[m_currentIndex];
            nearestIndex = 0;
        }

        // Picks the banner whose local x is closest to the container's absolute x. For example,
        // xPos 760 with banners at 0, 750 and 1500 gives distances 760, 10 and 740, so index 1
        // wins. The 50000 start value is an upper bound the first distance replaces.
        float xPos = Math.Abs(TopBannersControllerPtr.TopBannerContainer.anchoredPosition.x);
        
        
        float nearestDistance = 50000;
        for (int i = 0; i < TopBannersControllerPtr.ActiveBanners.Count; i++)
        {
            float distance = xPos - TopBannersControllerPtr.ActiveBanners[i].transform.localPosition.x;
            distance = Math.Abs(distance);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestIndex = i;
            }
        }

        if (nearestBanner != TopBannersControllerPtr.ActiveBanners[nearestIndex])
        {
            nearestBanner = TopBannersControllerPtr.ActiveBanners[nearestIndex];
            nearestBanner.OnSelected();
        }
    }
    
    private void OnDisable()
    {
		// Stores the element in view and snaps the scroll rect to it, so enabling again resumes at
		// the same banner.
		if (TopBannersControllerPtr.ActiveBanners.Count <= 0)
		{
			return;
		}
        m_currentIndex = m_positScrollRect.CurrentElement;
        m_positScrollRect.SetIndex(m_currentIndex);
        UpdatePoint();
    }

	private bool iapWasOpened = false;
	private void LateUpdate()
	{
		if (!isActiveAndEnabled)
        {
            return;
        }

        // Inside an in-app window nothing else runs. The flag makes the banner reselect once the
        // window closes, which restores its status-bar style.
        if (WindowManager.Instance.IsAnyInappWindow())
	    {
	        iapWasOpened = true;
            return;
	    }
        else if (iapWasOpened)
        {
            if (m_positScrollRect.CurrentBanner != null)
            {
                m_positScrollRect.CurrentBanner.OnSelected();
            }
            iapWasOpened = false;
        }

		// Dragging or animating restarts the countdown, so auto-advance waits a full interval
		// after motion stops.
		if (m_positScrollRect.Moving)
		{
			m_timeNextBanner = Time.time + m_deltaTimeNextBanner;
			return;
		}
        if (m_currentIndex != m_positScrollRect.CurrentElement)
        {
			if (m_positScrollRect.CurrentElement >= 0
				&& m_positScrollRect.CurrentElement < TopBannersControllerPtr.ActiveBanners.Count )
			{
	            OnIndexChanged (m_positScrollRect.CurrentElement);
			}
		}else if (m_currentBannerOrder != m_positScrollRect.CurrentBannerIndex)
        {
            m_currentBannerOrder = m_positScrollRect.CurrentBannerIndex;
            OnIndexChanged(m_currentIndex, true);
        }
        
		// Auto-advance increments the stored index and asks the scroll rect to move there, and the
		// countdown restarts from now.
		if(Time.time > m_timeNextBanner
		   && TopBannersControllerPtr.ActiveBanners.Count > 0
		   && m_positScrollRect != null
	     )
        {
			m_timeNextBanner = Time.time + m_deltaTimeNextBanner;
			m_currentIndex ++;
			m_positScrollRect.MoveToIndex(m_currentIndex);
			UpdatePoint();
		}
	}

	private void OnIndexChanged(int index, bool isForce = false)
    {
		// Out-of-range indexes are ignored, and so is the unchanged index unless forced. With 3
		// banners, index 3 or -1 returns.
		if (index >= TopBannersControllerPtr.ActiveBanners.Count
			|| index < 0
			|| (m_currentIndex == index && !isForce))
        {
            return;
        }
        m_currentIndex = index;
        // Recomputes the nearest banner before selecting the scroll rect's current one, unless an
        // in-app window is open.
        OnScrollValueChanged(true);
		if (m_positScrollRect.CurrentBanner != null)
		{
            var isAnyWindow = false;
            if (WindowManager.Instance != null)
            {
                isAnyWindow = WindowManager.Instance.IsAnyInappWindow();
            }
            if (!isAnyWindow)
            {
                m_positScrollRect.CurrentBanner.OnSelected();
            }
		}
		UpdatePoint();
		
		m_timeNextBanner = Time.time + m_deltaTimeNextBanner;
	}

	private void UpdatePoint()
	{
	    // Unity's overloaded == is true for a destroyed object; this matters because UpdatePoint
	    // can run from the init coroutine on another object.
	    if (this == null || gameObject == null)
	    {
	        return;
	    }
		// Pagination is hidden when there is one point or none.
		TopBannersControllerPtr.PointsContainer.gameObject.SetActive(TopBannersControllerPtr.Points.Count>1);
		if (m_currentIndex >= TopBannersControllerPtr.ActiveBanners.Count
			|| m_currentIndex < 0
			)
		{
			return;
		}
		
		// Clamps to the last point: CurrentBannerIndex 5 with 3 points highlights point 2. That
		// point gets alpha 1, and the others 0.4.
		int pointIndex = Mathf.Min(m_positScrollRect.CurrentBannerIndex,TopBannersControllerPtr.Points.Count-1);
		
		for (int i = 0; i < TopBannersControllerPtr.Points.Count; i++)
		{
			if (i == pointIndex)
			{
				TopBannersControllerPtr.Points[i].SetAlpha(1);
			}
			else
			{
				TopBannersControllerPtr.Points[i].SetAlpha(0.4f);
			}
		}
	}
	
	 private void OnEnable()
     {
		// OnEnable can run before the controller is assigned, so the resync waits for it.
		if (TopBannersControllerPtr != null)
		{
			m_currentIndex = m_positScrollRect.CurrentElement;
			m_positScrollRect.SetIndex(m_currentIndex);

			m_timeNextBanner = Time.time + m_deltaTimeNextBanner;
			UpdatePoint();
		}
     }
	 
	 private void OnApplicationPause(bool pauseStatus)
	 {
		// Only acts when pausing: it saves and snaps to the current element and restarts the
		// countdown.
		if (!pauseStatus || TopBannersControllerPtr.ActiveBanners.Count <= 0)
		{
			return;
		}
		 m_currentIndex = m_positScrollRect.CurrentElement;
		 m_positScrollRect.SetIndex(m_currentIndex);
		 m_timeNextBanner = Time.time + m_deltaTimeNextBanner;
		 UpdatePoint();
	 }
}
