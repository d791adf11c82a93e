using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Resizes a RectTransform to fit inside the parent
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class FitInParentMaxSize : UIBehaviour, ILayoutSelfController {
    [SerializeField]
    private Vector2 m_MaxSize;
    /// <summary>
    /// The max size of the object
    /// </summary>
    public Vector2 maxSize {
        get { return m_MaxSize; }
        set {
            if (SetPropertyUtilityExternal.SetStruct(ref m_MaxSize, value)) {
                SetDirty();
            }
        }
    }

    public float aspectRatio {
        get {
            // The floors guard against a negative width and against division by zero.
            return Mathf.Max(0,m_MaxSize.x) / Mathf.Max(0.001f, m_MaxSize.y);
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

    // The tracker of driven transformation properties
    private DrivenRectTransformTracker m_Tracker;

    protected FitInParentMaxSize() { }

    /// <summary>
    /// Called by Unity when the object gets activated
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();
        SetDirty();
    }

    /// <summary>
    /// Called by Unity when the object gets deactivated
    /// </summary>
    protected override void OnDisable() {
        m_Tracker.Clear();
        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        base.OnDisable();
    }

    /// <summary>
    /// Called by Unity when the rect transform dimensions change
    /// </summary>
    protected override void OnRectTransformDimensionsChange() {
        UpdateRect();
    }

    /// <summary>
    /// Updates the rect to fit the size
    /// </summary>
    private void UpdateRect() {
        if (!IsActive())
            return;
        m_Tracker.Clear();
        m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY | DrivenTransformProperties.AnchorMaxX | 
            DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMinY | DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.AnchoredPositionY);

        // Full stretch anchors make sizeDelta a difference from the parent size.
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchoredPosition = Vector2.zero;
        

        var parentSize = GetParentSize();
        // When the parent is wider than the ratio, the height limits the size. For example, parent
        // 1000×500 with maxSize 400×200 (ratio 2) gives a width of min(1000, 400) = 400, so
        // sizeDelta.x is -600.
        if (parentSize.y * aspectRatio < parentSize.x) {
            rectTransform.sizeDelta = new Vector2(
                GetSizeDeltaToProduceSize(Mathf.Min(parentSize.y * aspectRatio, m_MaxSize.x), 0),
                Mathf.Min(GetSizeDeltaToProduceSize(m_MaxSize.y, 1), 0));
        } else {
            rectTransform.sizeDelta = new Vector2(
                Mathf.Min(GetSizeDeltaToProduceSize(m_MaxSize.x, 0), 0),
                GetSizeDeltaToProduceSize(Mathf.Min(parentSize.x / aspectRatio, m_MaxSize.y), 1));
        }
    }

    /// <summary>
    /// The delta needed to reach the target size under the current anchors, which span the whole
    /// parent here.
    /// </summary>
    private float GetSizeDeltaToProduceSize(float size, int axis) {
        return size - GetParentSize()[axis] * (rectTransform.anchorMax[axis] - rectTransform.anchorMin[axis]);
    }

    private Vector2 GetParentSize() {
        var parent = rectTransform.parent as RectTransform;
        // Without a RectTransform parent the size is zero, so sizeDelta is just the target size.
        if (!parent)
            return Vector2.zero;
        return parent.rect.size;
    }

    /// <summary>
    /// Method called by the layout system. Has no effect
    /// </summary>
    public virtual void SetLayoutHorizontal() {
    }

    /// <summary>
    /// Method called by the layout system. Has no effect
    /// </summary>
    public virtual void SetLayoutVertical() {
    }

    /// <summary>
    /// Function that is called when this object is marked as dirty
    /// </summary>
    protected void SetDirty() {
        if (!IsActive())
            return;
        UpdateRect();
    }
}
