// Stand-in for UnityEngine.UI's auto layout: layout elements, groups, fitters, LayoutUtility and LayoutRebuilder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController
    {
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField]
        private bool m_IgnoreLayout;
        [SerializeField]
        private float m_MinWidth = -1f;
        [SerializeField]
        private float m_MinHeight = -1f;
        [SerializeField]
        private float m_PreferredWidth = -1f;
        [SerializeField]
        private float m_PreferredHeight = -1f;
        [SerializeField]
        private float m_FlexibleWidth = -1f;
        [SerializeField]
        private float m_FlexibleHeight = -1f;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
        /// <summary>
        /// Fixed at 1 here; Unity's LayoutElement has a settable layoutPriority that defaults to 1.
        /// </summary>
        public virtual int layoutPriority => 1;

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();
        [SerializeField]
        protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize;
        private Vector2 m_TotalPreferredSize;
        private Vector2 m_TotalFlexibleSize;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        protected RectTransform rectTransform => (RectTransform)transform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        // The active children that take part in the layout.
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform child in rectTransform)
            {
                // A disabled ignorer that asks to be ignored lets the child in here. Unity keeps a
                // child only if it has no ILayoutIgnorer or some ILayoutIgnorer on it returns
                // ignoreLayout false, whether or not that component is enabled.
                if (child is RectTransform rect && child.gameObject.activeInHierarchy
                    && !child.GetComponents<ILayoutIgnorer>().Any(i => i.ignoreLayout && (!(i is Behaviour b) || b.isActiveAndEnabled)))
                {
                    m_RectChildren.Add(rect);
                }
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => m_TotalMinSize.x;
        public virtual float preferredWidth => m_TotalPreferredSize.x;
        public virtual float flexibleWidth => m_TotalFlexibleSize.x;
        public virtual float minHeight => m_TotalMinSize.y;
        public virtual float preferredHeight => m_TotalPreferredSize.y;
        public virtual float flexibleHeight => m_TotalFlexibleSize.y;
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => m_TotalMinSize[axis];
        protected float GetTotalPreferredSize(int axis) => m_TotalPreferredSize[axis];
        protected float GetTotalFlexibleSize(int axis) => m_TotalFlexibleSize[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        protected float GetAlignmentOnAxis(int axis)
        {
            return axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;
        }

        // Where content of the given size starts on the axis, after the padding and the alignment's share of the surplus.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float surplus = rectTransform.rect.size[axis] - requiredSpaceWithoutPadding - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }

        protected void SetDirty()
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected override void OnEnable()
        {
            SetDirty();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing;
        [SerializeField]
        protected bool m_ChildForceExpandWidth = true;
        [SerializeField]
        protected bool m_ChildForceExpandHeight = true;
        [SerializeField]
        protected bool m_ChildControlWidth = true;
        [SerializeField]
        protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (axis == 0 ? m_ChildControlWidth : m_ChildControlHeight)
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                min = preferred = child.sizeDelta[axis];
                flexible = 0f;
            }
            if (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight)
            {
                flexible = Mathf.Max(flexible, 1f);
            }
        }

        // Along the stacking axis the children's sizes add up with spacing; across it the largest child counts.
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            bool across = isVertical ^ (axis == 1);
            float totalMin = pad, totalPreferred = pad, totalFlexible = 0f;
            foreach (RectTransform child in rectChildren)
            {
                GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                if (across)
                {
                    totalMin = Mathf.Max(min + pad, totalMin);
                    totalPreferred = Mathf.Max(preferred + pad, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                }
                else
                {
                    totalMin += min + m_Spacing;
                    totalPreferred += preferred + m_Spacing;
                    totalFlexible += flexible;
                }
            }
            if (!across && rectChildren.Count > 0)
            {
                totalMin -= m_Spacing;
                totalPreferred -= m_Spacing;
            }
            SetLayoutInputForAxis(totalMin, Mathf.Max(totalMin, totalPreferred), totalFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float alignment = GetAlignmentOnAxis(axis);
            if (isVertical ^ (axis == 1))
            {
                float inner = size - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
                foreach (RectTransform child in rectChildren)
                {
                    GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                    float required = Mathf.Clamp(inner, min, flexible > 0f ? size : preferred);
                    float start = GetStartOffset(axis, required);
                    if (control)
                    {
                        SetChildAlongAxis(child, axis, start, required);
                    }
                    else
                    {
                        SetChildAlongAxis(child, axis, start + (required - child.sizeDelta[axis]) * alignment);
                    }
                }
                return;
            }
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            float flexMultiplier = 0f;
            float surplus = size - GetTotalPreferredSize(axis);
            if (surplus > 0f)
            {
                if (GetTotalFlexibleSize(axis) == 0f)
                {
                    pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical));
                }
                else
                {
                    flexMultiplier = surplus / GetTotalFlexibleSize(axis);
                }
            }
            float minMaxLerp = GetTotalMinSize(axis) == GetTotalPreferredSize(axis) ? 0f
                : Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
            foreach (RectTransform child in rectChildren)
            {
                GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                float childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * flexMultiplier;
                if (control)
                {
                    SetChildAlongAxis(child, axis, pos, childSize);
                }
                else
                {
                    SetChildAlongAxis(child, axis, pos + (childSize - child.sizeDelta[axis]) * alignment);
                }
                pos += childSize + m_Spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup()
        {
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, true);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, true);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup()
        {
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, false);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, false);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2
        }

        [SerializeField]
        protected FitMode m_HorizontalFit;
        [SerializeField]
        protected FitMode m_VerticalFit;

        protected ContentSizeFitter()
        {
        }

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; SetDirty(); } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; SetDirty(); } }

        private void Fit(int axis)
        {
            FitMode fit = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            var rect = (RectTransform)transform;
            if (fit != FitMode.Unconstrained)
            {
                rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis,
                    fit == FitMode.MinSize ? LayoutUtility.GetMinSize(rect, axis) : LayoutUtility.GetPreferredSize(rect, axis));
            }
        }

        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);

        protected void SetDirty()
        {
            LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode
        {
            None = 0,
            WidthControlsHeight = 1,
            HeightControlsWidth = 2,
            FitInParent = 3,
            EnvelopeParent = 4
        }

        [SerializeField]
        private AspectMode m_AspectMode;
        [SerializeField]
        private float m_AspectRatio = 1f;

        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }

        // The ratio is width over height.
        public virtual void SetLayoutHorizontal()
        {
            // Unity's AspectRatioFitter leaves both SetLayout calls empty and resizes from its own
            // update when enabled or when dimensions change. Here the resize happens only in this
            // layout pass, for both axes.
            var rect = (RectTransform)transform;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    // With no RectTransform parent this still stretches the anchors and sets
                    // sizeDelta to zero, while Unity leaves the rect unchanged when there is no
                    // parent.
                    Vector2 parent = rect.parent is RectTransform p ? p.rect.size : Vector2.zero;
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    rect.anchoredPosition = Vector2.zero;
                    bool widthBound = (parent.y * m_AspectRatio < parent.x) ^ (m_AspectMode == AspectMode.FitInParent);
                    rect.sizeDelta = widthBound
                        ? new Vector2(0f, parent.x / m_AspectRatio - parent.y)
                        : new Vector2(parent.y * m_AspectRatio - parent.x, 0f);
                    break;
            }
        }

        public virtual void SetLayoutVertical()
        {
        }
    }

    public static class LayoutUtility
    {
        // The value of the highest-priority enabled layout element that gives one (not negative); ties take the largest.
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            // A null rect gives defaultValue here; Unity returns 0 whatever default is passed.
            float value = defaultValue;
            int priority = int.MinValue;
            foreach (ILayoutElement element in rect == null ? new ILayoutElement[0] : rect.GetComponents<ILayoutElement>())
            {
                if (element is Behaviour b && !b.isActiveAndEnabled || element.layoutPriority < priority)
                {
                    continue;
                }
                float v = property(element);
                if (v < 0f)
                {
                    continue;
                }
                if (element.layoutPriority > priority || v > value)
                {
                    value = v;
                    priority = element.layoutPriority;
                }
            }
            return value;
        }

        public static float GetMinSize(RectTransform rect, int axis)
        {
            return GetLayoutProperty(rect, e => axis == 0 ? e.minWidth : e.minHeight, 0f);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return Mathf.Max(GetMinSize(rect, axis), GetLayoutProperty(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight, 0f));
        }

        public static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return GetLayoutProperty(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight, 0f);
        }
    }

    // Lays out a root: inputs bottom-up and placement top-down, horizontal first, then vertical.
    public static class LayoutRebuilder
    {
        private static List<T> Enabled<T>(Component c) => c.GetComponents<T>().Where(x => !(x is Behaviour b) || b.isActiveAndEnabled).ToList();

        private static bool IsGroup(Transform t) => t is RectTransform && Enabled<ILayoutGroup>(t).Count > 0;

        private static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (!rect.gameObject.activeInHierarchy)
            {
                return;
            }
            if (IsGroup(rect))
            {
                foreach (Transform child in rect)
                {
                    if (child is RectTransform childRect)
                    {
                        Calculate(childRect, action);
                    }
                }
            }
            Enabled<ILayoutElement>(rect).ForEach(action);
        }

        private static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            List<ILayoutController> controllers = rect.gameObject.activeInHierarchy ? Enabled<ILayoutController>(rect) : new List<ILayoutController>();
            if (controllers.Count == 0)
            {
                return;
            }
            controllers.Where(c => c is ILayoutSelfController).ToList().ForEach(action);
            controllers.Where(c => !(c is ILayoutSelfController)).ToList().ForEach(action);
            foreach (Transform child in rect)
            {
                if (child is RectTransform childRect)
                {
                    Control(childRect, action);
                }
            }
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Control(layoutRoot, c => c.SetLayoutHorizontal());
            Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
            Control(layoutRoot, c => c.SetLayoutVertical());
        }

        // Every frame's pass lays out every root (nothing here reports changes to mark), so this needs no record.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }

        // The roots, parents before children: objects with a layout controller whose parent is not a layout group.
        internal static void RebuildAll()
        {
            foreach (GameObject go in GameObject.All().Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
            {
                RebuildUnder(go.transform);
            }
        }

        private static void RebuildUnder(Transform t)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            if (t is RectTransform rect && !IsGroup(t.parent) && Enabled<ILayoutController>(t).Count > 0)
            {
                ForceRebuildLayoutImmediate(rect);
            }
            foreach (Transform child in t)
            {
                RebuildUnder(child);
            }
        }
    }
}
