using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resizes a RectTransform to fit the size of its content.
/// </summary>
///
/// <remarks>
/// The size can be controlled horizontally, vertically or both.
/// It can be set to use the minimum size or preferred size of a
/// <see cref="UnityEngine.UI.ILayoutElement"/> such as <see cref="UnityEngine.UI.LayoutElement"/>.
/// </remarks>
/// <example>
/// <code>
/// using UnityEngine;
/// using UnityEngine.UI;
///
/// // RectTransform components used in this example
///
/// public class ContentSizeFitterExample : MonoBehaviour
/// {
///     void Start()
///     {
///         //Adds ContentSizeFitter to GameObject
///         ContentSizeFitter contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
///
///         contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
///         contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
///     }
/// }
/// </code>
/// </example>
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class CustomContentSizeFitter : ContentSizeFitter{
    /// <summary>
    /// Keeps its own rect cache and tracker instead of the base class's.
    /// </summary>
    [NonSerialized] private RectTransform m_Rect;
    private DrivenRectTransformTracker m_Tracker;
    private float m_prevWidth = 0;
    public float MaxWidth = 0;
    public float Extra = 20;

    protected CustomContentSizeFitter(){
    }

    protected override void Awake(){
        base.Awake();
        // Outside edit mode, fitting only runs during the first second. After that the component
        // disables itself, so the size stays fixed.
        Invoke("Disable",1f);
    }

    private RectTransform rectTransform{
        get{
            if (m_Rect == null)
                m_Rect = GetComponent<RectTransform>();
            return m_Rect;
        }
    }

    private void HandleSelfFittingAlongAxis(int axis){
        FitMode fitting = (axis == 0 ? horizontalFit : verticalFit);
        if (fitting == FitMode.Unconstrained){
            // Keep a reference to the tracked transform, but don't control its properties:
            m_Tracker.Add(this, rectTransform, DrivenTransformProperties.None);
            return;
        }

        m_Tracker.Add(this, rectTransform,
            (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY));

        // Set size to min or preferred size
        if (fitting == FitMode.MinSize){
            // m_Rect is read directly here because the rectTransform getter above has already
            // filled it.
            rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis) axis,
                LayoutUtility.GetMinSize(m_Rect, axis));
        } else{
            // With MaxWidth set, width is the preferred width plus Extra, capped at MaxWidth. For
            // example, 150 + 20 capped at 160 gives 160.
            if (axis == 0 && MaxWidth > 0){
                float prefSize = Mathf.Min(LayoutUtility.GetPreferredSize(m_Rect, axis) + Extra, MaxWidth);
                rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis) axis, prefSize);
                // SetDirty is sent upward only when the width changes. This stops parents from
                // being re-laid out on every pass.
                if (prefSize != m_prevWidth){
                    m_prevWidth = prefSize;
                    SendMessageUpwards("SetDirty");
                }
            } else{
                rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis) axis,
                    LayoutUtility.GetPreferredSize(m_Rect, axis));
            }
        }
    }

    /// <summary>
    /// Calculate and apply the horizontal component of the size to the RectTransform
    /// </summary>
    public override void SetLayoutHorizontal(){
        // The tracker is cleared only here. The horizontal pass runs before the vertical one, so
        // both axes' driven properties are kept.
        m_Tracker.Clear();
        HandleSelfFittingAlongAxis(0);
    }

    /// <summary>
    /// Calculate and apply the vertical component of the size to the RectTransform
    /// </summary>
    public override void SetLayoutVertical(){
        HandleSelfFittingAlongAxis(1);
    }

    private void Disable(){
        if (Application.isPlaying){
            enabled = false;
        }
    }
}
