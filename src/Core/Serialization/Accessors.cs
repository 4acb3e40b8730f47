/*
 * Puts a reflected field or property behind the shared IAccessor shape, so callers can read, write
 * and name a member of a given object without knowing which kind it is. Each accessor keeps one
 * member info and forwards every call to it.
 */
using System.Reflection;

namespace Core.Serialization
{
	public class FieldAccessor : IAccessor
    {
        private FieldInfo m_fi;

        public FieldAccessor(FieldInfo fi)
        {
            m_fi = fi;
        }

        public object GetValue(object obj)
        {
            return m_fi.GetValue(obj);
        }
        public void SetValue(object obj, object value)
        {
            m_fi.SetValue(obj, value);
        }

        public string Name
        {
            get
            {
                return m_fi.Name;
            }
        }
    }

    public class PropertyAccessor : IAccessor
    {
        private PropertyInfo m_pi;
        public PropertyAccessor(PropertyInfo pi)
        {
            m_pi = pi;
        }

        public object GetValue(object obj)
        {
            // The getter is requested with nonPublic set to true, so a property whose getter is
            // private or protected can still be read.
            return m_pi.GetGetMethod(true).Invoke(obj, null);
        }
        public void SetValue(object obj, object value)
        {
            m_pi.SetValue(obj, value, null);
        }

        public string Name
        {
            get
            {
                return m_pi.Name;
            }
        }
    }
}
