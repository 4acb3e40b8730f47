// Stand-in for the editor's UnityEventTools: wires a persistent listener, as a scene or prefab file holds one.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall(call);
        }

        // The call gets the given object (remapped into a clone, as any serialized reference).
        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object
        {
            unityEvent.AddPersistentCall(call, argument);
        }
    }
}
