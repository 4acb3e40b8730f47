// Stand-in for UnityEngine.UI's controls: Selectable, Button and ScrollRect.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private bool m_Interactable = true;
        private bool m_PointerDown;

        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.Allows(gameObject, g => g.interactable);
        }

        /// <summary>
        /// Only the press state is recorded in this stub; Unity's Selectable also makes the pressed
        /// object the EventSystem's selected object and updates its visual transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            m_PointerDown = eventData.button == PointerEventData.InputButton.Left && IsInteractable();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            m_PointerDown = false;
        }
    }

    /// <summary>
    /// Only pointer clicks invoke onClick in this stub, whereas Unity's Button also invokes it on a
    /// submit event.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    // Dragging moves the content with the pointer; on release it keeps moving with decaying velocity, and past the
    // view's edges it springs back (Elastic) or stops (Clamped). Bounds are the content's rect in the view's space.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private RectTransform m_Viewport;
        [SerializeField]
        private bool m_Horizontal = true;
        [SerializeField]
        private bool m_Vertical = true;
        [SerializeField]
        private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField]
        private float m_Elasticity = 0.1f;
        [SerializeField]
        private bool m_Inertia = true;
        [SerializeField]
        private float m_DecelerationRate = 0.135f;
        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private bool m_Dragging;
        private Vector2 m_PointerStart;
        private Vector2 m_ContentStart;
        private Rect m_ViewBounds;
        private Rect m_ContentBounds;
        private Vector2 m_PrevPosition;
        private bool m_PrevDataPending;
        private Rect m_PrevViewBounds;
        private Rect m_PrevContentBounds;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        // As after the layout pass that enabling asks for: the current place counts as seen, so no change is reported.
        protected override void OnEnable()
        {
            base.OnEnable();
            m_PrevDataPending = true;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        /// <summary>
        /// The pointer's screen position is used directly as a world point, with no camera; Unity
        /// converts it through the event's camera, so the two agree only where screen and world
        /// coordinates coincide, as on an overlay canvas.
        /// </summary>
        private Vector2 LocalCursor(PointerEventData eventData) => ViewRect.InverseTransformPoint(eventData.position);

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            UpdateBounds();
            m_PointerStart = LocalCursor(eventData);
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            UpdateBounds();
            Vector2 position = m_ContentStart + LocalCursor(eventData) - m_PointerStart;
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                for (int axis = 0; axis < 2; axis++)
                {
                    if (offset[axis] != 0f)
                    {
                        position[axis] -= RubberDelta(offset[axis], m_ViewBounds.size[axis]);
                    }
                }
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Dragging = false;
            }
        }

        // Past the edge, the content follows less and less of the pointer.
        private static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            UpdateBounds();
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, float.PositiveInfinity, dt);
                        m_Velocity[axis] = Mathf.Abs(speed) < 1f ? 0f : speed;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f)
                        {
                            m_Velocity[axis] = 0f;
                        }
                        position[axis] += m_Velocity[axis] * dt;
                    }
                    else
                    {
                        m_Velocity[axis] = 0f;
                    }
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    position += CalculateOffset(position - m_Content.anchoredPosition);
                }
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia)
            {
                m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - m_PrevPosition) / dt, dt * 10f);
            }
            bool changed = m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition;
            if (changed)
            {
                if (!m_PrevDataPending)
                {
                    m_OnValueChanged.Invoke(normalizedPosition);
                }
                m_PrevPosition = m_Content.anchoredPosition;
                m_PrevViewBounds = m_ViewBounds;
                m_PrevContentBounds = m_ContentBounds;
            }
            m_PrevDataPending = false;
        }

        private void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }
            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        // Content smaller than the view counts as the view's size, placed by the content's pivot.
        private void UpdateBounds()
        {
            m_ViewBounds = ViewRect.rect;
            if (m_Content == null)
            {
                m_ContentBounds = new Rect();
                return;
            }
            // Only corners 0 and 2 are taken, so rotated content gets other bounds than in Unity,
            // which encloses all four corners.
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = ViewRect.InverseTransformPoint(corners[0]);
            Vector2 max = ViewRect.InverseTransformPoint(corners[2]);
            Vector2 size = max - min;
            Vector2 center = (min + max) / 2f;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = m_ViewBounds.size[axis] - size[axis];
                if (excess > 0f)
                {
                    center[axis] -= excess * (m_Content.pivot[axis] - 0.5f);
                    size[axis] = m_ViewBounds.size[axis];
                }
            }
            m_ContentBounds = new Rect(center - size / 2f, size);
        }

        // How far the content, moved by delta, must move back to stay over the view.
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Vector2 min = m_ContentBounds.min + delta;
            Vector2 max = m_ContentBounds.max + delta;
            if (m_Horizontal)
            {
                if (min.x > m_ViewBounds.xMin)
                {
                    offset.x = m_ViewBounds.xMin - min.x;
                }
                else if (max.x < m_ViewBounds.xMax)
                {
                    offset.x = m_ViewBounds.xMax - max.x;
                }
            }
            if (m_Vertical)
            {
                if (max.y < m_ViewBounds.yMax)
                {
                    offset.y = m_ViewBounds.yMax - max.y;
                }
                else if (min.y > m_ViewBounds.yMin)
                {
                    offset.y = m_ViewBounds.yMin - min.y;
                }
            }
            return offset;
        }

        // 0 shows the content's start (left or bottom), 1 its end.
        private float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            if (m_ContentBounds.size[axis] <= m_ViewBounds.size[axis])
            {
                return m_ViewBounds.min[axis] > m_ContentBounds.min[axis] ? 1f : 0f;
            }
            return (m_ViewBounds.min[axis] - m_ContentBounds.min[axis]) / (m_ContentBounds.size[axis] - m_ViewBounds.size[axis]);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            UpdateBounds();
            float hidden = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float shift = m_ViewBounds.min[axis] - value * hidden - m_ContentBounds.min[axis];
            if (Mathf.Abs(shift) > 0.01f)
            {
                Vector2 position = m_Content.anchoredPosition;
                position[axis] += shift;
                m_Content.anchoredPosition = position;
                m_Velocity[axis] = 0f;
                UpdateBounds();
            }
        }
    }
}
