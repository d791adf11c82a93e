// Stand-in for Unity's UI: ScrollRect (content moved by drags, velocity and elasticity in LateUpdate) and Scrollbar.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scrollbar; its handle is the graphic inside the track.</summary>
    public class Scrollbar : Selectable
    {
        [SerializeField] RectTransform m_HandleRect;

        /// <summary>
        /// The setter here only stores the rect, whereas Unity's setter also refreshes the
        /// scrollbar's cached references and the handle's visuals when the value changes.
        /// </summary>
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
    }

    /// <summary>Scrolls content inside the viewport: drags move it, velocity (inertia) and elastic pull-back run in
    /// LateUpdate, onValueChanged fires whenever the content or view moves. Positions are
    /// worked out from the rects (content and its parents up to the viewport are assumed unrotated).</summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        bool m_HasRebuiltLayout;
        Vector2 m_PointerStartCursor;
        Vector2 m_ContentStartPosition;
        Vector2 m_ViewMin, m_ViewMax, m_ContentMin, m_ContentMax;
        Vector2 m_PrevPosition, m_PrevViewMin, m_PrevViewMax, m_PrevContentMin, m_PrevContentMax;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        /// <summary>
        /// Unity's viewport setter also marks the ScrollRect's cached state as dirty; this stub
        /// only stores the new viewport.
        /// </summary>
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            LayoutRebuilder.RegisterPostLayout(() =>
            {
                if (this != null && m_Content != null)
                {
                    UpdateBounds();
                    UpdatePrevData();
                    m_HasRebuiltLayout = true;
                }
            });
        }

        /// <summary>As Unity, the first use after enabling runs the layout first, so the laid-out content is the start.</summary>
        void EnsureLayoutHasRebuilt()
        {
            if (!m_HasRebuiltLayout && !LayoutRebuilder.isRebuilding)
            {
                Canvas.ForceUpdateCanvases();
            }
        }

        void UpdatePrevData()
        {
            m_PrevPosition = m_Content.anchoredPosition;
            m_PrevViewMin = m_ViewMin;
            m_PrevViewMax = m_ViewMax;
            m_PrevContentMin = m_ContentMin;
            m_PrevContentMax = m_ContentMax;
        }

        protected override void OnDisable()
        {
            m_HasRebuiltLayout = false;
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Velocity = Vector2.zero;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            UpdateBounds();
            m_PointerStartCursor = LocalCursor(eventData);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + LocalCursor(eventData) - m_PointerStartCursor;
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                for (int axis = 0; axis < 2; axis++)
                {
                    if (offset[axis] != 0)
                    {
                        position[axis] -= RubberDelta(offset[axis], (m_ViewMax - m_ViewMin)[axis]);
                    }
                }
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Dragging = false;
            }
        }

        /// <summary>Screen position in canvas units (screen pixels divided by the canvas scale factor).</summary>
        Vector2 LocalCursor(PointerEventData eventData)
        {
            Canvas c = GetComponentInParent<Canvas>();
            // Unity maps the pointer into the view rect's local space through the press event
            // camera. This stub ignores the camera and any position, rotation or scale between the
            // root canvas and the view. Drag distances therefore differ from Unity's on camera or
            // world-space canvases, or under a scaled or rotated view.
            return eventData.position / (c == null ? 1 : c.rootCanvas.scaleFactor);
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
        }

        void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }
            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, deltaTime);
                        m_Velocity[axis] = Mathf.Abs(speed) < 1 ? 0 : speed;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        if (Mathf.Abs(m_Velocity[axis]) < 1)
                        {
                            m_Velocity[axis] = 0;
                        }
                        position[axis] += m_Velocity[axis] * deltaTime;
                    }
                    else
                    {
                        m_Velocity[axis] = 0;
                    }
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    position += CalculateOffset(position - m_Content.anchoredPosition);
                }
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && deltaTime > 0)
            {
                m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - m_PrevPosition) / deltaTime, deltaTime * 10);
            }
            if (m_ViewMin != m_PrevViewMin || m_ViewMax != m_PrevViewMax || m_ContentMin != m_PrevContentMin || m_ContentMax != m_PrevContentMax || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        /// <summary>Unity's Mathf.SmoothDamp with unlimited speed.</summary>
        static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float deltaTime)
        {
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * deltaTime;
            velocity = (velocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (target - current > 0 == output > target)
            {
                output = target;
                velocity = deltaTime > 0 ? (output - target) / deltaTime : 0;
            }
            return output;
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float contentSize = m_ContentMax[axis] - m_ContentMin[axis], viewSize = m_ViewMax[axis] - m_ViewMin[axis];
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return m_ViewMin[axis] > m_ContentMin[axis] ? 1 : 0;
            }
            return (m_ViewMin[axis] - m_ContentMin[axis]) / (contentSize - viewSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            float hiddenLength = (m_ContentMax[axis] - m_ContentMin[axis]) - (m_ViewMax[axis] - m_ViewMin[axis]);
            float contentMinPosition = m_ViewMin[axis] - value * hiddenLength;
            Vector2 position = m_Content.anchoredPosition;
            float newPosition = position[axis] + contentMinPosition - m_ContentMin[axis];
            if (Mathf.Abs(position[axis] - newPosition) > 0.01f)
            {
                position[axis] = newPosition;
                m_Content.anchoredPosition = position;
                m_Velocity[axis] = 0;
                UpdateBounds();
            }
        }

        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Vector2 min = m_ContentMin + delta, max = m_ContentMax + delta;
            if (m_Horizontal)
            {
                float maxOffset = m_ViewMax.x - max.x, minOffset = m_ViewMin.x - min.x;
                if (minOffset < -0.001f)
                {
                    offset.x = minOffset;
                }
                else if (maxOffset > 0.001f)
                {
                    offset.x = maxOffset;
                }
            }
            if (m_Vertical)
            {
                float maxOffset = m_ViewMax.y - max.y, minOffset = m_ViewMin.y - min.y;
                if (maxOffset > 0.001f)
                {
                    offset.y = maxOffset;
                }
                else if (minOffset < -0.001f)
                {
                    offset.y = minOffset;
                }
            }
            return offset;
        }

        /// <summary>The view rect and the content rect in the view's space; content smaller than the view is grown to it
        /// around the content's pivot, as Unity does.</summary>
        void UpdateBounds()
        {
            Rect view = viewRect.rect;
            m_ViewMin = view.min;
            m_ViewMax = view.max;
            if (m_Content == null)
            {
                m_ContentMin = m_ContentMax = Vector2.zero;
                return;
            }
            Vector2 min = m_Content.rect.min, max = m_Content.rect.max;
            for (RectTransform t = m_Content; t != viewRect && t.parent is RectTransform parent; t = parent)
            {
                Rect p = parent.rect;
                Vector2 anchor = t.anchorMin + Vector2.Scale(t.anchorMax - t.anchorMin, t.pivot);
                Vector2 pivotPosition = p.min + Vector2.Scale(anchor, p.size) + t.anchoredPosition;
                Vector2 scale = t.localScale;
                min = pivotPosition + Vector2.Scale(min, scale);
                max = pivotPosition + Vector2.Scale(max, scale);
            }
            Vector2 size = max - min, center = (min + max) / 2, viewSize = m_ViewMax - m_ViewMin;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = viewSize[axis] - size[axis];
                if (excess > 0)
                {
                    center[axis] -= excess * (m_Content.pivot[axis] - 0.5f);
                    size[axis] = viewSize[axis];
                }
            }
            m_ContentMin = center - size / 2;
            m_ContentMax = center + size / 2;
        }
    }
}
