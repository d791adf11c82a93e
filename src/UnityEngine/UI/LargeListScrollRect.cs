using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// ScrollRect that supports long lists by dynamically adding/removing elements based on scroll location.
    /// </summary>
    public abstract class LargeListScrollRect : FlexibleLayoutGroup
    {
        [SerializeField]
        protected FlexibleLayoutGroup.LayoutType m_ChildWidthLayoutBehavior = FlexibleLayoutGroup.LayoutType.ForceExpand;
        public override FlexibleLayoutGroup.LayoutType childWidthLayoutBehavior { get { return m_ChildWidthLayoutBehavior; } set { SetProperty(ref m_ChildWidthLayoutBehavior, value); } }

        [SerializeField]
        protected FlexibleLayoutGroup.LayoutType m_ChildHeightLayoutBehavior = FlexibleLayoutGroup.LayoutType.ForceExpand;
        public override FlexibleLayoutGroup.LayoutType childHeightLayoutBehavior { get { return m_ChildHeightLayoutBehavior; } set { SetProperty(ref m_ChildHeightLayoutBehavior, value); } }

        /// <summary>
        /// The vertical spacing between elements
        /// </summary>
        [SerializeField]
        protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }

        /// <summary>
        /// The number of hidden elements at the top. These can be used as headers or invisible display space for the top row.
        /// </summary>
        [SerializeField]
        protected int m_ElementsAboveTop;
        public int elementsAboveTop { get { return m_ElementsAboveTop; } set { SetProperty(ref m_ElementsAboveTop, value); } }


        /// <summary>
        /// The transform that holds all the headers.
        ///
        /// headerContainer and extraChildContainer must be siblings of the scrollrect so they don't scroll.
        /// </summary>
        [SerializeField]
        protected Transform headerContainer;

        /// <summary>
        /// The transform in which all the unwanted child rects can be moved to.
        /// 
        /// headerContainer and extraChildContainer must be siblings of the scrollrect so they don't scroll.
        /// </summary>
        [SerializeField]
        protected Transform extraChildContainer;

        /// <summary>
        /// currPadding is the extra top padding that stands in for rows scrolled past; currIndex is
        /// the data index shown in the first recycled row.
        /// </summary>
        protected float currPadding;
        protected int currIndex;

        /// <summary>
        /// While isJumping is true, scroll events are ignored and the next vertical layout pass
        /// moves the content by paddingDelta.
        /// </summary>
        protected bool isJumping = false;
        protected float paddingDelta = 0;
        protected ScrollRect scroll;

        /// <summary>
        /// The amount of values that need to fill the scrollable content (not including headers and other invisible elements).
        /// </summary>
        protected abstract int valuesCount { get; }

        /// <summary>
        /// Called to set a particular element to its particular data.
        /// 
        /// ElementsAboveTop does not affect this indexing.
        /// </summary>
        /// <param name="textElement"></param>
        /// <param name="index"></param>
        /// <param name="justText"></param>
        protected abstract void SetElement(LargeListScrollRectElement textElement, int index, bool justText);

        /// <summary>
        /// Called to pick the correct child between the two options that's of the correct type.
        /// </summary>
        /// <param name="isHeader"></param>
        /// <param name="currChild"></param>
        /// <returns></returns>
        protected abstract RectTransform GetCorrectChild(bool isHeader, RectTransform currChild);

        /// <summary>
        /// Called to determine whether an element should be a header or not.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected abstract bool ShouldIndexBeHeader(int index);

        protected override void Awake()
        {
            base.Awake();
            // Requires a ScrollRect on this object or a parent, and reacts to every scroll change.
            scroll = GetComponentInParent<ScrollRect>();

            scroll.onValueChanged.AddListener(delegate (Vector2 notUsed) {
                PosnChange();
            });
        }



        /// <summary>
        /// Called when the content of the scroll rect moves.
        /// </summary>
        public void PosnChange()
        {
            // Moves at most one row per scroll event: the top row goes to the bottom once the
            // content has scrolled past it plus spacing, and the bottom row goes back to the top
            // once the view rises above the first data row.
            if (!isJumping)
            {
                var vPosn = (transform as RectTransform).anchoredPosition.y;

                // Stops recycling downward once currIndex reaches valuesCount.
                if (currIndex < valuesCount)
                {
                    if (vPosn > (-rectChildren[m_ElementsAboveTop].anchoredPosition.y +
                        rectChildren[m_ElementsAboveTop].rect.height +
                        m_Spacing))
                    {
                        AddObjectToBottom(ref currPadding, rectChildren[0], null);
                        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
                    }
                }
                if (currIndex > 0)
                {
                    if (vPosn < (-rectChildren[m_ElementsAboveTop].anchoredPosition.y))
                    {
                        AddObjectToTop(ref currPadding, rectChildren[rectChildren.Count - 1], null);
                        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
                    }
                }
            }
        }

        /// <summary>
        /// Forces the content anchor to be at the correct location.
        /// </summary>
        protected void RollBackToCurrentTop()
        {
            (transform as RectTransform).anchoredPosition = new Vector2((transform as RectTransform).anchoredPosition.x,
                -((transform.GetChild(m_ElementsAboveTop) as RectTransform).anchoredPosition.y));
        }


        /// <summary>
        /// Called to pick and set the correct child at a particular index for a particular data element at a different index.
        /// Then, the child will be moved to the correct location in the hierarchy if necessary.
        /// </summary>
        /// <param name="childIndex"></param>
        /// <param name="textIndex"></param>
        /// <param name="child"></param>
        /// <param name="textElement"></param>
        protected void SetCorrectChildAtIndex(int childIndex, int textIndex, ref RectTransform child, out LargeListScrollRectElement textElement)
        {
            GetCorrectChild(textIndex, ref child, out textElement);
            child.SetSiblingIndex(childIndex);
        }

        protected void GetCorrectChild(int index, ref RectTransform child, out LargeListScrollRectElement textElement)
        {
            textElement = child.GetComponent<LargeListScrollRectElement>();
            // From here on, index is a data index: values below zero or at or beyond valuesCount
            // deactivate the element, and other values activate it.
            index -= m_ElementsAboveTop;
            textElement = GetCorrectChild<LargeListScrollRectElement>(ShouldIndexBeHeader(index), textElement, ref child);

            if (index < 0 || index >= valuesCount)
            {
                textElement.Deactivate();
            }
            else
            {
                textElement.Activate();
            }
        }

        protected T GetCorrectChild<T>(bool shouldBeHeader, ref RectTransform child)
            where T : LargeListScrollRectElement
        {
            var textElement = child.GetComponent<LargeListScrollRectElement>();

            return GetCorrectChild<T>(shouldBeHeader, textElement, ref child);
        }

        /// <summary>
        /// When the element's header flag differs from the one needed, the subclass supplies the
        /// other child, which is moved into this content. Otherwise the same element is returned.
        /// </summary>
        protected T GetCorrectChild<T>(bool shouldBeHeader, LargeListScrollRectElement textElement, ref RectTransform child)
            where T : LargeListScrollRectElement
        {
            if (textElement.isHeader && !shouldBeHeader)
            {
                child = GetCorrectChild(textElement.isHeader, child);

                child.SetParent(transform, false);

                return child.GetComponent<T>();
            }
            else if (!textElement.isHeader && shouldBeHeader)
            {
                child = GetCorrectChild(textElement.isHeader, child);

                child.SetParent(transform, false);

                return child.GetComponent<T>();
            }
            else
            {
                return textElement as T;
            }
        }
        

        /// <summary>
        /// Callback based on moving a list element to the bottom of the content.
        /// </summary>
        /// <param name="curr"></param>
        /// <param name="child"></param>
        /// <param name="textElement"></param>
        protected virtual void AddObjectToBottom(ref float curr, RectTransform child, LargeListScrollRectElement textElement)
        {
            // The height moved is added to the padding so content above the view keeps its place.
            curr += AddObjectToBottom(child, textElement);
        }

        /// <summary>
        /// Callback based on moving a list element to the top of the content.
        /// </summary>
        /// <param name="curr"></param>
        /// <param name="child"></param>
        /// <param name="textElement"></param>
        protected virtual void AddObjectToTop(ref float curr, RectTransform child, LargeListScrollRectElement textElement)
        {
            curr -= AddObjectToTop(child, textElement);
        }
        
        /// <summary>
        /// Moves any list element to the bottom and returns the height of the element (including spacing).
        /// </summary>
        /// <param name="child"></param>
        /// <param name="textElement"></param>
        /// <returns></returns>
        protected virtual float AddObjectToBottom(RectTransform child, LargeListScrollRectElement textElement)
        {
            // The height is read before the child is reused, so the padding grows by the height of
            // the row that left the top.
            float val = LayoutUtility.GetPreferredSize(child, 1);

            // The new bottom row index is the child count plus currIndex, counted in child slots
            // including the hidden top elements.
            GetCorrectChild(rectChildren.Count + currIndex, ref child, out textElement);

            SetElementCorrected(textElement, rectChildren.Count + currIndex, isJumping);

            child.SetAsLastSibling();

            currIndex++;
            return val + m_Spacing;
        }

        /// <summary>
        /// Moves any list element to the top and returns the height of the element (including spacing).
        /// </summary>
        /// <param name="child"></param>
        /// <param name="textElement"></param>
        /// <returns></returns>
        protected virtual float AddObjectToTop(RectTransform child, LargeListScrollRectElement textElement)
        {
            GetCorrectChild(currIndex - 1, ref child, out textElement);

            SetElementCorrected(textElement, currIndex - 1, isJumping);

            child.SetSiblingIndex(0);

            currIndex--;
            // Unlike AddObjectToBottom, the height is taken after the child is refilled, so the
            // padding shrinks by the height of the incoming row.
            return LayoutUtility.GetPreferredSize(child, 1) + m_Spacing;
        }
        
        /// <summary>
        /// Jump to a particular index in the content and display elements above and below.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rollback"></param>
        protected virtual void JumpToIndex(int index, bool rollback = true)
        {
            if (rollback)
                RollBackToCurrentTop();

            // The upper bound is valuesCount itself, not valuesCount - 1.
            index = Mathf.Clamp(index, 0, valuesCount);

            if (currIndex != index)
            {
                isJumping = true;
                LargeListScrollRectElement textElement = null;
                paddingDelta = 0;
                // Rows are recycled one at a time until currIndex matches. The total height change
                // collects in paddingDelta, which SetLayoutVertical then applies to the content
                // position.
                while (currIndex < index)
                {
                    AddObjectToBottom(ref paddingDelta, transform.GetChild(0) as RectTransform, textElement);
                }
                while (currIndex > index)
                {
                    AddObjectToTop(ref paddingDelta, transform.GetChild(transform.childCount - 1) as RectTransform, textElement);
                }
                currPadding += paddingDelta;
                LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
            }
        }

        /// <summary>
        /// Refresh all elements in the content without moving them.
        /// </summary>
        public virtual void SimpleRefresh()
        {
            RectTransform child;
            LargeListScrollRectElement textElement = null;
            for (int i = 0; i < transform.childCount; i++)
            {
                child = transform.GetChild(i) as RectTransform;

                SimpleRefreshElement(i, child, out textElement);

                SetElementCorrected(textElement, i + currIndex, false);
            }

            // Called on every refresh and reset; this unloads assets no longer referenced, which
            // can be slow.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Called when an element needs to be refreshed.
        /// 
        /// Override to refresh the element based on its index.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="child"></param>
        /// <param name="textObj"></param>
        protected virtual void SimpleRefreshElement(int i, RectTransform child, out LargeListScrollRectElement textObj)
        {
            textObj = child.GetComponent<LargeListScrollRectElement>();
        }

        /// <summary>
        /// Refreshes the content and moves the top to display the previously displayed top element.
        /// </summary>
        public virtual void Refresh()
        {
            isJumping = true;
            LargeListScrollRectElement textElement = null;
            int prevIndex = currIndex;
            paddingDelta = currPadding;

            ResetElements(textElement, true);

            while (currIndex < prevIndex)
            {
                AddObjectToBottom(ref currPadding, transform.GetChild(0) as RectTransform, textElement);
            }
            paddingDelta = currPadding - paddingDelta;

            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }

        public void ResetElements(bool setContents)
        {
            LargeListScrollRectElement textElement = null;
            ResetElements(textElement, setContents);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Resets all the elements of the content to their initial starting position.
        /// </summary>
        /// <param name="textObj"></param>
        /// <param name="setContents"></param>
        protected virtual void ResetElements(LargeListScrollRectElement textObj, bool setContents)
        {
            // Padding starts negative by the height of the hidden top elements, so they sit above
            // the visible top.
            currIndex = 0;
            currPadding = -GetBufferOffset();
            RectTransform child;
            // With setContents false, only the hidden top elements are reset.
            for (int i = 0; i < (setContents ? transform.childCount : m_ElementsAboveTop); i++)
            {
                child = transform.GetChild(i) as RectTransform;
                SetCorrectChildAtIndex(i, i, ref child, out textObj);
                SetElementCorrected(textObj, i, false);
            }
        }

        /// <summary>
        /// Gets distance from the top of the content based on the amount of ElementsAboveTop.
        /// </summary>
        /// <returns></returns>
        protected virtual float GetBufferOffset()
        {
            float currHeight = 0;
            for (int i = 0; i < m_ElementsAboveTop; i++)
            {
                currHeight += LayoutUtility.GetPreferredSize(transform.GetChild(i) as RectTransform, 1) + m_Spacing;
            }
            return currHeight;
        }


        /// <summary>
        /// Index counts child slots including the hidden top elements. Slots outside the data range
        /// are not filled.
        /// </summary>
        protected void SetElementCorrected(LargeListScrollRectElement textElement, int index, bool justText = false)
        {
            if (index >= m_ElementsAboveTop && index < (valuesCount + m_ElementsAboveTop))
            {
                SetElement(textElement, index - m_ElementsAboveTop, justText);
            }
        }

        /// <summary>
        /// Called by Unity prior to size calculations for this RectTransform. 
        /// Also called whenever a value changes in the inspector. 
        /// This function can calculate the required horizontal size for the RectTransform and pass it to LayoutInputForAxis.
        /// For this to have any effect the RectTransform needs to be driven by a component implementing the ILayoutElement interface
        /// (directly or by extending the UIBehaviour abstract class).
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            if (childWidthLayoutBehavior != LayoutType.Fixed)
            {
                CalcAlongAxis(0, true);
            }
        }

        /// <summary>
        /// Called by Unity prior to size calculations for this RectTransform.
        /// Also called whenever a value changes in the inspector.
        /// This function can calculate the required vertical size for the RectTransform and pass it to LayoutInputForAxis.
        /// For this to have any effect the RectTransform needs to be driven by a component implementing the ILayoutElement interface
        /// (directly or by extending the UIBehaviour abstract class).
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
            if (childHeightLayoutBehavior != LayoutType.Fixed)
            {
                CalcAlongAxis(1, true);
            }
        }

        /// <summary>
        /// Called by Unity after layout size calculations are done and the RectTransform can be resized.
        /// Also called whenever a value changes in the inspector.
        /// This function can resize all the children of this RectTransform.
        /// In this function calls to LayoutComplete and GraphicUpdateComplete will have no effect as the
        /// layout system is currently in the process of handling layout completion at the time of notification.
        /// </summary>
        public override void SetLayoutHorizontal()
        {
            if (childWidthLayoutBehavior != LayoutType.Fixed)
            {
                SetChildrenAlongAxis(0, true);
            }
        }

        /// <summary>
        /// Called by Unity after SetLayoutHorizontal has been called on all the Layout Controllers anywhere in the system.
        /// Also called whenever a value changes in the inspector.
        /// This function can resize all the children of this RectTransform.
        /// In this function calls to LayoutComplete and GraphicUpdateComplete will have no effect as the
        /// layout system is currently in the process of handling layout completion at the time of notification.
        /// </summary>
        public override void SetLayoutVertical()
        {
            if (childHeightLayoutBehavior != LayoutType.Fixed)
            {
                SetChildrenAlongAxis(1, true);
            }
            // Runs after a jump once the new padding is laid out: it shifts the content by the
            // padding change, refills every row and stops the scroll momentum.
            if (isJumping)
            {
                (transform as RectTransform).anchoredPosition += new Vector2(0, paddingDelta);
                isJumping = false;
                SimpleRefresh();
                scroll.velocity = Vector2.zero;
            }
        }

        /// <summary>
        /// Sets the size of all the children based on layout constraints.
        /// </summary>
        /// <param name="axis"> 0 for horizontal, 1 for vertical</param>
        /// <param name="isVertical">Whether we are calculating for a vertical layout group or not</param>
        protected virtual void CalcAlongAxis(int axis, bool isVertical)
        {
            // On the vertical axis currPadding counts as extra top padding, so the content stays
            // as tall as if the recycled rows were still there.
            float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical + currPadding);
            float minsize = combinedPadding;
            float prefferedSize = combinedPadding;
            float totalFlexibleSize = 0;
            bool alongOtherAxis = (isVertical ^ (axis == 1));

            for (int i = 0; i < GetChildCountForSizing(); ++i)
            {
                RectTransform rectChild = rectChildren[i];
                float min = LayoutUtility.GetMinSize(rectChild, axis);
                float preferred = LayoutUtility.GetPreferredSize(rectChild, axis);
                float flexible = LayoutUtility.GetFlexibleSize(rectChild, axis);

                if ((axis == 0 ? childWidthLayoutBehavior : childHeightLayoutBehavior)
                    == LayoutType.ForceExpand)
                {
                    flexible = Mathf.Max(flexible, 1);
                }

                if (alongOtherAxis)
                {
                    minsize = Mathf.Max(min + combinedPadding, minsize);
                    prefferedSize = Mathf.Max(preferred + combinedPadding, prefferedSize);
                    totalFlexibleSize = Mathf.Max(flexible, totalFlexibleSize);
                }
                else
                {
                    minsize += min + spacing;
                    prefferedSize += preferred + spacing;
                    totalFlexibleSize += flexible;
                }
            }

            // The spacing after the last child is removed.
            if (!alongOtherAxis && rectChildren.Count > 0)
            {
                minsize -= spacing;
                prefferedSize -= spacing;
            }
            prefferedSize = Mathf.Max(minsize, prefferedSize);
            SetLayoutInputForAxis(minsize, prefferedSize, totalFlexibleSize, axis);
        }

        /// <summary>
        /// Near the end of the data, only the rows that still hold values count toward size. For
        /// example, with 10 values, 1 hidden element, 5 children and currIndex 7, the count is 10 +
        /// 1 - 7 = 4.
        /// </summary>
        protected virtual int GetChildCountForSizing()
        {
            if ((currIndex + (rectChildren.Count - m_ElementsAboveTop)) < valuesCount)
            {
                return rectChildren.Count;
            }
            else
            {
                return valuesCount + m_ElementsAboveTop - currIndex;
            }
        }

        /// <summary>
        /// Gets the children sized based on layout constraints.
        /// </summary>
        /// <param name="axis">0 for horizontal, 1 for vertical</param>
        /// <param name="isVertical"> Whether we are calculating for a vertical layout group or not</param>
        protected virtual void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool alongOtherAxis = (isVertical ^ (axis == 1));
            if (alongOtherAxis)
            {
                float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical + currPadding);

                for (int i = 0; i < rectChildren.Count; ++i)
                {
                    RectTransform child = rectChildren[i];

                    float min = LayoutUtility.GetMinSize(child, axis);
                    float preferred = LayoutUtility.GetPreferredSize(child, axis);
                    float flexible = LayoutUtility.GetFlexibleSize(child, axis);

                    if ((axis == 0 ? childWidthLayoutBehavior : childHeightLayoutBehavior) == LayoutType.ForceExpand)
                    {
                        flexible = Mathf.Max(flexible, 1);
                    }

                    float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);
                    float startOffset = GetStartOffset(axis, requiredSpace);
                    SetChildAndPivotAlongAxis(child, axis, startOffset, requiredSpace);
                }
            }
            else
            {
                // Rows start below the top padding plus currPadding.
                float pos = (axis == 0 ? padding.left : padding.top + currPadding);
                float minMaxLerp = 0;
                if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
                    minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));

                float itemFlexibleMultiplier = 0;
                if (size > GetTotalPreferredSize(axis))
                {
                    if (GetTotalFlexibleSize(axis) > 0)
                        itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
                }

                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];

                    float min = LayoutUtility.GetMinSize(child, axis);
                    float preferred = LayoutUtility.GetPreferredSize(child, axis);
                    float flexible = LayoutUtility.GetFlexibleSize(child, axis);

                    if ((axis == 0 ? childWidthLayoutBehavior : childHeightLayoutBehavior) == LayoutType.ForceExpand)
                    {
                        flexible = Mathf.Max(flexible, 1);
                    }

                    float childSize = Mathf.Lerp(min, preferred, minMaxLerp);
                    childSize += flexible * itemFlexibleMultiplier;
                    SetChildAndPivotAlongAxis(child, axis, pos, childSize);

                    pos += childSize + spacing;
                }
            }
        }

        /// <summary>
        /// A vertical axis forces the top pivot so rows are laid from the top edge. The tracker
        /// marks the driven properties so the inspector locks them.
        /// </summary>
        protected void SetChildAndPivotAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (axis == 1 && rect.pivot.y != 1) rect.pivot = new Vector2(rect.pivot.x, 1);

            if (childWidthLayoutBehavior != LayoutType.Fixed && childHeightLayoutBehavior != LayoutType.Fixed)
            {
                m_Tracker.Add(this, rect,
                    DrivenTransformProperties.Anchors |
                    DrivenTransformProperties.AnchoredPosition |
                    DrivenTransformProperties.SizeDelta |
                    DrivenTransformProperties.PivotY);
            }
            else if (axis == 0)
            {
                m_Tracker.Add(this, rect,
                        DrivenTransformProperties.AnchorMinX |
                        DrivenTransformProperties.AnchorMaxX |
                        DrivenTransformProperties.AnchoredPositionX |
                        DrivenTransformProperties.SizeDeltaX |
                        DrivenTransformProperties.PivotY);
            }
            else
            {
                m_Tracker.Add(this, rect,
                        DrivenTransformProperties.AnchorMinY |
                        DrivenTransformProperties.AnchorMaxY |
                        DrivenTransformProperties.AnchoredPositionY |
                        DrivenTransformProperties.SizeDeltaY |
                        DrivenTransformProperties.PivotY);
            }
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }
    }
}
