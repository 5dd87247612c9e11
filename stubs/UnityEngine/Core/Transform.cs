// Stand-in for UnityEngine (Unity engine): Transform hierarchy and RectTransform layout. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public int childCount => m_Children.Count;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = FromToRotation(Vector3.up, value); }
        }

        internal Vector3 lossyScale => m_Parent == null ? m_LocalScale : Scale(m_Parent.lossyScale, m_LocalScale);

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_LocalRotation * Scale(m_LocalScale, point) + m_LocalPosition;
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 local = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            Vector3 unrotated = Inverse(m_LocalRotation) * (local - m_LocalPosition);
            return new Vector3(Divide(unrotated.x, m_LocalScale.x), Divide(unrotated.y, m_LocalScale.y), Divide(unrotated.z, m_LocalScale.z));
        }

        internal void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent || m_Destroyed)
            {
                return;
            }
            for (Transform t = newParent; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            m_Parent?.m_Children.Remove(this);
            m_Parent = newParent;
            newParent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (newParent != null)
            {
                Player.SetScene(m_GameObject, newParent.m_GameObject.m_Scene);
            }
            Player.Refresh(m_GameObject);
        }

        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rect = new RectTransform();
            rect.m_GameObject = go;
            rect.m_Parent = old.m_Parent;
            rect.m_LocalPosition = old.m_LocalPosition;
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect.m_Awoken = old.m_Awoken;
            rect.m_Started = old.m_Started;
            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rect;
                rect.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            return rect;
        }

        internal static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        private static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n == 0f ? Quaternion.identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        private static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            float fromLength = MathF.Sqrt(Vector3.Dot(from, from));
            float toLength = MathF.Sqrt(Vector3.Dot(to, to));
            if (fromLength == 0f || toLength == 0f)
            {
                return Quaternion.identity;
            }
            Vector3 f = from * (1f / fromLength);
            Vector3 t = to * (1f / toLength);
            float dot = Vector3.Dot(f, t);
            Vector3 axis = Vector3.Cross(f, t);
            if (dot < -0.999999f)
            {
                axis = Vector3.Cross(new Vector3(1f, 0f, 0f), f);
                if (Vector3.Dot(axis, axis) < 1e-6f)
                {
                    axis = Vector3.Cross(new Vector3(0f, 1f, 0f), f);
                }
                float length = MathF.Sqrt(Vector3.Dot(axis, axis));
                return new Quaternion(axis.x / length, axis.y / length, axis.z / length, 0f);
            }
            float w = 1f + dot;
            float norm = MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z + w * w);
            return new Quaternion(axis.x / norm, axis.y / norm, axis.z / norm, w / norm);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(m_LocalPosition.x - reference.x, m_LocalPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                m_LocalPosition = new Vector3(value.x + reference.x, value.y + reference.y, m_LocalPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 anchored = anchoredPosition;
                return new Vector3(anchored.x, anchored.y, m_LocalPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                m_LocalPosition = new Vector3(m_LocalPosition.x, m_LocalPosition.y, value.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            if (axis == Axis.Horizontal)
            {
                m_SizeDelta = new Vector2(size - parentSize.x * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y);
            }
            else
            {
                m_SizeDelta = new Vector2(m_SizeDelta.x, size - parentSize.y * (m_AnchorMax.y - m_AnchorMin.y));
            }
        }

        internal Vector2 Size()
        {
            Vector2 parentSize = ParentSize();
            return new Vector2(m_SizeDelta.x + parentSize.x * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y + parentSize.y * (m_AnchorMax.y - m_AnchorMin.y));
        }

        private Vector2 ParentSize()
        {
            return m_Parent is RectTransform p ? p.Size() : Vector2.zero;
        }

        private Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform p))
            {
                return Vector2.zero;
            }
            Rect parentRect = p.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(parentRect.x + ax * parentRect.width, parentRect.y + ay * parentRect.height);
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        SizeDeltaX = 4096,
        SizeDeltaY = 8192
    }

    public struct DrivenRectTransformTracker
    {
        private List<RectTransform> m_Driven;

        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            (m_Driven ??= new List<RectTransform>()).Add(rectTransform);
        }

        public void Clear()
        {
            m_Driven?.Clear();
        }
    }

    public sealed class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : cam.WorldToScreenPoint(worldPoint);
        }
    }
}
