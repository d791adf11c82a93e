namespace UnityEngine.UI
{
    /// <summary>
    /// Text that takes the font, size and line spacing of its TextFieldManager category in the
    /// current language, and takes them again when the language changes. Attributes left empty (no
    /// font, size 0) keep the text's own.
    /// </summary>
    public class TextAdjustLocalized : Text
    {
        [SerializeField]
        protected string textFieldCategoryID;

        private Font defaultFont;
        private int defaultFontSize;

        protected override void Awake()
        {
            base.Awake();
            defaultFont = font;
            defaultFontSize = fontSize;
            Adjust();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Localizer.AddListener(OnLanguageChange);
            // a text hidden while the language changed catches up when shown again
            OnLanguageChange();
        }

        protected override void OnDisable()
        {
            Localizer.RemoveListener(OnLanguageChange);
            base.OnDisable();
        }

        protected virtual void OnLanguageChange()
        {
            Adjust();
        }

        protected virtual void Adjust()
        {
            if (string.IsNullOrEmpty(textFieldCategoryID) || TextFieldManager.instance == null)
                return;

            TextFieldAttributes attr = TextFieldManager.instance.GetAttributes(textFieldCategoryID);
            Font languageFont = attr.font;
            int languageSize = 0;
            switch (Localizer.currentLanguage)
            {
                case "ja":
                    languageFont = attr.JaFont;
                    languageSize = attr.jaFontSize;
                    break;
                case "zh-Hans":
                    languageFont = attr.ZhFont;
                    languageSize = attr.zhFontSize;
                    break;
                case "de":
                    languageSize = attr.deFontSize;
                    break;
            }
            font = languageFont != null ? languageFont : attr.font != null ? attr.font : defaultFont;
            fontSize = languageSize > 0 ? languageSize : attr.fontSize > 0 ? attr.fontSize : defaultFontSize;
            if (attr.lineSpacing > 0)
                lineSpacing = attr.lineSpacing;
        }
    }
}
