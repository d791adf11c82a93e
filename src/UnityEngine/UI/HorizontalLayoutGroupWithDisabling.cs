/*
 * A horizontal layout group that turns groups of objects on or off as its inner width (width minus
 * horizontal padding) crosses set cutoffs. On each dimension change it compares the new width with
 * the previous one for every cutoff. It records a pending state only when the width crosses a
 * cutoff. Update applies the pending states on a later frame and clears them, so SetActive is
 * never called inside the dimension-change callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroupWithDisabling : HorizontalLayoutGroup
    {
        /// <summary>
        /// An internal class to hold data about the objects to disable when at certain sizes.
        /// </summary>
        [Serializable]
        public class CutoffElement
        {
            /// <summary>
            /// The size at which to start disabling the elements.
            /// </summary>
            public float cutoffSize;

            /// <summary>
            /// The elements to disable at the cutoff value or below.
            /// </summary>
            public GameObject[] objsToRemove;

            /// <summary>
            /// Null means no change is pending for this cutoff.
            /// </summary>
            public bool? nextState;
        }


        [SerializeField]
        private CutoffElement[] m_Cutoffs;


        private bool shouldUpdate = false;
        /// <summary>
        /// Starting at infinity makes the first measurement at or below a cutoff disable that
        /// cutoff's objects. A first width above every cutoff changes nothing.
        /// </summary>
        private float lastSize = float.PositiveInfinity;

        void Update()
        {
            if (shouldUpdate)
            {
                foreach (CutoffElement element in m_Cutoffs)
                {
                    if (element.nextState != null)
                        SetAllActive(element, element.nextState.Value);
                }
                shouldUpdate = false;
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            float currentSize = rectTransform.rect.size[0] - padding.horizontal;
            foreach (CutoffElement element in m_Cutoffs)
            {
                // Example: with a cutoff of 300, a width going from 250 to 320 re-enables the
                // objects, and one going from 320 to 250 disables them.
                if (currentSize > element.cutoffSize && lastSize <= element.cutoffSize)
                {
                    element.nextState = true;
                    shouldUpdate = true;
                }
                else if (currentSize <= element.cutoffSize && lastSize > element.cutoffSize)
                {
                    element.nextState = false;
                    shouldUpdate = true;
                }
            }
            lastSize = currentSize;
            // Base layout handling still runs after the cutoff check.
            base.OnRectTransformDimensionsChange();
        }

        private void SetAllActive(CutoffElement element, bool state)
        {
            foreach (GameObject obj in element.objsToRemove)
            {
                obj.SetActive(state);
            }
            // Clearing the pending state stops the next dirty frame from applying it again.
            element.nextState = null;
        }
    }
}
