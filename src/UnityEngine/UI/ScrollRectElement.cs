/*
 * A layout element that reports its Text component's sizes, so a layout group sizes each list
 * entry by its text. The text property reads and writes that Text directly. If no Text was
 * assigned, it looks for one among its children on enable. It never asks to be ignored by layout
 * and computes no layout input of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    public abstract class ScrollRectElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField]
        protected Text target;

        public string text
        {
            get { return target.text; }
            set { target.text = value; }
        }

        public virtual bool isHeader
        {
            get { return false; }
        }

        /// <summary>
        /// Each size value is taken live from target, so the entry follows its text content.
        /// </summary>
        public virtual float minWidth
        {
            get { return target.minWidth; }
        }

        public virtual float preferredWidth
        {
            get { return target.preferredWidth; }
        }

        public virtual float flexibleWidth
        {
            get { return target.flexibleWidth; }
        }

        public virtual float minHeight
        {
            get { return target.minHeight; }
        }

        public virtual float preferredHeight
        {
            get { return target.preferredHeight; }
        }

        public virtual float flexibleHeight
        {
            get { return target.flexibleHeight; }
        }

        public virtual int layoutPriority
        {
            get { return target.layoutPriority; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {}

        public virtual void CalculateLayoutInputVertical()
        {}

        public virtual bool ignoreLayout
        {
            get { return false; }
        }

        protected override void OnEnable()
        {
            // Only when nothing was serialized does it search this object and its children, taking
            // the first Text found.
            if (target == null)
            {
                target = GetComponentInChildren<Text>();
            }
            base.OnEnable();
        }
    }
}
