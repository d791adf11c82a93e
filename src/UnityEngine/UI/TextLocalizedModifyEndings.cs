using System.Text;

namespace UnityEngine.UI
{
    /// <summary>
    /// Line-break rules for Japanese and Chinese: a wrapped line must not begin with closing
    /// punctuation, so the character before it is moved down with it by a line break.
    /// </summary>
    public static class TextLocalizedModifyEndings
    {
        private const string noLineStart = ".,:;!?)]}、。，．・：；！？）］｝〕〉》」』】ー々ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";

        /// <summary>
        /// Returns the text with line breaks added where the generator wraps it before such a
        /// character; in other languages the text is returned unchanged.
        /// </summary>
        public static string ModifyLanguageEndings(string text, TextGenerator generator, TextGenerationSettings settings)
        {
            if (Localizer.currentLanguage != "ja" && Localizer.currentLanguage != "zh-Hans")
                return text;

            generator.Populate(text, settings);
            StringBuilder result = new StringBuilder(text);
            // From the last line up, so an added break does not move the earlier indices.
            for (int i = generator.lineCount - 1; i > 0; i--)
            {
                int start = generator.lines[i].startCharIdx;
                if (start >= 2 && start < text.Length && noLineStart.IndexOf(text[start]) >= 0 && text[start - 1] != '\n' && text[start - 2] != '\n')
                    result.Insert(start - 1, '\n');
            }
            return result.ToString();
        }
    }
}
