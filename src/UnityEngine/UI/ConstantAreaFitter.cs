using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    /// <summary>
    /// Resizes a RectTransform to fit the constant Area
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class ConstantAreaFitter : UIBehaviour, ILayoutSelfController {

        public enum AreaMode {
            None,
            /// <summary>
            /// the width will control the height
            /// </summary>
            WidthControlsHeight,
            /// <summary>
            /// the height will control the width
            /// </summary>
            HeightControlsWidth
        }
        [SerializeField]
        private float m_BaseWidth;
        /// <summary>
        /// Each setter recomputes only when the value actually changes.
        /// </summary>
        public float baseWidth {
            get {
                return m_BaseWidth;
            }
            set {
                if (SetPropertyUtilityExternal.SetStruct(ref m_BaseWidth, value)) {
                    SetDirty();
                }
            }
        }

        [SerializeField]
        private float m_BaseHeight;
        public float baseHeight {
            get {
                return m_BaseHeight;
            }
            set {
                if (SetPropertyUtilityExternal.SetStruct(ref m_BaseHeight, value)) {
                    SetDirty();
                }
            }
        }


        [SerializeField]
        private float m_ScaleFactor = 1f;
        public float scaleFactor {
            get {
                return m_ScaleFactor;
            }
            set {
                if (SetPropertyUtilityExternal.SetStruct(ref m_ScaleFactor, value)) {
                    SetDirty();
                }
            }
        }

        [SerializeField]
        private AreaMode m_AreaMode;
        public AreaMode areaMode {
            get {
                return m_AreaMode;
            }
            set {
                if (SetPropertyUtilityExternal.SetStruct(ref m_AreaMode, value)) {
                    SetDirty();
                }
            }
        }


        [SerializeField]
        private float m_MinSize;
        public float minSize {
            get {
                return m_MinSize;
            }
            set {
                if (SetPropertyUtilityExternal.SetStruct(ref m_MinSize, value)) {
                    SetDirty();
                }
            }
        }


        [System.NonSerialized]
        private RectTransform m_Rect;
        private RectTransform rectTransform {
            get {
                if (m_Rect == null)
                    m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }

		/// <summary>
		/// When this is false and the app runs as the phone version, the driven axis is set to its
		/// base size and is not tracked.
		/// </summary>
		[SerializeField]
        private bool updateForPhone = true;

		// The tracker of driven transformation properties
        private DrivenRectTransformTracker m_Tracker;

        protected ConstantAreaFitter() { }

        #region ILayoutController Callbacks
        protected override void OnEnable() {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable() {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }
        #endregion

        protected override void OnRectTransformDimensionsChange() {
            UpdateRect();
        }

        /// <summary>
        /// The tracker is cleared first so that an axis driven under the old mode is released when
        /// the mode changes.
        /// </summary>
        private void UpdateRect() {
            m_Tracker.Clear();
            switch (m_AreaMode) {
                case AreaMode.None:
                return;
                case AreaMode.HeightControlsWidth: {
					// Only modify the cell size if we run on the tablet, or if we are allowed to update on the phone 
					// i.e. if we DO want to update the cell size only for the tablet version, then 
					// if we are on the tablet: updateForPhone doesn't matter and we set the cell size 
					// if we are on the phone: we do not set the cell size if updating for phone is turned off
					if (!updateForPhone && DeviceManager.isPhoneVersion) {
						rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, m_BaseWidth);
						return;
					}
                    m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);
                    // Area is kept constant. With base 200×100 and a current height of 50, the
                    // width is 400. The 0.001 floor avoids dividing by zero when the height is
                    // zero.
                    float width = m_BaseWidth * m_BaseHeight / Mathf.Max(0.001f, rectTransform.rect.height);
                    // scaleFactor blends from the base toward the exact value: 1 gives the full
                    // value, 0 keeps the base. With the numbers above and a factor of 0.5, the
                    // width is 300, then at least minSize.
                    width = Mathf.Max(m_MinSize, m_BaseWidth + (width - m_BaseWidth) * m_ScaleFactor);
                    rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                    break;
                }
                case AreaMode.WidthControlsHeight: {
					// Only modify the cell size if we run on the tablet, or if we are allowed to update on the phone 
					if (!updateForPhone && DeviceManager.isPhoneVersion) {
						rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, m_BaseHeight);
						return;
					}
                    m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaY);
                    // Same as the width case with the axes swapped. With base 200×100 and a
                    // current width of 400, the height is 50.
                    float height = m_BaseHeight * m_BaseWidth / Mathf.Max(0.001f, rectTransform.rect.width);
                    height = Mathf.Max(m_MinSize, m_BaseHeight + (height - m_BaseHeight) * m_ScaleFactor);
                    rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                    break;
                }
            }
        }

        public virtual void SetLayoutHorizontal() { }

        public virtual void SetLayoutVertical() { }

        /// <summary>
        /// Inactive components skip the update. OnEnable calls this again, so a change made while
        /// inactive is applied then.
        /// </summary>
        protected void SetDirty() {
            if (!IsActive())
                return;
            UpdateRect();
        }
    }
}
