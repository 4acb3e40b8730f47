/*
 * Reserves vertical space for a banner ad, and collapses to zero height when NoAds is set. Awake
 * works out the pixel budget and subscribes to purchases. The coroutine waits until the store
 * wrapper is ready and the A/B group is resolved, then derives Height and the stored size.
 * UpdateVisibility applies that size to the RectTransform and LayoutElement, and it runs again
 * after every purchase.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public partial class BannerSpace: MonoBehaviour
{
	[SerializeField] RectTransform m_canvas;

	float m_pixels = 50;
	[SerializeField] float m_additionalPixels;

	public float Height { get; private set; } 
	
	LayoutElement m_layoutElement;

	public BannerSpace()
	{
		m_sizeDelta = Vector2.zero;
		m_pixels = 50;
	}

	void Awake()
	{
		IAPWrapper.Instance.OnPurchase += OnPurchaseHandler;
		m_layoutElement = GetComponent<LayoutElement>();

		// Tablets get a base of 90 pixels and phones 50, plus the inspector extra; a tablet with
		// 10 extra gives 100.
		m_pixels = (MySystemInfo.IsTablet? 90: 50) + m_additionalPixels;
		// Last: with the store ready and the group known the coroutine ends at once, so it needs the height and element.
		StartCoroutine(InitCoroutine());
	}

	IEnumerator InitCoroutine()
	{
		while(!IAPWrapper.Ready)
			yield return null;
		
		while(CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.SEARCHING)
			yield return null;

		var density = ScreenToolWrapper.Density;

		// Converts screen pixels into canvas units and scales by density: 50 px on a 1000-px-high
		// screen with a 1600-unit canvas and density 2 gives 50/1000*1600*2 = 160.
		Height = m_pixels / Screen.height * m_canvas.rect.height * density;

		m_sizeDelta = new Vector2(0, Height);

		UpdateVisibility();	 
	}

	void OnPurchaseHandler(bool success, SubscriptionType type)
	{
		UpdateVisibility();
	}

	void UpdateVisibility()
	{
		// Resizing waits while the group is unresolved; the coroutine calls this again once the
		// group is known.
		if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.SEARCHING)
			return;

		if(IAPWrapper.Instance.NoAds)
		{
			(transform as RectTransform).sizeDelta = Vector2.zero;
			if(m_layoutElement != null)
				m_layoutElement.preferredHeight = m_layoutElement.minHeight = 0;
		}
		else
		{
			(transform as RectTransform).sizeDelta = m_sizeDelta;
			if(m_layoutElement != null)
				m_layoutElement.preferredHeight = m_layoutElement.minHeight = 0;

			if(m_layoutElement != null)
				m_layoutElement.preferredHeight = m_layoutElement.minHeight = m_sizeDelta.y;

			gameObject.transform.SetSiblingIndex(gameObject.transform.GetSiblingIndex() + 1);
		}
	}

	void OnDestroy()
	{
		IAPWrapper.Instance.OnPurchase -= OnPurchaseHandler;
	}
}
