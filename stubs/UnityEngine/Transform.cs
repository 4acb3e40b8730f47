// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, local and world placement, UI rects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        private readonly List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        internal List<Transform> Children()
        {
            return m_children.ToList();
        }

        internal virtual void CopyFrom(Transform source, bool withHierarchy = true)
        {
            m_localPosition = source.m_localPosition;
            m_localRotation = source.m_localRotation;
            m_localScale = source.m_localScale;
            if (withHierarchy)
            {
                m_parent = source.m_parent;
                if (m_parent != null)
                {
                    m_parent.m_children[m_parent.m_children.IndexOf(source)] = this;
                }
                m_children.AddRange(source.m_children);
                foreach (Transform child in m_children)
                {
                    child.m_parent = this;
                }
                source.m_children.Clear();
            }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount => m_children.Count;

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            SetParentInternal(p, worldPositionStays);
            if (wasActive != gameObject.activeInHierarchy)
            {
                GameObject.Activate(gameObject);
            }
        }

        internal void SetParentInternal(Transform p, bool worldPositionStays, bool keepWorld = true)
        {
            if (p == m_parent && (object)p != null)
            {
                return;
            }
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;
            Vector3 scale = Vector3.one;
            if (worldPositionStays && keepWorld)
            {
                position = this.position;
                rotation = this.rotation;
                scale = lossyScale;
            }
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = Object.IsAlive(p) ? p : null;
            if (m_parent != null)
            {
                m_parent.m_children.Add(this);
            }
            if (worldPositionStays && keepWorld)
            {
                this.rotation = rotation;
                Vector3 parentScale = m_parent == null ? Vector3.one : m_parent.lossyScale;
                m_localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
                this.position = position;
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_children[index];
        }

        public int GetSiblingIndex()
        {
            return m_parent == null ? GameObject.All().Where(go => go.transform.parent == null).ToList().IndexOf(gameObject) : m_parent.m_children.IndexOf(this);
        }

        /// <summary>
        /// A transform without a parent is left where it is in this stub, whereas Unity's
        /// SetSiblingIndex also reorders root objects among the scene's roots.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
            {
                return;
            }
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.m_children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>
        /// Enumeration walks a copy of the children taken when it starts, so reparenting or
        /// removing children inside a foreach does not change what is visited; Unity's enumerator
        /// reads each child by index as it goes, so there such changes shift the walk.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_children.ToList().GetEnumerator();
        }

        public virtual Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = m_parent == null ? point : m_parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(m_localRotation) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, m_localScale.x), Divide(unrotated.y, m_localScale.y), Divide(unrotated.z, m_localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchoredPosition = Vector2.zero;
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);
        private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        private float m_anchoredPositionZ;

        internal override void CopyFrom(Transform source, bool withHierarchy = true)
        {
            base.CopyFrom(source, withHierarchy);
            if (source is RectTransform rt)
            {
                m_anchorMin = rt.m_anchorMin;
                m_anchorMax = rt.m_anchorMax;
                m_anchoredPosition = rt.m_anchoredPosition;
                m_sizeDelta = rt.m_sizeDelta;
                m_pivot = rt.m_pivot;
                m_anchoredPositionZ = rt.m_anchoredPositionZ;
            }
        }

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { m_anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { m_anchorMax = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_anchoredPosition; }
            set { m_anchoredPosition = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_anchoredPositionZ); }
            set
            {
                m_anchoredPosition = value;
                m_anchoredPositionZ = value.z;
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { m_pivot = value; }
        }

        private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect.size;
                var size = new Vector2(
                    parentSize.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x,
                    parentSize.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y);
                return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
            }
        }

        // Where anchoredPosition is measured from, in the parent's local space.
        private Vector2 AnchorReference()
        {
            Rect p = ParentRect;
            return new Vector2(
                p.x + p.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
                p.y + p.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector3(reference.x + m_anchoredPosition.x, reference.y + m_anchoredPosition.y, m_anchoredPositionZ);
            }
            set
            {
                Vector2 reference = AnchorReference();
                m_anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                m_anchoredPositionZ = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
            set
            {
                Vector2 offset = value - (m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot));
                m_sizeDelta -= offset;
                m_anchoredPosition += Vector2.Scale(offset, Vector2.one - m_pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
            set
            {
                Vector2 offset = value - (m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot));
                m_sizeDelta += offset;
                m_anchoredPosition += Vector2.Scale(offset, m_pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 parentSize = ParentRect.size;
            Vector2 delta = m_sizeDelta;
            delta[i] = size - parentSize[i] * (m_anchorMax[i] - m_anchorMin[i]);
            m_sizeDelta = delta;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Vector2 min = m_anchorMin, max = m_anchorMax, delta = m_sizeDelta, position = m_anchoredPosition;
            min[axis] = anchor;
            max[axis] = anchor;
            delta[axis] = size;
            position[axis] = end ? -inset - size * (1f - m_pivot[axis]) : inset + size * m_pivot[axis];
            m_anchorMin = min;
            m_anchorMax = max;
            m_sizeDelta = delta;
            m_anchoredPosition = position;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
