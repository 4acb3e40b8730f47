using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A screen or popup under the main canvas. It opens and closes at once or with a slide from the side the
/// style names, and tells its listeners when the open or close starts and ends. It declares no engine
/// messages of its own, so the subclasses' Awake, OnEnable and OnDestroy are the ones that run.
/// </summary>
public abstract class BaseWindow : MonoBehaviour, IBaseWindow
{
    private const float SlideTime = 0.3f;

    protected Canvas m_canvas;

    public Action OnStartOpen { get; set; }
    public Action OnOpen { get; set; }
    public Action OnStartClose { get; set; }
    public Action OnClose { get; set; }

    protected abstract string WindowName { get; }

    public virtual bool EnableBanner
    {
        get { return true; }
    }

    public virtual void InitCanvas(Canvas canvas, bool setClosePosition = true)
    {
        m_canvas = canvas;
        if (setClosePosition)
        {
            gameObject.SetActive(false);
        }
    }

    public void Open()
    {
        Open(WindowOpenStyle.None);
    }

    public void Open(WindowOpenStyle style)
    {
        gameObject.SetActive(true);
        OnStartOpen.SafeInvoke();
        SendActiveScreenEvent();
        StartCoroutine(Slide(style, true, () => OnOpen.SafeInvoke()));
    }

    public void DeferredOpen(float time = 0.1f)
    {
        DeferredOpen(WindowOpenStyle.None, time);
    }

    public void DeferredOpen(WindowOpenStyle style, float time = 0.1f)
    {
        gameObject.SetActive(true);
        StartCoroutine(OpenLater(style, time));
    }

    private IEnumerator OpenLater(WindowOpenStyle style, float time)
    {
        yield return new WaitForSeconds(time);
        Open(style);
    }

    // Shows the window in its place at once, without the open events.
    public void FastOpen()
    {
        gameObject.SetActive(true);
        ((RectTransform)transform).anchoredPosition = Vector2.zero;
        SendActiveScreenEvent();
    }

    public bool Close()
    {
        return Close(WindowOpenStyle.None);
    }

    public bool Close(WindowOpenStyle style)
    {
        if (!isActiveAndEnabled)
        {
            return false;
        }
        OnStartClose.SafeInvoke();
        StartCoroutine(Slide(style, false, () =>
        {
            gameObject.SetActive(false);
            OnClose.SafeInvoke();
        }));
        return true;
    }

    public void FastClose()
    {
        gameObject.SetActive(false);
    }

    public void SendActiveScreenEvent()
    {
        if (!string.IsNullOrEmpty(WindowName))
        {
            CalroRexPluginWrapper.Instance.SetActiveScreen(WindowName);
        }
    }

    public virtual void CloseButtonClick()
    {
        WindowManager.Instance.CloseMe(this);
    }

    public virtual void BackButtonClick()
    {
        CloseButtonClick();
    }

    // Moves the window between its place and the screen side that the style names.
    private IEnumerator Slide(WindowOpenStyle style, bool open, Action done)
    {
        var rect = (RectTransform)transform;
        Vector2 size = rect.rect.size;
        Vector2 side = style == WindowOpenStyle.FromRight ? new Vector2(size.x, 0f)
            : style == WindowOpenStyle.FromLeft ? new Vector2(-size.x, 0f)
            : style == WindowOpenStyle.FromBottom ? new Vector2(0f, -size.y)
            : Vector2.zero;
        Vector2 from = open ? side : Vector2.zero;
        Vector2 to = open ? Vector2.zero : side;
        for (float t = 0f; t < SlideTime && style != WindowOpenStyle.None; t += Time.deltaTime)
        {
            rect.anchoredPosition = Vector2.Lerp(from, to, t / SlideTime);
            yield return null;
        }
        rect.anchoredPosition = to;
        done();
    }
}
