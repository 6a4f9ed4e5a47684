// Stand-in for UnityEngine.UI's auto layout: horizontal, vertical and grid layout groups place their active children's
// RectTransforms from padding, spacing, child alignment and cell size; LayoutElement, ContentSizeFitter,
// AspectRatioFitter, LayoutUtility and LayoutRebuilder. A layout is rebuilt when asked, and once a frame when what it
// rests on (its size, its children, their layout sizes) has changed.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField]
        int m_Left, m_Right, m_Top, m_Bottom;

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

        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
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

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => Sizes(rect, axis).x;
        public static float GetPreferredSize(RectTransform rect, int axis) => Sizes(rect, axis).y;
        public static float GetFlexibleSize(RectTransform rect, int axis) => Sizes(rect, axis).z;

        // (min, preferred, flexible) along an axis. Among the object's enabled layout elements (graphics count with
        // priority 0), for each value the highest priority that gives one (>= 0) wins, the largest among equals.
        internal static Vector3 Sizes(RectTransform rect, int axis)
        {
            Vector3 best = Vector3.zero;
            int[] priority = { int.MinValue, int.MinValue, int.MinValue };
            foreach (Component c in rect.GetComponents<Component>())
            {
                Vector3 v;
                int p = 0;
                if (c is Behaviour b && !b.isActiveAndEnabled)
                {
                    continue;
                }
                if (c is ILayoutElement e)
                {
                    if (axis == 0)
                    {
                        e.CalculateLayoutInputHorizontal();
                        v = new Vector3(e.minWidth, e.preferredWidth, e.flexibleWidth);
                    }
                    else
                    {
                        e.CalculateLayoutInputVertical();
                        v = new Vector3(e.minHeight, e.preferredHeight, e.flexibleHeight);
                    }
                    p = e.layoutPriority;
                }
                else if (c is Graphic g)
                {
                    // Any Graphic counts here, with min 0, its PreferredSize and no flexible size;
                    // in Unity a graphic reports sizes only if it is itself a layout element, as
                    // Image and Text are and RawImage is not.
                    v = new Vector3(0f, g.PreferredSize(axis), -1f);
                }
                else
                {
                    continue;
                }
                for (int i = 0; i < 3; i++)
                {
                    if (v[i] >= 0f && (p > priority[i] || p == priority[i] && v[i] > best[i]))
                    {
                        best[i] = v[i];
                        priority[i] = p;
                    }
                }
            }
            best.y = Mathf.Max(best.x, best.y);
            return best;
        }
    }

    public static class LayoutRebuilder
    {
        static readonly List<UIBehaviour> tracked = new List<UIBehaviour>();
        static readonly Dictionary<UIBehaviour, int> signatures = new Dictionary<UIBehaviour, int>();
        static readonly List<RectTransform> dirty = new List<RectTransform>();

        static LayoutRebuilder()
        {
            Player.Systems += Step;
            Player.ResetHooks += () =>
            {
                tracked.Clear();
                signatures.Clear();
                dirty.Clear();
            };
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            // Unlike Unity, the root is queued even when it has no layout controller and no layout
            // group above it, and its whole subtree is then rebuilt.
            if (rect != null && !dirty.Contains(Root(rect)))
            {
                dirty.Add(Root(rect));
            }
        }

        // Lays out the tree under the rectangle at once: for each axis, top-down, aspect and content-size fitters
        // size their own object, then layout groups place its children.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            var nodes = new List<Transform>();
            foreach (Transform t in layoutRoot.SelfAndDescendants())
            {
                if (t.gameObject.activeInHierarchy && t is RectTransform)
                {
                    nodes.Add(t);
                }
            }
            for (int axis = 0; axis < 2; axis++)
            {
                foreach (Transform t in nodes)
                {
                    foreach (Component c in t.GetComponents<Component>())
                    {
                        if (c is Behaviour b && b.isActiveAndEnabled && c is ILayoutSelfController s)
                        {
                            Try(() => Apply(s, axis));
                        }
                    }
                    foreach (Component c in t.GetComponents<Component>())
                    {
                        if (c is Behaviour b && b.isActiveAndEnabled && c is ILayoutGroup g)
                        {
                            Try(() => Apply(g, axis));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each controller's own layout input is computed just before it places, and its children's
        /// inputs are computed on demand through LayoutUtility.Sizes; Unity computes every input of
        /// an axis bottom-up before any controller of that axis acts.
        /// </summary>
        static void Apply(ILayoutController c, int axis)
        {
            if (c is AspectRatioFitter a)
            {
                // Unity's fitter resizes itself outside the rebuild and its layout calls stay
                // empty; here the rebuild drives it.
                a.UpdateRect();
            }
            if (axis == 0)
            {
                (c as ILayoutElement)?.CalculateLayoutInputHorizontal();
                c.SetLayoutHorizontal();
            }
            else
            {
                (c as ILayoutElement)?.CalculateLayoutInputVertical();
                c.SetLayoutVertical();
            }
        }

        static void Try(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Track(UIBehaviour b)
        {
            if (!tracked.Contains(b))
            {
                tracked.Add(b);
            }
            signatures.Remove(b);
        }

        internal static void Untrack(UIBehaviour b)
        {
            tracked.Remove(b);
            signatures.Remove(b);
            if (b.transform != null && b.transform.parent is RectTransform p)
            {
                MarkLayoutForRebuild(p);
            }
        }

        // The top of the chain of layout groups above the object: a layout is rebuilt from there.
        static RectTransform Root(Transform rect)
        {
            Transform root = rect;
            for (Transform t = rect.parent; t is RectTransform; t = t.parent)
            {
                bool group = false;
                foreach (Component c in t.GetComponents<Component>())
                {
                    group |= c is ILayoutGroup && c is Behaviour b && b.isActiveAndEnabled;
                }
                if (!group)
                {
                    break;
                }
                root = t;
            }
            return root as RectTransform;
        }

        // What a tracked layout rests on: its size, and its children and their layout sizes, or its own layout sizes.
        static int Signature(UIBehaviour b)
        {
            var h = new HashCode();
            var rt = (RectTransform)b.transform;
            h.Add(rt.rect.size);
            if (b is LayoutGroup)
            {
                for (int i = 0; i < rt.childCount; i++)
                {
                    Transform t = rt.GetChild(i);
                    h.Add(t);
                    h.Add(t.gameObject.activeInHierarchy);
                    if (t.gameObject.activeInHierarchy && t is RectTransform c)
                    {
                        h.Add(c.sizeDelta);
                        h.Add(LayoutGroup.Ignored(c));
                        h.Add(LayoutUtility.Sizes(c, 0));
                        h.Add(LayoutUtility.Sizes(c, 1));
                    }
                }
            }
            else if (b is ContentSizeFitter)
            {
                h.Add(LayoutUtility.Sizes(rt, 0));
                h.Add(LayoutUtility.Sizes(rt, 1));
            }
            else if (rt.parent is RectTransform p)
            {
                h.Add(p.rect.size);
            }
            return h.ToHashCode();
        }

        /// <summary>
        /// Each frame this rebuilds the marked roots and every tracked layout whose signature has
        /// changed since its last rebuild; Unity rebuilds only what was marked dirty, in the canvas
        /// update before rendering.
        /// </summary>
        static void Step()
        {
            var roots = new List<RectTransform>(dirty);
            dirty.Clear();
            foreach (UIBehaviour b in tracked.ToArray())
            {
                if (b == null || !b.isActiveAndEnabled)
                {
                    continue;
                }
                if (!signatures.TryGetValue(b, out int s) || s != Signature(b))
                {
                    RectTransform r = Root(b.transform);
                    if (!roots.Contains(r))
                    {
                        roots.Add(r);
                    }
                }
            }
            foreach (RectTransform r in roots)
            {
                if (r != null && r.gameObject.activeInHierarchy)
                {
                    ForceRebuildLayoutImmediate(r);
                }
            }
            foreach (UIBehaviour b in tracked.ToArray())
            {
                if (b != null && b.isActiveAndEnabled && roots.Exists(r => r != null && b.transform.IsChildOf(r)))
                {
                    signatures[b] = Signature(b);
                }
            }
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();
        [SerializeField]
        protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized]
        readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        Vector3 m_TotalMin, m_TotalPreferred, m_TotalFlexible;

        public RectOffset padding { get => m_Padding; set { m_Padding = value; SetDirty(); } }
        public TextAnchor childAlignment { get => m_ChildAlignment; set { m_ChildAlignment = value; SetDirty(); } }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual float minWidth => m_TotalMin.x;
        public virtual float preferredWidth => m_TotalPreferred.x;
        public virtual float flexibleWidth => m_TotalFlexible.x;
        public virtual float minHeight => m_TotalMin.y;
        public virtual float preferredHeight => m_TotalPreferred.y;
        public virtual float flexibleHeight => m_TotalFlexible.y;
        public virtual int layoutPriority => 0;

        public virtual void CalculateLayoutInputHorizontal() => CollectChildren();
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        // The active children that take part in the layout.
        protected void CollectChildren()
        {
            m_RectChildren.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i) is RectTransform rt && rt.gameObject.activeInHierarchy && !Ignored(rt))
                {
                    m_RectChildren.Add(rt);
                }
            }
        }

        internal static bool Ignored(RectTransform rt)
        {
            foreach (ILayoutIgnorer i in rt.GetComponents<ILayoutIgnorer>())
            {
                if (i is Behaviour b && b.isActiveAndEnabled && i.ignoreLayout)
                {
                    return true;
                }
            }
            return false;
        }

        protected float GetTotalMinSize(int axis) => m_TotalMin[axis];
        protected float GetTotalPreferredSize(int axis) => m_TotalPreferred[axis];
        protected float GetTotalFlexibleSize(int axis) => m_TotalFlexible[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMin[axis] = totalMin;
            m_TotalPreferred[axis] = totalPreferred;
            m_TotalFlexible[axis] = totalFlexible;
        }

        protected float GetAlignmentOnAxis(int axis) => (axis == 0 ? (int)m_ChildAlignment % 3 : (int)m_ChildAlignment / 3) * 0.5f;

        // Where a block of that size starts along the axis, from the padding and the child alignment.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float surplus = rectTransform.rect.size[axis] - requiredSpaceWithoutPadding - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) => SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);

        // Places a child from the group's top-left corner: pos is its left (or top) edge, size its width (or height).
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            Vector2 min = rect.anchorMin, max = rect.anchorMax, s = rect.sizeDelta;
            min[axis] = max[axis] = axis == 0 ? 0f : 1f;
            s[axis] = size;
            rect.anchorMin = min;
            rect.anchorMax = max;
            rect.sizeDelta = s;
            Vector2 p = rect.anchoredPosition;
            p[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = p;
        }

        protected void SetDirty() => LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        protected override void OnEnable() => LayoutRebuilder.Track(this);
        protected override void OnDisable() => LayoutRebuilder.Untrack(this);
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing;
        [SerializeField]
        protected bool m_ChildForceExpandWidth = true;
        [SerializeField]
        protected bool m_ChildForceExpandHeight = true;
        [SerializeField]
        protected bool m_ChildControlWidth = true;
        [SerializeField]
        protected bool m_ChildControlHeight = true;
        [SerializeField]
        protected bool m_ReverseArrangement;

        public float spacing { get => m_Spacing; set { m_Spacing = value; SetDirty(); } }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set { m_ChildForceExpandWidth = value; SetDirty(); } }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set { m_ChildForceExpandHeight = value; SetDirty(); } }
        public bool childControlWidth { get => m_ChildControlWidth; set { m_ChildControlWidth = value; SetDirty(); } }
        public bool childControlHeight { get => m_ChildControlHeight; set { m_ChildControlHeight = value; SetDirty(); } }
        public bool reverseArrangement { get => m_ReverseArrangement; set { m_ReverseArrangement = value; SetDirty(); } }

        // A child's (min, preferred, flexible) size along the axis: its own size when the group does not control it.
        Vector3 ChildSizes(RectTransform child, int axis)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            Vector3 s = control ? LayoutUtility.Sizes(child, axis) : new Vector3(child.sizeDelta[axis], child.sizeDelta[axis], 0f);
            if (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight)
            {
                s.z = Mathf.Max(s.z, 1f);
            }
            return s;
        }

        // Along the stacking axis the children's sizes add up with the spacing; across it the largest counts.
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            CollectChildren();
            bool across = isVertical != (axis == 1);
            Vector3 total = Vector3.zero;
            foreach (RectTransform child in rectChildren)
            {
                Vector3 s = ChildSizes(child, axis);
                total = across ? new Vector3(Mathf.Max(total.x, s.x), Mathf.Max(total.y, s.y), Mathf.Max(total.z, s.z))
                    : total + s + new Vector3(m_Spacing, m_Spacing, 0f);
            }
            if (!across && rectChildren.Count > 0)
            {
                total -= new Vector3(m_Spacing, m_Spacing, 0f);
            }
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            SetLayoutInputForAxis(total.x + pad, Mathf.Max(total.x, total.y) + pad, total.z, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float size = rectTransform.rect.size[axis];
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            float align = GetAlignmentOnAxis(axis);
            if (isVertical != (axis == 1))
            {
                foreach (RectTransform child in rectChildren)
                {
                    Vector3 s = ChildSizes(child, axis);
                    float required = Mathf.Max(s.x, Mathf.Min(size - pad, s.z > 0f ? size : s.y));
                    float start = GetStartOffset(axis, required);
                    if (control)
                    {
                        SetChildAlongAxis(child, axis, start, required);
                    }
                    else
                    {
                        SetChildAlongAxis(child, axis, start + (required - child.sizeDelta[axis]) * align);
                    }
                }
                return;
            }
            float pos = axis == 0 ? padding.left : padding.top;
            float min = GetTotalMinSize(axis), pref = GetTotalPreferredSize(axis), flex = GetTotalFlexibleSize(axis);
            float perFlexible = 0f;
            if (size > pref)
            {
                if (flex == 0f)
                {
                    pos = GetStartOffset(axis, pref - pad);
                }
                else
                {
                    perFlexible = (size - pref) / flex;
                }
            }
            float t = min == pref ? 0f : Mathf.Clamp01((size - min) / (pref - min));
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[m_ReverseArrangement ? rectChildren.Count - 1 - i : i];
                Vector3 s = ChildSizes(child, axis);
                float childSize = Mathf.Lerp(s.x, s.y, t) + s.z * perFlexible;
                if (control)
                {
                    SetChildAlongAxis(child, axis, pos, childSize);
                }
                else
                {
                    SetChildAlongAxis(child, axis, pos + (childSize - child.sizeDelta[axis]) * align);
                }
                pos += childSize + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() => CalcAlongAxis(0, false);
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() => CalcAlongAxis(0, true);
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField]
        protected Corner m_StartCorner;
        [SerializeField]
        protected Axis m_StartAxis;
        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField]
        protected Vector2 m_Spacing;
        [SerializeField]
        protected Constraint m_Constraint;
        [SerializeField]
        protected int m_ConstraintCount = 2;

        public Corner startCorner { get => m_StartCorner; set { m_StartCorner = value; SetDirty(); } }
        public Axis startAxis { get => m_StartAxis; set { m_StartAxis = value; SetDirty(); } }
        public Vector2 cellSize { get => m_CellSize; set { m_CellSize = value; SetDirty(); } }
        public Vector2 spacing { get => m_Spacing; set { m_Spacing = value; SetDirty(); } }
        public Constraint constraint { get => m_Constraint; set { m_Constraint = value; SetDirty(); } }
        public int constraintCount { get => m_ConstraintCount; set { m_ConstraintCount = Mathf.Max(1, value); SetDirty(); } }

        int Count => rectChildren.Count;

        // How many cells fit along the axis in the group's rectangle.
        int Fit(int axis)
        {
            float step = m_CellSize[axis] + m_Spacing[axis];
            float room = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical) + m_Spacing[axis] + 0.001f;
            return step <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt(room / step));
        }

        float Span(int axis, int cells) => (axis == 0 ? padding.horizontal : padding.vertical) + (m_CellSize[axis] + m_Spacing[axis]) * cells - m_Spacing[axis];

        public override void CalculateLayoutInputHorizontal()
        {
            CollectChildren();
            int min = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount : m_Constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(Count / (float)m_ConstraintCount) : 1;
            int pref = m_Constraint == Constraint.Flexible ? Mathf.CeilToInt(Mathf.Sqrt(Count)) : min;
            SetLayoutInputForAxis(Span(0, min), Span(0, pref), -1f, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            CollectChildren();
            int rows = m_Constraint == Constraint.FixedColumnCount ? Mathf.CeilToInt(Count / (float)m_ConstraintCount)
                : m_Constraint == Constraint.FixedRowCount ? m_ConstraintCount : Mathf.CeilToInt(Count / (float)Fit(0));
            SetLayoutInputForAxis(Span(1, rows), Span(1, rows), -1f, 1);
        }

        public override void SetLayoutHorizontal()
        {
            foreach (RectTransform child in rectChildren)
            {
                // Only the width and a left edge of 0 are set here, and the cells get their places
                // in the vertical pass; Unity's horizontal pass sets the full cell size and
                // top-left anchors and places nothing.
                SetChildAlongAxis(child, 0, 0f, m_CellSize.x);
            }
        }

        public override void SetLayoutVertical()
        {
            int n = Count;
            if (n == 0)
            {
                return;
            }
            int cellsX = Fit(0), cellsY = Fit(1);
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                cellsX = m_ConstraintCount;
                cellsY = Mathf.CeilToInt(n / (float)cellsX);
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                cellsY = m_ConstraintCount;
                cellsX = Mathf.CeilToInt(n / (float)cellsY);
            }
            bool rowsFirst = m_StartAxis == Axis.Horizontal;
            int perLine = Mathf.Max(1, rowsFirst ? cellsX : cellsY);
            int usedX = rowsFirst ? Mathf.Min(cellsX, n) : Mathf.Min(cellsX, Mathf.CeilToInt(n / (float)perLine));
            int usedY = rowsFirst ? Mathf.Min(cellsY, Mathf.CeilToInt(n / (float)perLine)) : Mathf.Min(cellsY, n);
            float startX = GetStartOffset(0, Span(0, usedX) - padding.horizontal);
            float startY = GetStartOffset(1, Span(1, usedY) - padding.vertical);
            for (int i = 0; i < n; i++)
            {
                int x = rowsFirst ? i % perLine : i / perLine;
                int y = rowsFirst ? i / perLine : i % perLine;
                if ((int)m_StartCorner % 2 == 1)
                {
                    x = usedX - 1 - x;
                }
                if ((int)m_StartCorner / 2 == 1)
                {
                    y = usedY - 1 - y;
                }
                SetChildAlongAxis(rectChildren[i], 0, startX + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, startY + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField]
        bool m_IgnoreLayout;
        [SerializeField]
        float m_MinWidth = -1f, m_MinHeight = -1f, m_PreferredWidth = -1f, m_PreferredHeight = -1f, m_FlexibleWidth = -1f, m_FlexibleHeight = -1f;
        [SerializeField]
        int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        /// <summary>
        /// Unlike Unity's, these setters mark nothing for rebuild; the next frame still finds the
        /// change through the signature of a tracked layout group on the parent or a content size
        /// fitter on the same object.
        /// </summary>
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
        public virtual int layoutPriority { get => m_LayoutPriority; set => m_LayoutPriority = value; }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField]
        protected FitMode m_HorizontalFit;
        [SerializeField]
        protected FitMode m_VerticalFit;

        public FitMode horizontalFit { get => m_HorizontalFit; set { m_HorizontalFit = value; SetDirty(); } }
        public FitMode verticalFit { get => m_VerticalFit; set { m_VerticalFit = value; SetDirty(); } }

        public virtual void SetLayoutHorizontal() => Fit(0, m_HorizontalFit);
        public virtual void SetLayoutVertical() => Fit(1, m_VerticalFit);

        void Fit(int axis, FitMode mode)
        {
            if (mode != FitMode.Unconstrained)
            {
                var rt = (RectTransform)transform;
                Vector3 s = LayoutUtility.Sizes(rt, axis);
                rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, mode == FitMode.MinSize ? s.x : s.y);
            }
        }

        protected void SetDirty() => LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
        protected override void OnEnable() => LayoutRebuilder.Track(this);
        protected override void OnDisable() => LayoutRebuilder.Untrack(this);
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField]
        AspectMode m_AspectMode;
        [SerializeField]
        float m_AspectRatio = 1f;

        public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; UpdateRect(); } }
        public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; UpdateRect(); } }

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }

        // Gives the rectangle the ratio (width / height), from its width, its height or its parent's rectangle.
        internal void UpdateRect()
        {
            var rt = (RectTransform)transform;
            if (!IsActive() || m_AspectRatio <= 0f)
            {
                return;
            }
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    Vector2 p = rt.parent is RectTransform parent ? parent.rect.size : Vector2.zero;
                    bool byHeight = (p.y * m_AspectRatio < p.x) == (m_AspectMode == AspectMode.FitInParent);
                    Vector2 size = byHeight ? new Vector2(p.y * m_AspectRatio, p.y) : new Vector2(p.x, p.x / m_AspectRatio);
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = size - p;
                    break;
            }
        }

        protected override void OnEnable()
        {
            LayoutRebuilder.Track(this);
            UpdateRect();
        }

        protected override void OnDisable() => LayoutRebuilder.Untrack(this);
    }
}
