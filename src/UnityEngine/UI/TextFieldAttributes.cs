/*
 * Serializable text style settings for one category, found by textFieldCategoryID. Each holds a
 * base font and size, the jaFontSize, zhFontSize and deFontSize variants, line spacing and
 * optional jaFont and zhFont. TextFieldManager changes these objects in place at startup.
 */
using System;

using UnityEngine;


using TextType = LunaUI.LunaTextArea.TextType;

namespace UnityEngine.UI
{
    [Serializable]
    public class TextFieldAttributes
    {
        public string textFieldCategoryID;

        public Font font;
        public int fontSize;

        public int jaFontSize;
        public int zhFontSize;
        public int deFontSize;

        public float lineSpacing;

        /// <summary>
        /// When true, phone builds do not get the size modifier.
        /// </summary>
        public bool excludeFromFontSizeModifier;

        public Font jaFont;
        public Font JaFont
        {
            get
            {
                return jaFont;
            }

            set
            {
                jaFont = value;
            }
        }

        public Font zhFont;
        public Font ZhFont
        {
            get
            {
                return zhFont;
            }

            set
            {
                zhFont = value;
            }
        }
    }
}
