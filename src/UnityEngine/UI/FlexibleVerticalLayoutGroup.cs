/*
 * Stacks children top to bottom inside the padding: CalcAlongAxis folds the children's min,
 * preferred and flexible sizes into the group's layout input, and SetChildrenAlongAxis reads those
 * totals back to size and place each child. Along the stack, children slide from min toward
 * preferred size, then share any space past the preferred total by flexible weight; across it,
 * each child is sized alone against the inner width. An axis set to Fixed is skipped in both
 * passes.
 */
namespace UnityEngine.UI
{
    /// <summary>
    /// Stacks its children from the top, sized by the flexible layout rules. The space after each
    /// child goes through CalculateSpacing and CalculateSpacingTotal, called once per child in order,
    /// so subclasses can vary it per child.
    /// </summary>
    public class FlexibleVerticalLayoutGroup : FlexibleLayoutGroup
    {
        /// <summary>
        /// Width defaults to ForceExpand, so children fill the inner width; height defaults to
        /// UseLayout, so heights follow each child's own layout sizes.
        /// </summary>
        [SerializeField]
        protected LayoutType m_ChildWidthLayoutBehavior = LayoutType.ForceExpand;
        public override LayoutType childWidthLayoutBehavior { get { return m_ChildWidthLayoutBehavior; } set { SetProperty(ref m_ChildWidthLayoutBehavior, value); } }

        [SerializeField]
        protected LayoutType m_ChildHeightLayoutBehavior = LayoutType.UseLayout;
        public override LayoutType childHeightLayoutBehavior { get { return m_ChildHeightLayoutBehavior; } set { SetProperty(ref m_ChildHeightLayoutBehavior, value); } }

        [SerializeField]
        protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }

        protected FlexibleVerticalLayoutGroup() { }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            if (childWidthLayoutBehavior != LayoutType.Fixed)
                CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical()
        {
            if (childHeightLayoutBehavior != LayoutType.Fixed)
                CalcAlongAxis(1, true);
        }

        public override void SetLayoutHorizontal()
        {
            if (childWidthLayoutBehavior != LayoutType.Fixed)
                SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            if (childHeightLayoutBehavior != LayoutType.Fixed)
                SetChildrenAlongAxis(1, true);
        }

        /// <summary>
        /// The space below a child in the placement pass: moves pos past the child and the spacing.
        /// </summary>
        protected virtual void CalculateSpacing(RectTransform child, float size, ref float pos)
        {
            pos += size + spacing;
        }

        /// <summary>
        /// The space a child and the spacing after it add to the group's min and preferred size.
        /// </summary>
        protected virtual void CalculateSpacingTotal(RectTransform child, float min, float preferred, ref float totalMin, ref float totalPreferred)
        {
            totalMin += min + spacing;
            totalPreferred += preferred + spacing;
        }

        private float GetChildFlexibleSize(RectTransform child, int axis)
        {
            float flexible = LayoutUtility.GetFlexibleSize(child, axis);
            // A child declaring flexible 0 is raised to 1, so it still takes a share of extra
            // space; a child declaring 2.5 keeps 2.5.
            if ((axis == 0 ? childWidthLayoutBehavior : childHeightLayoutBehavior) == LayoutType.ForceExpand)
                flexible = Mathf.Max(flexible, 1);
            return flexible;
        }

        /// <param name="axis">0 for horizontal, 1 for vertical</param>
        /// <param name="isVertical">Whether the group stacks vertically</param>
        protected virtual void CalcAlongAxis(int axis, bool isVertical)
        {
            float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);
            float totalMin = combinedPadding;
            float totalPreferred = combinedPadding;
            float totalFlexible = 0;
            // True for the axis across the stack, which in this vertical group is axis 0 (width).
            bool alongOtherAxis = (isVertical ^ (axis == 1));

            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float min = LayoutUtility.GetMinSize(child, axis);
                float preferred = LayoutUtility.GetPreferredSize(child, axis);
                float flexible = GetChildFlexibleSize(child, axis);

                if (alongOtherAxis)
                {
                    // Across the stack the group needs only its largest child plus padding, and
                    // takes the largest flexible size rather than a sum.
                    totalMin = Mathf.Max(min + combinedPadding, totalMin);
                    totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                }
                else
                {
                    CalculateSpacingTotal(child, min, preferred, ref totalMin, ref totalPreferred);
                    totalFlexible += flexible;
                }
            }

            if (!alongOtherAxis && rectChildren.Count > 0)
            {
                // A spacing was added after every child, the last one too, so one spacing comes
                // back off: three children of min 20 and preferred 30, with spacing 5 and padding
                // 10+10, give 20+3×25−5 = 90 and 20+3×35−5 = 120.
                totalMin -= spacing;
                totalPreferred -= spacing;
            }
            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            // SetChildrenAlongAxis reads these back through GetTotalMinSize, GetTotalPreferredSize
            // and GetTotalFlexibleSize.
            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
        }

        /// <param name="axis">0 for horizontal, 1 for vertical</param>
        /// <param name="isVertical">Whether the group stacks vertically</param>
        protected virtual void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool alongOtherAxis = (isVertical ^ (axis == 1));
            if (alongOtherAxis)
            {
                float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    float min = LayoutUtility.GetMinSize(child, axis);
                    float preferred = LayoutUtility.GetPreferredSize(child, axis);
                    // A flexible child fills the inner size, and any other child takes the inner
                    // size capped at its preferred size, never below min: width 200, padding 20,
                    // min 50 and preferred 100 give 100, or 180 when the child is flexible.
                    float requiredSpace = Mathf.Clamp(innerSize, min, GetChildFlexibleSize(child, axis) > 0 ? size : preferred);
                    SetChildAlongAxis(child, axis, GetStartOffset(axis, requiredSpace), requiredSpace);
                }
            }
            else
            {
                float pos = (axis == 0 ? padding.left : padding.top);
                float minMaxLerp = 0;
                // How far the rect reaches from the min total toward the preferred total, from 0
                // to 1; it stays 0 when the two are equal, so nothing divides by zero. Totals 90
                // and 120 at height 105 give 0.5.
                if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
                    minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));

                float itemFlexibleMultiplier = 0;
                // Only space past the preferred total is shared, per unit of flexible weight:
                // height 150 over a preferred 120 with total flexible 3 gives 10, so a child of
                // preferred 30 and flexible 1 gets 40.
                if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0)
                    itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);

                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    float childSize = Mathf.Lerp(LayoutUtility.GetMinSize(child, axis), LayoutUtility.GetPreferredSize(child, axis), minMaxLerp);
                    childSize += GetChildFlexibleSize(child, axis) * itemFlexibleMultiplier;
                    SetChildAlongAxis(child, axis, pos, childSize);
                    // A subclass that changes the gap here changes only placement; the reported
                    // totals come from CalculateSpacingTotal.
                    CalculateSpacing(child, childSize, ref pos);
                }
            }
        }
    }
}
