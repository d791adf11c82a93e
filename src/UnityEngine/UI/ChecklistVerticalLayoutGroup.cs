/*
 * Vertical layout in which chosen children are followed by their own spacing value instead of the
 * group's spacing. Matching uses one index that advances only on a match, so
 * spacingOverrideObjects must be listed in child order. An entry out of order blocks every later
 * entry from matching. The index is reset at the start of each size pass and each placement pass.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UnityEngine.UI {
    public class ChecklistVerticalLayoutGroup : FlexibleVerticalLayoutGroup {
        [System.Serializable]
        public class SpacingOverrideObject {
            public RectTransform obj;
            public float value;
        }
        public List<SpacingOverrideObject> spacingOverrideObjects;

        protected ChecklistVerticalLayoutGroup() { }

        private int currOverrideIndex;

        protected override void CalculateSpacing(RectTransform child, float childSize, ref float pos) {
            if (currOverrideIndex < spacingOverrideObjects.Count && child == spacingOverrideObjects[currOverrideIndex].obj) {
                // Example: a child 40 tall with an override of 10 moves the next child's position
                // by 50.
                pos += childSize + spacingOverrideObjects[currOverrideIndex].value;
                currOverrideIndex++;
            }
            else {
                base.CalculateSpacing(child, childSize, ref pos);
            }
        }

        protected override void CalculateSpacingTotal(RectTransform child, float min, float preferred, ref float totalMin, ref float totalPreferred) {
            if (currOverrideIndex < spacingOverrideObjects.Count && child == spacingOverrideObjects[currOverrideIndex].obj) {
                totalMin += min + spacingOverrideObjects[currOverrideIndex].value;
                totalPreferred += preferred + spacingOverrideObjects[currOverrideIndex].value;
                currOverrideIndex++;
            }
            else {
                base.CalculateSpacingTotal(child, min, preferred, ref totalMin, ref totalPreferred);
            }
        }

        protected override void CalcAlongAxis(int axis, bool isVertical) {
            currOverrideIndex = 0;
            base.CalcAlongAxis(axis, isVertical);
        }

        protected override void SetChildrenAlongAxis(int axis, bool isVertical) {
            currOverrideIndex = 0;
            base.SetChildrenAlongAxis(axis, isVertical);
        }
    }
}
