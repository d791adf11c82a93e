/*
 * A horizontal layout group that places its children in ascending order of their LayoutElement
 * layoutPriority instead of their order in the hierarchy. Both layout passes call
 * SetChildrenAlongAxisCustom. Axis 0 lays the sorted children out in a row, and axis 1 sizes and
 * aligns each child within the height. The min, preferred and flexible totals come from the
 * inherited input pass. Those totals are sums, so the sort changes where children go, not how much
 * space they share.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layout class which will sort the children based on their LayoutElement's layoutPriority.
    /// This is necessary to have some UI be cut off before others.
    /// </summary>
    public class HorizontalLayoutGroupCustomOrdering : HorizontalLayoutGroup
    {
        protected HorizontalLayoutGroupCustomOrdering()
        {
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxisCustom(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxisCustom(1, false);
        }
        
        protected void SetChildrenAlongAxisCustom(int axis, bool isVertical)
        {
            // Every child needs a LayoutElement, or GetComponent returns null here. OrderBy is
            // stable, so children with equal priority keep their hierarchy order.
            List<RectTransform> sortedChildren = rectChildren.OrderBy((RectTransform o) => { return o.GetComponent<LayoutElement>().layoutPriority; }).ToList();
            
            float size = rectTransform.rect.size[axis];
            // With isVertical false this is true only for axis 1, the cross axis, where each child
            // is aligned within the row.
            bool alongOtherAxis = isVertical ^ (axis == 1);
            if (alongOtherAxis)
            {
                float innerSize = size - ((axis == 0 ? padding.horizontal : padding.vertical));
                // Each child is handled on its own along the cross axis, so the order of this loop
                // does not change the result.
                for (int i = sortedChildren.Count - 1; i >= 0; i--)
                {
                    RectTransform child = sortedChildren[i];

                    float minSize = LayoutUtility.GetMinSize(child, axis);
                    float preferredSize = LayoutUtility.GetPreferredSize(child, axis);
                    float flexibleSize = LayoutUtility.GetFlexibleSize(child, axis);
                    if ((axis == 0 ? childForceExpandWidth : childForceExpandHeight))
                    {
                        flexibleSize = Mathf.Max(flexibleSize, 1);
                    }

                    // A cross-axis child gets the inner size, clamped between its min and either
                    // the full size (if flexible) or its preferred size.
                    float requiredSpace = Mathf.Clamp(innerSize, minSize, flexibleSize > 0 ? size : preferredSize);
                    float startOffset = GetStartOffset(axis, requiredSpace);
                    SetChildAlongAxis(child, axis, startOffset, requiredSpace);
                }
                return;
            }

            float pos = (axis == 0 ? padding.right : padding.bottom);
            // When nothing is flexible and the preferred total fits, the whole row is positioned
            // with childAlignment via GetStartOffset.
            if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size)
                pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));

            float minMaxLerp = 0;
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
                minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));

            float itemFlexibleMultiplier = 0;
            if (size > GetTotalPreferredSize(axis))
            {
                if (GetTotalFlexibleSize(axis) > 0)
                    itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
            }

            for (int i = 0; i < sortedChildren.Count; i++)
            {
                RectTransform child = sortedChildren[i];

                float minSize = LayoutUtility.GetMinSize(child, axis);
                float preferredSize = LayoutUtility.GetPreferredSize(child, axis);
                float flexibleSize = LayoutUtility.GetFlexibleSize(child, axis);
                if ((axis == 0 ? childForceExpandWidth : childForceExpandHeight))
                {
                    flexibleSize = Mathf.Max(flexibleSize, 1);
                }

                float childSize = Mathf.Lerp(minSize, preferredSize, minMaxLerp);
                childSize += flexibleSize * itemFlexibleMultiplier;
                SetChildAlongAxis(child, axis, pos, childSize);

                // Each child starts after the previous one plus spacing.
                pos += childSize + spacing;
            }
        }

    }
}
