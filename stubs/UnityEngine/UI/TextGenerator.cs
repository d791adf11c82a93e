// Stand-in for Unity's UI text: Font and the text generator, with a plain text metric in place of glyphs.
// Metric (pixels, i.e. canvas units times settings.scaleFactor): every visible character is CharWidth * fontSize wide,
// every line is LineHeight * fontSize * lineSpacing high. Rich-text tags (b, i, color, size, material) take no width.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }

    /// <summary>A dynamic font placeholder: no glyphs, sizes come from the text metric.</summary>
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize
        {
            // Fixed at 16 in this stub; in Unity this is the size read from the imported font.
            get { return 16; }
        }

        public int lineHeight
        {
            // Taken from the stub metric, not from font data: 16 * 1.15 = 18.4, rounded to 18.
            get { return Mathf.RoundToInt(fontSize * TextGenerator.LineHeight); }
        }
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    /// <summary>Breaks text into lines with the plain metric: at spaces when wrapping (a word longer than the width breaks
    /// between characters), always at '\n'; non-breaking spaces do not break.</summary>
    public class TextGenerator
    {
        public const float CharWidth = 0.5f;
        public const float LineHeight = 1.15f;
        const float Epsilon = 0.01f;
        static readonly Regex Tags = new Regex("</?(b|i|color|size|material)(=[^>]*)?>");

        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        Rect m_RectExtents;

        public IList<UILineInfo> lines
        {
            get { return m_Lines; }
        }

        public int lineCount
        {
            get { return m_Lines.Count; }
        }

        public Rect rectExtents
        {
            get { return m_RectExtents; }
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            settings.updateBounds = true;
            Populate(str, settings);
            return m_RectExtents.width;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            settings.updateBounds = true;
            Populate(str, settings);
            return m_RectExtents.height;
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            Vector2 extents = settings.generationExtents;
            float scale = settings.scaleFactor > 0 ? settings.scaleFactor : 1;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && extents.x > 0;
            float wrapWidth = wrap ? extents.x * scale : float.PositiveInfinity;
            float[] widths = new float[str.Length];
            int size = settings.fontSize;
            List<int> starts = null;
            float maxWidth = 0, lineHeight = 0;
            if (settings.resizeTextForBestFit && extents.x > 0 && extents.y > 0)
            {
                for (size = settings.resizeTextMaxSize; size > settings.resizeTextMinSize; size--)
                {
                    starts = Layout(str, settings, size * scale, wrapWidth, widths, out maxWidth);
                    lineHeight = size * scale * LineHeight * settings.lineSpacing;
                    if (starts.Count * lineHeight <= extents.y * scale + Epsilon && maxWidth <= extents.x * scale + Epsilon)
                    {
                        break;
                    }
                }
            }
            starts = Layout(str, settings, size * scale, wrapWidth, widths, out maxWidth);
            lineHeight = size * scale * LineHeight * settings.lineSpacing;
            int count = starts.Count;
            if (settings.verticalOverflow == VerticalWrapMode.Truncate && extents.y > 0)
            {
                count = Mathf.Min(count, Mathf.FloorToInt((extents.y * scale + Epsilon) / lineHeight));
            }
            float height = count * lineHeight;
            float alignX = (int)settings.textAnchor % 3 * 0.5f, alignY = (int)settings.textAnchor / 3 * 0.5f;
            float top = (1 - settings.pivot.y) * extents.y * scale - ((extents.y * scale) - height) * alignY;
            m_Lines.Clear();
            for (int i = 0; i < count; i++)
            {
                m_Lines.Add(new UILineInfo { startCharIdx = starts[i], height = Mathf.RoundToInt(lineHeight), topY = top - i * lineHeight });
            }
            Vector2 box = settings.updateBounds ? new Vector2(count > 0 ? maxWidth : 0, height) : extents * scale;
            m_RectExtents = new Rect(-settings.pivot.x * extents.x * scale + (extents.x * scale - box.x) * alignX, top - box.y, box.x, box.y);
            // Always true here, even with no font set. Unity's Populate returns false when
            // generation fails, for example when there is no font.
            return true;
        }

        /// <summary>Returns the start index of every line; maxWidth is the widest line without trailing spaces.</summary>
        static List<int> Layout(string str, TextGenerationSettings settings, float fontPixels, float wrapWidth, float[] widths, out float maxWidth)
        {
            for (int i = 0; i < str.Length; i++)
            {
                widths[i] = str[i] == '\n' ? 0 : fontPixels * CharWidth;
            }
            if (settings.richText)
            {
                foreach (Match m in Tags.Matches(str))
                {
                    for (int i = m.Index; i < m.Index + m.Length; i++)
                    {
                        widths[i] = 0;
                    }
                }
            }
            var starts = new List<int>();
            maxWidth = 0;
            if (str.Length == 0)
            {
                return starts;
            }
            int start = 0, breakAt = -1;
            float width = 0;
            starts.Add(0);
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c == '\n')
                {
                    maxWidth = Mathf.Max(maxWidth, LineWidth(str, widths, start, i));
                    start = i + 1;
                    starts.Add(start);
                    breakAt = -1;
                    width = 0;
                    continue;
                }
                if (c != ' ' && width > 0 && width + widths[i] > wrapWidth + Epsilon)
                {
                    int next = breakAt > start ? breakAt : i;
                    maxWidth = Mathf.Max(maxWidth, LineWidth(str, widths, start, next));
                    start = next;
                    starts.Add(start);
                    breakAt = -1;
                    width = 0;
                    for (int j = start; j < i; j++)
                    {
                        width += widths[j];
                    }
                }
                width += widths[i];
                if (c == ' ')
                {
                    breakAt = i + 1;
                }
            }
            maxWidth = Mathf.Max(maxWidth, LineWidth(str, widths, start, str.Length));
            return starts;
        }

        static float LineWidth(string str, float[] widths, int start, int end)
        {
            while (end > start && str[end - 1] == ' ')
            {
                end--;
            }
            float w = 0;
            for (int i = start; i < end; i++)
            {
                w += widths[i];
            }
            return w;
        }
    }
}
