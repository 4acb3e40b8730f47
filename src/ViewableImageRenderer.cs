/*
 * Base renderer for one pooled grid cell. Its Index is stored in the CustomGridChild required on
 * the same object. Init binds an image, and LoadContent runs the subclass's LoadContentInternal
 * after a given number of frames. Taps and long taps from a ButtonPointer are passed to the owning
 * view together with the bound image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CustomGridChild))]
public abstract class ViewableImageRenderer<T> : MonoBehaviour where T : IViewableImage
{
    private ImagesView<T> m_view;
    [SerializeField]
    private CustomGridChild m_layoutElement;
    [SerializeField]
    private Button m_button;
    [SerializeField]
    protected GameObject m_imageWaiter;

    /// <summary>
    /// Frame delay of a load that has not started yet. -1 means no load is pending.
    /// </summary>
    private int m_loadQueue = -1;

    public int Index
    {
        get
        {
            return m_layoutElement.Index;
        }
        set
        {
            m_layoutElement.Index = value;
        }
    }

    public abstract bool Loaded { get; }
    public abstract bool Locked { get; }
    public abstract Texture2D Texture { get; }

    protected T m_viewableInfo = default(T);
    public T ViewableInfo
    {
        get
        {
            return m_viewableInfo;
        }
    }

    public virtual void Init(T viewableInfo)
    {
        this.m_viewableInfo = viewableInfo;
        // Fetches the layout element from the same object when the serialized reference is empty.
        if (m_layoutElement == null)
        {
            m_layoutElement = GetComponent<CustomGridChild>();
        }
    }

    public void LoadContent(int loadQueue = 0)
    {
        // Coroutines cannot start on an inactive object, so the request is deferred; one that a deactivation
        // stopped before it ran is taken up again in OnEnable too.
        m_loadQueue = loadQueue;
        if (isActiveAndEnabled)
        {
            StartCoroutine(LoadContentCoroutine(loadQueue));
        }
    }

    private IEnumerator LoadContentCoroutine(int loadQueue = 0)
    {
        // Waits loadQueue frames, e.g. 3 gives three yields before loading and 0 loads at once.
        for (int i = 0; i < loadQueue; i++)
        {
            yield return null;
        }
        // The pending marker is cleared before loading, so a later OnEnable does not start the
        // same load again.
        m_loadQueue = -1;
        LoadContentInternal();
        yield break;
    }

    protected abstract void LoadContentInternal();

    public virtual void Clear()
    {
        // After Clear, taps pass the default value of T until Init binds a new image.
        m_viewableInfo = default(T);
    }

    public void SubscribeClick(Action<T, ViewableImageRenderer<T>> handler)
    {
        m_button.onClick.AddListener(delegate
        {
            handler.SafeInvoke(m_viewableInfo, this);
        });
    }

    public void SubscribePointer(ImagesView<T> view)
    {
        ButtonPointer buttonPointer = m_button.GetComponent<ButtonPointer>();
        m_view = view;
        if (buttonPointer != null)
        {
            // Without a ButtonPointer only m_view is set, and no taps or long taps are forwarded.
            buttonPointer.InitTap(OnTap);
            buttonPointer.InitLongTap(OnLongTap);
        }
    }

    public void OnTap()
    {
        m_view.TapElementHandler(m_viewableInfo, this);
    }

    public void OnLongTap()
    {
        m_view.LongTapElementHandler(m_viewableInfo, this);
    }

    public void SubscribePointUp(Action<T, ViewableImageRenderer<T>> handler)
    {
        ButtonPointer buttonPointer = m_button.GetComponent<ButtonPointer>();
    }

    public abstract void ShowWaiter();

    protected virtual void OnEnable()
    {
        if (m_loadQueue >= 0)
        {
            StartCoroutine(LoadContentCoroutine(m_loadQueue));
        }
    }

    protected IEnumerator ShowWaiterDelay()
    {
        // After two seconds the waiter is shown only if the content has still not loaded, and
        // hidden otherwise.
        yield return new WaitForSeconds(2f);
        if (!Loaded)
        {
            m_imageWaiter.SetActive(true);
        }
        else
        {
            m_imageWaiter.SetActive(false);
        }
    }
}
