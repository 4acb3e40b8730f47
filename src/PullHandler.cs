/*
 * Lets the user pull a UI element down from its rest position and, on release, fires PullAction
 * and animates the element back to zero. OnBeginDrag starts a pull and records the pointer
 * position, OnDrag moves the element down by the pointer's downward travel, and OnEndDrag decides
 * whether to fire the action. The m_isPulling flag, shared by all three handlers, controls each
 * step.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public partial class PullHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private RectTransform m_TargetRectTransform;

    private bool m_isPulling;

    public Action PullAction;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A pull can start only while the element rests near y = 0 (at most 0.1), so drags made
        // during the return animation are ignored.
        if (m_TargetRectTransform.anchoredPosition.y <= 0.1f)
        {
            m_isPulling = true;
            m_startDragMousePos = Input.mousePosition;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_isPulling)
        {
            return;
        }
        var pullDist = m_startDragMousePos.y - Input.mousePosition.y;
        // Moving the pointer above the start point cancels the pull for the rest of this drag.
        if (pullDist < 0f)
        {
            m_isPulling = false;
            return;
        }
        var pos = m_TargetRectTransform.anchoredPosition;
        // Updates stop once the element is already below -100, so it can overshoot by one frame's
        // movement but then stops following.
        if (pos.y < -100)
        {
            return;
        }

        m_TargetRectTransform.anchoredPosition = new Vector2(
            m_TargetRectTransform.anchoredPosition.x,
            -(pullDist));
        Debug.Log("start m pos " + m_startDragMousePos.y + " m pos  " + Input.mousePosition.y + " \n  " + m_TargetRectTransform.anchoredPosition.y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_isPulling)
        {
            return;
        }
        var pullDist = m_startDragMousePos.y - Input.mousePosition.y;

        // The distance is measured from the drag start, so ending more than 1 pixel below it
        // triggers the action and the return animation.
        if (pullDist > 1f)
        {
            Debug.Log("do some");
            PullAction.SafeInvoke();
            StartCoroutine(LerpBackPosition());
        }
        m_isPulling = false;
    }

    public IEnumerator LerpBackPosition()
    {
        var startPos = m_TargetRectTransform.anchoredPosition;
        var timeLength = 0.1f;
        var timeToArrive = Time.time + timeLength;

        while (Time.time < timeToArrive)
        {
            // For example, with 0.05 s of the 0.1 s left, progress is 0.5.
            var progress = 1 - (timeToArrive - Time.time) / timeLength;
            m_TargetRectTransform.anchoredPosition = Vector3.Lerp(startPos, Vector2.zero, progress);
            yield return null;
        }
        // Sets the position to exactly zero, because progress on the last frame is still below 1.
        m_TargetRectTransform.anchoredPosition = Vector2.zero;
    }
}
