// Stand-in for Unity's UI: the layout system (layout interfaces, LayoutElement, ContentSizeFitter, LayoutUtility,
// LayoutRebuilder), with RectOffset, DrivenRectTransformTracker and DrivenTransformProperties from namespace UnityEngine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left;
        [SerializeField] int m_Right;
        [SerializeField] int m_Top;
        [SerializeField] int m_Bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left;
            m_Right = right;
            m_Top = top;
            m_Bottom = bottom;
        }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchorMinX = 256,
        AnchorMinY = 512,
        AnchorMaxX = 1024,
        AnchorMaxY = 2048,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        PivotY = 32768,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        AnchorMin = AnchorMinX | AnchorMinY,
        AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax,
        SizeDelta = SizeDeltaX | SizeDeltaY
    }

    /// <summary>Records which rect properties a layout controller drives (the editor locks them; nothing else reads it).</summary>
    public struct DrivenRectTransformTracker
    {
        List<KeyValuePair<RectTransform, DrivenTransformProperties>> m_Driven;

        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            m_Driven = m_Driven ?? new List<KeyValuePair<RectTransform, DrivenTransformProperties>>();
            m_Driven.Add(new KeyValuePair<RectTransform, DrivenTransformProperties>(rectTransform, drivenProperties));
        }

        public void Clear()
        {
            m_Driven?.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController
    {
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    /// <summary>Overrides the layout sizes of its object (values below 0 are unset); priority 1 beats Text and groups.</summary>
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1;
        [SerializeField] float m_MinHeight = -1;
        [SerializeField] float m_PreferredWidth = -1;
        [SerializeField] float m_PreferredHeight = -1;
        [SerializeField] float m_FlexibleWidth = -1;
        [SerializeField] float m_FlexibleHeight = -1;
        [SerializeField] int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { Set(ref m_IgnoreLayout, value); } }
        public virtual float minWidth { get { return m_MinWidth; } set { Set(ref m_MinWidth, value); } }
        public virtual float minHeight { get { return m_MinHeight; } set { Set(ref m_MinHeight, value); } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { Set(ref m_PreferredWidth, value); } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { Set(ref m_PreferredHeight, value); } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { Set(ref m_FlexibleWidth, value); } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { Set(ref m_FlexibleHeight, value); } }
        public virtual int layoutPriority { get { return m_LayoutPriority; } set { Set(ref m_LayoutPriority, value); } }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        void Set<T>(ref T field, T value)
        {
            if (!Equals(field, value))
            {
                field = value;
                SetDirty();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnTransformParentChanged()
        {
            SetDirty();
        }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        protected void SetDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
            }
        }
    }

    /// <summary>Sizes its own rect to its layout size; only the vertical fit to the preferred size is stood in.</summary>
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode
        {
            Unconstrained = 0,
            PreferredSize = 2
        }

        [SerializeField] FitMode m_VerticalFit = FitMode.Unconstrained;

        /// <summary>
        /// Changing verticalFit here only stores it, and the fitter marks nothing for rebuild when
        /// it is enabled or disabled. Unity's ContentSizeFitter marks its rect for a layout rebuild
        /// in each of these cases. A change still takes effect by the next layout pass here,
        /// because every active layout root is rebuilt each frame.
        /// </summary>
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        public void SetLayoutHorizontal()
        {
        }

        public void SetLayoutVertical()
        {
            if (m_VerticalFit == FitMode.PreferredSize)
            {
                var rect = (RectTransform)transform;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LayoutUtility.GetPreferredSize(rect, 1));
            }
        }
    }

    /// <summary>Reads layout sizes of a rect from its enabled ILayoutElement components: the highest layoutPriority with a
    /// value of 0 or more wins, and among equal priorities the largest value.</summary>
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return GetLayoutProperty(rect, e => axis == 0 ? e.minWidth : e.minHeight, 0);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return Mathf.Max(GetMinSize(rect, axis), GetLayoutProperty(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight, 0));
        }

        public static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return GetLayoutProperty(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight, 0);
        }

        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null)
            {
                return 0;
            }
            float result = defaultValue;
            int maxPriority = int.MinValue;
            foreach (ILayoutElement e in LayoutRebuilder.Enabled<ILayoutElement>(rect))
            {
                int priority = e.layoutPriority;
                if (priority < maxPriority)
                {
                    continue;
                }
                float value = property(e);
                if (value < 0)
                {
                    continue;
                }
                if (priority > maxPriority)
                {
                    result = value;
                    maxPriority = priority;
                }
                else if (value > result)
                {
                    result = value;
                }
            }
            return result;
        }
    }

    /// <summary>Runs the layout as Unity's LayoutRebuilder: each frame (Host.layoutPass, after LateUpdate) every layout root
    /// in the active scene trees, plus the roots marked for rebuild, is rebuilt, parents first; an exception is logged, as
    /// in Unity. A rebuild calls CalculateLayoutInputHorizontal children first, SetLayoutHorizontal parents first (self
    /// controllers before the others), then the same vertically. A layout root is a rect with an enabled ILayoutController
    /// whose parent has no enabled ILayoutGroup.</summary>
    public static class LayoutRebuilder
    {
        static HashSet<RectTransform> s_Marked = new HashSet<RectTransform>();
        static List<Action> s_PostLayout = new List<Action>();

        internal static bool isRebuilding { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Host.layoutPass += RebuildAll;
        }

        internal static List<T> Enabled<T>(RectTransform rect) where T : class
        {
            var list = new List<T>();
            foreach (Component c in rect.GetComponents<Component>())
            {
                if (c is T t && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    list.Add(t);
                }
            }
            return list;
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
            {
                return;
            }
            RectTransform root = rect;
            for (RectTransform parent = rect.parent as RectTransform; parent != null && Enabled<ILayoutGroup>(parent).Count > 0; parent = parent.parent as RectTransform)
            {
                root = parent;
            }
            if (root == rect && Enabled<ILayoutController>(rect).Count == 0)
            {
                return;
            }
            s_Marked.Add(root);
        }

        /// <summary>Runs action once after the next layout pass (Unity's post-layout canvas update).</summary>
        internal static void RegisterPostLayout(Action action)
        {
            s_PostLayout.Add(action);
        }

        static void RebuildAll()
        {
            var roots = new List<RectTransform>();
            // Every active layout root joins this list on each frame, whether or not anything
            // marked it, so layout also runs on rects that did not change. Unity's LayoutRebuilder
            // rebuilds only the roots queued through MarkLayoutForRebuild.
            foreach (Transform t in Host.Roots())
            {
                FindRoots(t, roots);
            }
            HashSet<RectTransform> marked = s_Marked;
            s_Marked = new HashSet<RectTransform>();
            foreach (RectTransform rect in marked)
            {
                if (rect != null && rect.gameObject.activeInHierarchy && !roots.Contains(rect))
                {
                    roots.Add(rect);
                }
            }
            foreach (RectTransform root in roots.OrderBy(Depth).ToList())
            {
                try
                {
                    Rebuild(root);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            List<Action> post = s_PostLayout;
            s_PostLayout = new List<Action>();
            foreach (Action a in post)
            {
                a();
            }
        }

        static int Depth(Transform t)
        {
            int depth = 0;
            for (; t.parent != null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }

        static void FindRoots(Transform t, List<RectTransform> roots)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            if (t is RectTransform rect && Enabled<ILayoutController>(rect).Count > 0 && !(rect.parent is RectTransform parent && Enabled<ILayoutGroup>(parent).Count > 0))
            {
                roots.Add(rect);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                FindRoots(t.GetChild(i), roots);
            }
        }

        static void Rebuild(RectTransform root)
        {
            bool was = isRebuilding;
            isRebuilding = true;
            try
            {
                Calculate(root, e => e.CalculateLayoutInputHorizontal());
                Control(root, c => c.SetLayoutHorizontal());
                Calculate(root, e => e.CalculateLayoutInputVertical());
                Control(root, c => c.SetLayoutVertical());
            }
            finally
            {
                isRebuilding = was;
            }
        }

        static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null)
            {
                return;
            }
            List<ILayoutElement> elements = Enabled<ILayoutElement>(rect);
            if (elements.Count > 0 || rect.GetComponent<ILayoutGroup>() != null)
            {
                for (int i = 0; i < rect.childCount; i++)
                {
                    Calculate(rect.GetChild(i) as RectTransform, action);
                }
                foreach (ILayoutElement e in elements)
                {
                    action(e);
                }
            }
        }

        static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null)
            {
                return;
            }
            List<ILayoutController> controllers = Enabled<ILayoutController>(rect);
            if (controllers.Count > 0)
            {
                foreach (ILayoutController c in controllers.Where(c => c is ILayoutSelfController).ToList())
                {
                    action(c);
                }
                foreach (ILayoutController c in controllers.Where(c => !(c is ILayoutSelfController)).ToList())
                {
                    action(c);
                }
                for (int i = 0; i < rect.childCount; i++)
                {
                    Control(rect.GetChild(i) as RectTransform, action);
                }
            }
        }
    }
}
