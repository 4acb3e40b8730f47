using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class IosBackSwipeComponent : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
	[SerializeField]
	private IosBackSwipeEvent m_onIosBackSwipe = new IosBackSwipeEvent();

	[SerializeField]
	private Action m_swipeReceiver = null;
	
    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    //드래그 끝
    public void OnEndDrag(PointerEventData eventData)
    {
		// Compares a screen-space pointer position against half the parent's rect width, taken from
		// canvas units to screen pixels by the canvas's scale, so the test only lines up when the
		// parent spans the screen from x = 0.
		if(eventData.position.x > ((RectTransform)transform.parent).rect.width * GetComponentInParent<Canvas>().scaleFactor/2f)
		{
			if(m_onIosBackSwipe != null)
			{
				m_onIosBackSwipe.Invoke();
			}
		}		
    }

	//pointer click이 먹히지 않아서 넘겨 주기로 함.
    public void OnPointerClick(PointerEventData eventData)
	{
		GraphicRaycaster raycaster = GetComponentInParent<GraphicRaycaster>();
		List<RaycastResult> hits = new List<RaycastResult>();
		raycaster.Raycast(eventData, hits);
		
		bool foundSelf = false;
		// Raycast results come sorted front to back, so the hit just after this object is the
		// element directly beneath it; only that one receives the click.
		for(int i=0; i<hits.Count; ++i)
		{
			if(foundSelf)
			{
				RaycastResult hit = hits[i];
				// Sends the message upward so a parent can handle the click when the hit object
				// has no handler.
				hit.gameObject.SendMessageUpwards("OnPointerClick", eventData);
				break;
			}
			
			if(hits[i].gameObject == this.gameObject)
				foundSelf = true;
		}
    }

	[Serializable]
	public class IosBackSwipeEvent : UnityEngine.Events.UnityEvent {};
}
