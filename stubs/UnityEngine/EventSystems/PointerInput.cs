// Stand-in for the engine's pointer input module: the host presses, moves and releases the pointer (at an object or a
// screen point) and the events reach the handler interfaces as Unity's EventSystem delivers them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        private static PointerEventData s_Data;

        // The centre of the object's rect in screen pixels (the position of an object without one).
        public static Vector2 ScreenPoint(GameObject target)
        {
            if (target.transform is RectTransform rect)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                return (corners[0] + corners[2]) / 2f;
            }
            return target.transform.position;
        }

        // The front object under the point: canvases by sortingOrder, then the last drawn graphic.
        public static GameObject Raycast(Vector2 screenPosition)
        {
            var hits = new List<RaycastResult>();
            var data = new PointerEventData { position = screenPosition };
            foreach (GraphicRaycaster raycaster in Object.FindObjectsOfType<GraphicRaycaster>().Where(r => r.isActiveAndEnabled)
                .OrderByDescending(r => r.GetComponent<Canvas>().sortingOrder))
            {
                raycaster.Raycast(data, hits);
            }
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        public static void Down(Vector2 screenPosition)
        {
            Down(Raycast(screenPosition), screenPosition);
        }

        public static void Down(GameObject target)
        {
            Down(target, ScreenPoint(target));
        }

        // The press goes to the first object up from target with a down handler (or else a click handler); a later
        // drag goes to the first with a drag handler.
        public static void Down(GameObject target, Vector2 screenPosition)
        {
            if (s_Data != null)
            {
                Up(s_Data.position);
            }
            Input.SetMouse(screenPosition, true);
            var hit = new RaycastResult { gameObject = target, screenPosition = screenPosition };
            PointerEventData data = s_Data = new PointerEventData
            {
                position = screenPosition,
                pressPosition = screenPosition,
                pointerCurrentRaycast = hit,
                pointerPressRaycast = hit,
                pointerEnter = target,
                eligibleForClick = true
            };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data))
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
        }

        // Past EventSystem.pixelDragThreshold from the press a drag begins; a press on another object than the
        // dragged one is then released and loses its click.
        public static void Move(Vector2 screenPosition)
        {
            PointerEventData data = s_Data;
            Input.SetMouse(screenPosition, data != null);
            if (data == null)
            {
                return;
            }
            data.delta = screenPosition - data.position;
            data.position = screenPosition;
            if (data.pointerDrag == null)
            {
                return;
            }
            int threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
            if (!data.dragging && (data.pressPosition - screenPosition).sqrMagnitude >= threshold * threshold)
            {
                ExecuteEvents.Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
            }
            if (data.dragging)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
                ExecuteEvents.Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            }
        }

        public static void Up()
        {
            if (s_Data != null)
            {
                Up(s_Data.position);
            }
        }

        // Up goes to the pressed object; a click follows if the object under the pointer has that same click handler.
        public static void Up(Vector2 screenPosition)
        {
            if (s_Data == null)
            {
                return;
            }
            if (screenPosition != s_Data.position)
            {
                Move(screenPosition);
            }
            PointerEventData data = s_Data;
            s_Data = null;
            Input.SetMouse(screenPosition, false);
            GameObject pressed = data.pointerPressRaycast.gameObject;
            GameObject over = pressed != null && Contains(pressed, screenPosition) ? pressed : Raycast(screenPosition);
            data.pointerCurrentRaycast = new RaycastResult { gameObject = over, screenPosition = screenPosition };
            ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over) && data.eligibleForClick)
            {
                data.clickCount = 1;
                ExecuteEvents.Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            }
            else if (data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy<IDropHandler>(over, h => h.OnDrop(data));
            }
            if (data.dragging)
            {
                ExecuteEvents.Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
        }

        public static void Tap(GameObject target)
        {
            Down(target);
            Up();
        }

        // Holds the pointer on the object while the frames of the given time run.
        public static void LongTap(GameObject target, float seconds)
        {
            Down(target);
            EngineLoop.RunSeconds(seconds);
            Up();
        }

        // A finger at a screen point: the press goes to the front object that the hit test finds there.
        public static void Tap(Vector2 screenPosition)
        {
            Down(screenPosition);
            Up();
        }

        public static void LongTap(Vector2 screenPosition, float seconds)
        {
            Down(screenPosition);
            EngineLoop.RunSeconds(seconds);
            Up();
        }

        public static void Drag(Vector2 from, Vector2 delta, int frames)
        {
            Down(from);
            Slide(from, delta, frames);
            Up();
        }

        // Presses at the object's centre, moves by delta in even steps with a frame after each, then releases.
        public static void Drag(GameObject target, Vector2 delta, int frames)
        {
            Vector2 from = ScreenPoint(target);
            Down(target, from);
            Slide(from, delta, frames);
            Up();
        }

        // Moves the held pointer from a point by delta in even steps, with a frame after each.
        public static void Slide(Vector2 from, Vector2 delta, int frames)
        {
            for (int i = 1; i <= frames; i++)
            {
                Move(from + delta * ((float)i / frames));
                EngineLoop.RunFrame();
            }
        }

        // Two fingers 200 px apart across the object's centre: in even steps, with a frame after each, their spread
        // grows scale times and their midpoint moves by delta; then they lift. They reach Input's touches only.
        public static void Pinch(GameObject target, float scale, Vector2 delta, int frames)
        {
            Vector2 centre = ScreenPoint(target), half = new Vector2(100f, 0f);
            Vector2 left = centre - half, right = centre + half;
            for (int i = 1; i <= frames; i++)
            {
                float t = (float)i / frames;
                Vector2 mid = centre + delta * t, spread = half * Mathf.Lerp(1f, scale, t);
                Input.SetTouches(new Touch { position = mid - spread, deltaPosition = mid - spread - left },
                    new Touch { position = mid + spread, deltaPosition = mid + spread - right });
                left = mid - spread;
                right = mid + spread;
                EngineLoop.RunFrame();
            }
            Input.SetTouches();
        }

        internal static void Reset()
        {
            s_Data = null;
        }

        private static bool Contains(GameObject go, Vector2 screenPosition)
        {
            return !(go.transform is RectTransform rect) || rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPosition));
        }
    }
}
