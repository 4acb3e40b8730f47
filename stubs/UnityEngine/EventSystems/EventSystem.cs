// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, event data, handler interfaces, EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>
    /// Unlike Unity's EventSystem, this stub runs no input module and has no per-frame processing,
    /// so it never raises pointer or drag events by itself; callers must deliver them.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        [SerializeField]
        private int m_DragThreshold = 10;

        public static EventSystem current { get; set; }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        protected override void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            // Disabling the current system leaves current null here even if another EventSystem is
            // still enabled, whereas Unity then falls back to the next enabled one.
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class BaseEventData
    {
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    /// <summary>
    /// Unity's EventTriggerType also has drag, drop, scroll, select, submit and cancel values after
    /// these five; this stub defines only the five pointer kinds.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4
    }

    // Calls its entries' callbacks for the pointer events it receives.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_Delegates; }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
            {
                if (entry.eventID == id)
                {
                    entry.callback?.Invoke(eventData);
                }
            }
        }

        /// <summary>
        /// Only down, up and click reach the entries in this stub. Unity's EventTrigger also
        /// implements the enter, exit, drag, drop and other handler interfaces, so PointerEnter and
        /// PointerExit entries here are never called.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }

    // Calls a handler interface on the components of an object, or of the first object up the parent chain that has one.
    internal static class ExecuteEvents
    {
        private static bool Receives<T>(Component c) => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (Receives<T>(c))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        public static bool Execute<T>(GameObject target, Action<T> functor) where T : IEventSystemHandler
        {
            bool handled = false;
            if (target == null)
            {
                return false;
            }
            foreach (Component c in target.GetComponents<Component>())
            {
                if (Receives<T>(c))
                {
                    handled = true;
                    try
                    {
                        functor((T)(object)c);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            return handled;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> functor) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            Execute(handler, functor);
            return handler;
        }
    }
}
