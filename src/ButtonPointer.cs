using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class ButtonPointer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Action actionTap;
    Action actionLongTap;

    IViewableImage currentType;
    ViewableImageRenderer<IViewableImage> currentRenderer;
    Coroutine pressingCoroutine;    
    bool longTapPressed;

    bool isPressed;

    public void InitTap(Action actionTap)
    {
        this.actionTap = actionTap;
    }

    public void InitLongTap(Action actionLongTap)
    {
        this.actionLongTap = actionLongTap;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        mousePos = Input.mousePosition;
        OnPointDown();
    }

    // 마우스 타이머 (타임을 정해놓고, 일정거리 내에서만 움직거리다가 때면)
    public void OnPointerUp(PointerEventData eventData)
    {
        Vector2 currentPos = Input.mousePosition;
        float moveDistance = Vector2.Distance(currentPos, mousePos);
        float tapDistance = 3;


#if UNITY_ANDROID
        tapDistance = 4.5f;
#endif

        if (moveDistance > tapDistance) {
            longTapPressed = false;
            isPressed = false;
            return;
        }
        OnPointUp();
    }

    public void OnPointDown()
    {
        if (pressingCoroutine != null) StopCoroutine(pressingCoroutine);
        pressingCoroutine = StartCoroutine(Pressing());
        isPressed = true;
    }

    public void OnPointUp()
    {
        if (!longTapPressed)
            actionTap.SafeInvoke();

        longTapPressed = false;
        isPressed = false;
    }

    public IEnumerator Pressing()
    {
        yield return new WaitForSeconds(0.5f);

        if (isPressed)
        {
            actionLongTap.SafeInvoke();
            isPressed = false;
            longTapPressed = true;
        }
    }
}
