// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: messages, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;

        internal override string GetName()
        {
            return m_gameObject != null ? m_gameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (m_gameObject != null)
            {
                m_gameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName) => m_gameObject.SendMessageUpwards(methodName);
        public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => m_gameObject.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    if (this is MonoBehaviour behaviour && m_gameObject != null)
                    {
                        behaviour.Activate(m_gameObject.activeInHierarchy);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        private bool m_enableSent;

        // Awake once the object is active, then OnEnable / OnDisable as the object's active and enabled state changes.
        internal void Activate(bool activeInHierarchy)
        {
            if (!activeInHierarchy)
            {
                if (m_enableSent)
                {
                    m_enableSent = false;
                    Messages.Send(this, "OnDisable");
                }
                EngineLoop.StopCoroutines(this, null);
                return;
            }
            if (!m_awoken)
            {
                m_awoken = true;
                Messages.Send(this, "Awake");
            }
            if (m_enabled && !m_enableSent && !m_destroyed && m_gameObject.activeInHierarchy)
            {
                m_enableSent = true;
                Messages.Send(this, "OnEnable");
            }
            else if (!m_enabled && m_enableSent)
            {
                m_enableSent = false;
                Messages.Send(this, "OnDisable");
            }
        }

        internal void Destroyed()
        {
            if (m_enableSent)
            {
                m_enableSent = false;
                Messages.Send(this, "OnDisable");
            }
            EngineLoop.StopCoroutines(this, null);
            EngineLoop.CancelInvokes(this, null);
            if (m_awoken)
            {
                Messages.Send(this, "OnDestroy");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, c => c.m_methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, null);
        }

        /// <summary>
        /// This stub has no InvokeRepeating, no IsInvoking and no CancelInvoke without a name, all
        /// of which Unity's MonoBehaviour has; a call queued here never repeats, since the repeat
        /// passed to the loop is always -1.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.Invoke(this, methodName, time, -1f);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvokes(this, methodName);
        }
    }

    // Calls script messages by name as the engine does: only the most derived declaration of a name is called,
    // whatever its access; a message that returns IEnumerator runs as a coroutine; an exception is logged.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argumentCount)
        {
            lock (s_cache)
            {
                if (!s_cache.TryGetValue((type, name, argumentCount), out MethodInfo found))
                {
                    for (Type t = type; t != null && found == null && t != typeof(object); t = t.BaseType)
                    {
                        MethodInfo[] methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(m => m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition).ToArray();
                        found = methods.FirstOrDefault(m => m.GetParameters().Length == argumentCount)
                            ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                    }
                    s_cache[(type, name, argumentCount)] = found;
                }
                return found;
            }
        }

        internal static bool Has(Type type, string name)
        {
            return Find(type, name, 0) != null;
        }

        internal static bool Send(object target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method == null)
            {
                return false;
            }
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour behaviour)
                {
                    EngineLoop.StartCoroutine(behaviour, routine, name);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }
}
