// Stand-in for the Unity engine: Transform (hierarchy and local/world maths) and RectTransform (anchored layout rects).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale in a parent/children hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        /// <summary>Walks the children by index, as Unity does (a child moved away during the walk shifts the rest).</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }

        /// <summary>Unparents all children: each becomes a root, keeping its world position.</summary>
        public void DetachChildren()
        {
            while (m_Children.Count > 0)
            {
                m_Children[0].SetParent(null);
            }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParentInternal(p, worldPositionStays, true);
        }

        /// <summary>Moves this under p (last sibling); with notify, sends the activity changes and parent/children messages.</summary>
        internal void SetParentInternal(Transform p, bool worldPositionStays, bool notify)
        {
            if (p == m_Parent && (p != null || Host.IsRoot(this)))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself.");
                    return;
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            Transform old = m_Parent;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            else
            {
                Host.RemoveRoot(this);
            }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
            else
            {
                Host.AddRoot(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (!notify)
            {
                return;
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive && !nowActive)
            {
                gameObject.Deactivate();
            }
            else if (!wasActive && nowActive)
            {
                gameObject.Activate();
            }
            SendToTree(this, "OnTransformParentChanged");
            if (old != null)
            {
                SendToScripts(old.gameObject, "OnTransformChildrenChanged");
            }
            if (p != null)
            {
                SendToScripts(p.gameObject, "OnTransformChildrenChanged");
            }
            RectTransform.CheckSizes(this);
        }

        internal static void SendToScripts(GameObject go, string message)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                {
                    Messages.Send(mb, message, null);
                }
            }
        }

        static void SendToTree(Transform t, string message)
        {
            SendToScripts(t.gameObject, message);
            foreach (Transform c in t.m_Children.ToArray())
            {
                SendToTree(c, message);
            }
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : Host.RootList;

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
            if (m_Parent != null)
            {
                SendToScripts(m_Parent.gameObject, "OnTransformChildrenChanged");
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>Finds a child by name, or a descendant by a "child/grandchild" path (inactive ones included).</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = part == ".." ? t.m_Parent : t.m_Children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public virtual Vector3 localPosition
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

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        /// <summary>
        /// Multiplies the scales component by component and ignores rotation. Unity reads
        /// lossyScale from the world matrix, so a child rotated under a parent with non-uniform
        /// scale can get a different value than here. SetParentInternal keeps scale through this
        /// value, so a reparent in that case can also differ from Unity.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + localPosition;
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        /// <summary>Replaces this plain Transform by a RectTransform in place (as AddComponent&lt;RectTransform&gt; does).</summary>
        internal void ReplaceWithRect()
        {
            GameObject go = gameObject;
            var rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_Parent = m_Parent;
            rt.m_LocalPosition = m_LocalPosition;
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.m_Children.AddRange(m_Children);
            foreach (Transform c in m_Children)
            {
                c.m_Parent = rt;
            }
            List<Transform> list = Siblings;
            list[list.IndexOf(this)] = rt;
            go.m_Components[go.m_Components.IndexOf(this)] = rt;
            go.m_Transform = rt;
            Host.Register(rt);
            m_Destroyed = true;
            rt.RecordRectSizes();
        }

        /// <summary>Notes the current rect sizes of this subtree so later size changes are reported.</summary>
        internal void RecordRectSizes()
        {
            if (this is RectTransform rt)
            {
                rt.m_LastSize = rt.rect.size;
            }
            foreach (Transform c in m_Children)
            {
                c.RecordRectSizes();
            }
        }
    }

    /// <summary>A Transform laid out in its parent's rect by anchors, pivot, sizeDelta and anchoredPosition.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_AnchoredPosition;
        internal Vector2 m_LastSize;

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; CheckSizes(this); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; CheckSizes(this); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>A root canvas's is its size (the screen's over the scale), as Unity drives it.</summary>
        public Vector2 sizeDelta
        {
            get { return RootCanvas != null ? ScreenSize : m_SizeDelta; }
            set { m_SizeDelta = value; CheckSizes(this); }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        /// <summary>True where this rect takes Screen's size: it has a root Canvas, or no RectTransform parent.</summary>
        bool TakesScreen => !(m_Parent is RectTransform) || (GetComponent(typeof(Canvas)) is Canvas c && c.isRootCanvas);

        Canvas RootCanvas => GetComponent(typeof(Canvas)) is Canvas c && c.isRootCanvas ? c : null;

        Vector2 ScreenSize => new Vector2(Screen.width, Screen.height) / (RootCanvas != null ? RootCanvas.scaleFactor : 1f);

        Vector2 ParentSize => m_Parent is RectTransform p ? p.rect.size : Vector2.zero;

        public Rect rect
        {
            get
            {
                // A rect with no RectTransform parent and no root Canvas takes the screen's size
                // here. In Unity such a rect's size is its sizeDelta, since its parent size counts
                // as zero. Under a RectTransform parent the rule is Unity's: with an 800 by 600
                // parent, anchors 0 to 0.5 across and 0.5 to 0.5 down, and sizeDelta (10, 20), the
                // size is (410, 20), placed at (-205, -10) for the default pivot.
                Vector2 size = TakesScreen ? ScreenSize : Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        /// <summary>The local position follows from the anchors, pivot and anchoredPosition inside the parent's rect; a root
        /// canvas covers the screen, so world positions below it are screen pixels, as in Unity.</summary>
        public override Vector3 localPosition
        {
            get
            {
                if (TakesScreen)
                {
                    return RootCanvas != null ? new Vector3(Screen.width * m_Pivot.x, Screen.height * m_Pivot.y, m_LocalPosition.z) : m_LocalPosition;
                }
                Rect pr = ((RectTransform)m_Parent).rect;
                Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                Vector2 p = pr.position + Vector2.Scale(pr.size, anchor) + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                if (TakesScreen)
                {
                    m_LocalPosition = value;
                    return;
                }
                Vector3 now = localPosition;
                m_AnchoredPosition += new Vector2(value.x - now.x, value.y - now.y);
                m_LocalPosition.z = value.z;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 s = m_SizeDelta;
            s[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Vector2 min = m_AnchorMin, max = m_AnchorMax, s = m_SizeDelta, p = m_AnchoredPosition;
            min[axis] = max[axis] = end ? 1f : 0f;
            s[axis] = size;
            p[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            m_AnchorMin = min;
            m_AnchorMax = max;
            m_AnchoredPosition = p;
            sizeDelta = s;
        }

        /// <summary>Sends OnRectTransformDimensionsChange to the scripts of every rect in t's subtree whose size changed.</summary>
        internal static void CheckSizes(Transform t)
        {
            if (t is RectTransform rt && rt.m_GameObject != null)
            {
                Vector2 size = rt.rect.size;
                if (size == rt.m_LastSize)
                {
                    return;
                }
                rt.m_LastSize = size;
                SendToScripts(rt.gameObject, "OnRectTransformDimensionsChange");
            }
            foreach (Transform c in t.m_Children.ToArray())
            {
                CheckSizes(c);
            }
        }
    }
}
