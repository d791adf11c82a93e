// Stand-in for Unity's UI: Text, a graphic whose layout sizes come from the plain text metric of TextGenerator.
namespace UnityEngine.UI
{
    /// <summary>A text label. Without a font set it uses a default dynamic font, as a Text made in the editor gets Arial.</summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        static readonly Font s_DefaultFont = new Font("Arial");

        [SerializeField] Font m_Font = s_DefaultFont;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_RichText = true;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] float m_LineSpacing = 1;
        [SerializeField] protected string m_Text = "";
        TextGenerator m_TextCache;
        TextGenerator m_TextCacheForLayout;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text != value)
                {
                    m_Text = value;
                    // Only the layout is marked dirty. Unity's Text also calls SetVerticesDirty so
                    // that its mesh is rebuilt.
                    SetLayoutDirty();
                }
            }
        }

        public Font font { get { return m_Font; } set { Set(ref m_Font, value); } }
        public int fontSize { get { return m_FontSize; } set { Set(ref m_FontSize, value); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { Set(ref m_FontStyle, value); } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { Set(ref m_BestFit, value); } }
        public int resizeTextMinSize { get { return m_MinSize; } set { Set(ref m_MinSize, value); } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { Set(ref m_MaxSize, value); } }
        public TextAnchor alignment { get { return m_Alignment; } set { Set(ref m_Alignment, value); } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { Set(ref m_HorizontalOverflow, value); } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { Set(ref m_VerticalOverflow, value); } }
        public float lineSpacing { get { return m_LineSpacing; } set { Set(ref m_LineSpacing, value); } }

        /// <summary>
        /// Marks only the layout dirty on a change. Unity's setters also mark the vertices dirty,
        /// and the font setter marks the material dirty as well.
        /// </summary>
        void Set<T>(ref T field, T value)
        {
            if (!Equals(field, value))
            {
                field = value;
                SetLayoutDirty();
            }
        }

        /// <summary>The generator of the drawn text: filled with the current text and rect size when read.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                m_TextCache = m_TextCache ?? new TextGenerator();
                // Fills the generator on every read. Unity's getter only creates it, and the text
                // is generated when the mesh is rebuilt.
                m_TextCache.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
                return m_TextCache;
            }
        }

        /// <summary>The generator the layout sizes were last measured with.</summary>
        public TextGenerator cachedTextGeneratorForLayout
        {
            get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); }
        }

        /// <summary>Canvas pixels per unit: the canvas scale factor (fonts are dynamic), 1 outside a canvas.</summary>
        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                return c == null ? 1 : c.rootCanvas.scaleFactor;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                generationExtents = extents,
                font = font,
                fontSize = m_FontSize,
                resizeTextMinSize = m_MinSize,
                resizeTextMaxSize = m_MaxSize,
                textAnchor = m_Alignment,
                scaleFactor = pixelsPerUnit,
                color = color,
                pivot = rectTransform.pivot,
                richText = m_RichText,
                lineSpacing = m_LineSpacing,
                fontStyle = m_FontStyle,
                resizeTextForBestFit = m_BestFit,
                updateBounds = false,
                horizontalOverflow = m_HorizontalOverflow,
                verticalOverflow = m_VerticalOverflow
            };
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
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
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
            get { return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0))) / pixelsPerUnit; }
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
