using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// TextAdjustLocalized whose font size can be set per language on this text alone.
    /// </summary>
    public class TextAdjustLocalizedWithOverrides : TextAdjustLocalized
    {
        [Serializable]
        public class FontSizeOverride
        {
            public string language;
            public int fontSize;
        }

        [SerializeField]
        private FontSizeOverride[] overrides = new FontSizeOverride[0];

        protected override void Adjust()
        {
            base.Adjust();
            foreach (FontSizeOverride o in overrides)
            {
                if (o.language == Localizer.currentLanguage)
                    fontSize = o.fontSize;
            }
        }
    }
}
