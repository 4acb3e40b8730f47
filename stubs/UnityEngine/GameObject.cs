// Stand-in for UnityEngine.GameObject: components, activation with Awake / OnEnable / OnDisable, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        private GameObject(string name, bool withTransform)
        {
            this.name = name;
            tag = "Untagged";
            s_all.Add(this);
            if (withTransform)
            {
                Attach(new Transform());
            }
        }

        public Transform transform { get; private set; }
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf != value)
            {
                m_activeSelf = value;
                Activate(this);
            }
        }

        internal static List<GameObject> All()
        {
            return s_all.ToList();
        }

        internal IEnumerable<Object> AllObjects()
        {
            yield return this;
            foreach (Component component in m_components.ToList())
            {
                yield return component;
            }
        }

        private void Attach(Component component)
        {
            component.m_gameObject = this;
            if (component is Transform t)
            {
                transform = t;
            }
            m_components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineLoop.Register(behaviour);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                {
                    ReplaceTransform((Transform)Activator.CreateInstance(type, true));
                }
                return transform;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                behaviour.Activate(true);
            }
            return component;
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = transform;
            replacement.CopyFrom(old);
            m_components[m_components.IndexOf(old)] = replacement;
            replacement.m_gameObject = this;
            transform = replacement;
            old.m_destroyed = true;
        }

        internal void RemoveComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviour.Destroyed();
            }
            component.m_destroyed = true;
            m_components.Remove(component);
        }

        internal void DestroyHierarchy()
        {
            if (m_destroyed)
            {
                return;
            }
            foreach (Transform child in transform.Children())
            {
                child.gameObject.DestroyHierarchy();
            }
            foreach (Component component in m_components.ToList())
            {
                if (!(component is Transform))
                {
                    RemoveComponent(component);
                }
            }
            transform.SetParentInternal(null, false, false);
            transform.m_destroyed = true;
            m_destroyed = true;
            s_all.Remove(this);
        }

        internal static void DestroyAllSilently()
        {
            foreach (GameObject go in s_all)
            {
                go.m_destroyed = true;
                foreach (Component component in go.m_components)
                {
                    component.m_destroyed = true;
                }
            }
            s_all.Clear();
        }

        // Sends Awake / OnEnable or OnDisable through the hierarchy under root after its active state may have changed.
        internal static void Activate(GameObject root)
        {
            bool active = root.activeInHierarchy;
            foreach (Component component in root.m_components.ToList())
            {
                if (component is MonoBehaviour behaviour && !behaviour.m_destroyed && component.gameObject == root)
                {
                    behaviour.Activate(active && root.activeInHierarchy);
                }
            }
            foreach (Transform child in root.transform.Children())
            {
                Activate(child.gameObject);
            }
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false);
            clone.m_activeSelf = source.m_activeSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            foreach (Component component in source.m_components)
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                if (copy is Transform t)
                {
                    t.CopyFrom((Transform)component, false);
                }
                if (copy is Behaviour behaviour)
                {
                    behaviour.m_enabled = ((Behaviour)component).m_enabled;
                }
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.Children())
            {
                CloneHierarchy(child.gameObject, map).transform.SetParentInternal(clone.transform, false, false);
            }
            return clone;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return m_components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(includeInactive, result);
            return result.ToArray();
        }

        private void CollectInChildren<T>(bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            result.AddRange(m_components.OfType<T>());
            foreach (Transform child in transform.Children())
            {
                child.gameObject.CollectInChildren(includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var result = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    result.AddRange(t.gameObject.m_components.OfType<T>());
                }
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(new[] { this }, "SendMessage", methodName, value, options);
        }

        public void SendMessageUpwards(string methodName)
        {
            SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            Deliver(GetComponentsInParent<Transform>(true).Select(t => t.gameObject), "SendMessage", methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object value)
        {
            BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(GetComponentsInChildren<Transform>().Select(t => t.gameObject), "BroadcastMessage", methodName, value, options);
        }

        private static void Deliver(IEnumerable<GameObject> receivers, string kind, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in receivers.ToList())
            {
                received |= go.Receive(methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(kind + " " + methodName + " has no receiver!");
            }
        }

        private bool Receive(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToList())
            {
                received |= value == null ? Messages.Send(behaviour, methodName) : Messages.Send(behaviour, methodName, value);
            }
            return received;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in s_all.Where(go => go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy))
                {
                    Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return s_all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }
}
