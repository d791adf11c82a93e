// Stand-in for Unity's UI: Graphic, MaskableGraphic and Image (no rendering; colour, cross-fades and layout sizes).
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI graphic: its colour, and the canvas renderer colour that CrossFadeColor/CrossFadeAlpha tween over
    /// the frame loop (unscaled or scaled time), as Unity's TweenRunner does; an inactive graphic takes the target at once.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        Color m_RendererColor = Color.white;
        Coroutine m_Tween;

        public virtual Color color
        {
            get { return m_Color; }
            // This only stores the colour. Unity's Graphic also marks its vertices dirty when the
            // colour changes. In both, the canvas renderer colour that the cross-fades tween is
            // left unchanged.
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public virtual void SetLayoutDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetLayoutDirty();
        }

        protected override void OnDisable()
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (!LayoutRebuilder.isRebuilding)
            {
                SetLayoutDirty();
            }
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
            {
                return;
            }
            if (m_Tween != null)
            {
                StopCoroutine(m_Tween);
                m_Tween = null;
            }
            Color start = m_RendererColor;
            if (start.Equals(targetColor))
            {
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                m_RendererColor = TweenValue(start, targetColor, 1, useRGB, useAlpha);
                return;
            }
            m_Tween = StartCoroutine(Tween(start, targetColor, duration, ignoreTimeScale, useRGB, useAlpha));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1, 1, 1, alpha), duration, ignoreTimeScale, true, false);
        }

        IEnumerator Tween(Color start, Color target, float duration, bool ignoreTimeScale, bool useRGB, bool useAlpha)
        {
            float elapsed = 0;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                m_RendererColor = TweenValue(start, target, Mathf.Clamp01(elapsed / duration), useRGB, useAlpha);
                yield return null;
            }
            m_RendererColor = TweenValue(start, target, 1, useRGB, useAlpha);
            m_Tween = null;
        }

        static Color TweenValue(Color start, Color target, float t, bool useRGB, bool useAlpha)
        {
            Color c = Color.Lerp(start, target, t);
            if (!useRGB)
            {
                c.r = start.r;
                c.g = start.g;
                c.b = start.b;
            }
            if (!useAlpha)
            {
                c.a = start.a;
            }
            return c;
        }
    }

    /// <summary>A graphic that masks can clip (no masking here).</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>An image showing a sprite; its preferred size is the sprite's size.</summary>
    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite != value)
                {
                    m_Sprite = value;
                    SetLayoutDirty();
                }
            }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth
        {
            get { return 0; }
        }

        public virtual float preferredWidth
        {
            // This gives the sprite's pixel width as it is. Unity's Image divides it by
            // pixelsPerUnit, the sprite's pixels per unit over the canvas's reference pixels per
            // unit, so the two agree only when that ratio is 1. preferredHeight does the same with
            // the height.
            get { return sprite == null ? 0 : sprite.rect.width; }
        }

        public virtual float flexibleWidth
        {
            get { return -1; }
        }

        public virtual float minHeight
        {
            get { return 0; }
        }

        public virtual float preferredHeight
        {
            get { return sprite == null ? 0 : sprite.rect.height; }
        }

        public virtual float flexibleHeight
        {
            get { return -1; }
        }

        public virtual int layoutPriority
        {
            get { return 0; }
        }
    }
}
