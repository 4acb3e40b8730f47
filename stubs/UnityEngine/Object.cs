// Stand-in for UnityEngine.Object: identity, a destroyed object equal to null, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        private int m_instanceId = Interlocked.Increment(ref s_nextId);
        internal bool m_destroyed;

        private string m_name;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_name;
        }

        internal virtual void SetName(string value)
        {
            m_name = value;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if (other != null && (object)obj == null)
            {
                return false;
            }
            return this == obj;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsAlive(Object obj)
        {
            return (object)obj != null && !obj.m_destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object obj)
        {
            return IsAlive(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false);
        }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, bool deferActivation = false)
        {
            if (!IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                // MemberwiseClone copies every field shallowly, non-serialized ones too, so the
                // copy shares any referenced arrays and class instances. Unity clones such an
                // object through its serializer, which copies only serialized fields and copies
                // them deeply.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_instanceId = Interlocked.Increment(ref s_nextId);
                copy.name = original.name + "(Clone)";
                copy.OnCloned();
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = GameObject.CloneHierarchy(sourceObject, map);
            root.name = sourceObject.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Serialization.CopyFields(pair.Key, pair.Value, map);
                }
            }
            root.transform.SetParentInternal(parent, worldPositionStays);
            if (!deferActivation)
            {
                GameObject.Activate(root);
            }
            return map[original];
        }

        internal virtual void OnCloned()
        {
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
            {
                EngineLoop.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyHierarchy();
            }
            else if (obj is Component component)
            {
                component.gameObject.RemoveComponent(component);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return GameObject.All()
                .Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.AllObjects())
                .OfType<T>()
                .ToArray();
        }
    }

    // Unity's serializer as Instantiate uses it: fields that are public or [SerializeField] are copied,
    // references to objects inside the cloned hierarchy point into the clone, serializable classes are copied by value.
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_fields)
            {
                if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    {
                        foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                            if (serialized && !field.IsInitOnly && !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                            {
                                list.Add(field);
                            }
                        }
                    }
                    fields = list.ToArray();
                    s_fields[type] = fields;
                }
                return fields;
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                if (Copy(field.GetValue(source), field.FieldType, map, depth, out object value))
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static bool Copy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            // A null field of a [Serializable] class type stays null in the copy here. Unity's
            // serializer fills such a field with a new default instance.
            if (value == null || value is string || type.IsPrimitive || type.IsEnum)
            {
                return true;
            }
            if (value is Object obj)
            {
                result = map.TryGetValue(obj, out Object mapped) ? mapped : (Object.IsAlive(obj) ? obj : null);
                return true;
            }
            if (type.IsValueType)
            {
                return true;
            }
            if (depth > 10)
            {
                return false;
            }
            if (value is Array array)
            {
                Type elementType = type.GetElementType();
                Array copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    Copy(array.GetValue(i), elementType, map, depth + 1, out object element);
                    copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    Copy(item, elementType, map, depth + 1, out object element);
                    copy.Add(element);
                }
                result = copy;
                return true;
            }
            // The runtime type decides here, so a field declared as an interface, abstract or base
            // type still gets a full copy of the derived object. Without [SerializeReference],
            // Unity's serializer goes by the declared type: it copies nothing for an interface and
            // only the base type's fields otherwise.
            Type actual = value.GetType();
            if (actual.IsDefined(typeof(SerializableAttribute), false) && !actual.IsGenericType)
            {
                object copy = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(actual, true)
                    : RuntimeHelpers.GetUninitializedObject(actual);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
