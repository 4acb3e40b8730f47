/*
 * Scales the EventSystem's pixel drag threshold by screen density once on Awake, truncating to
 * int; for example, 10 at density 2.5 becomes 25.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
class DynamicDragThreshold : MonoBehaviour
{
    void Awake()
    {
        float density = ScreenToolWrapper.Density;
        EventSystem eventSystem = GetComponent<EventSystem>();
        eventSystem.pixelDragThreshold = (int)(eventSystem.pixelDragThreshold * density);
    }
}
