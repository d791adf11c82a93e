namespace UnityEngine.UI
{
    /// <summary>
    /// Text set by key: assigning text stores the key and shows Localizer.Get(key); the string is
    /// looked up again when the language changes. Reading text gives the shown string.
    /// </summary>
    public class LocalizedText : TextAdjustLocalized
    {
        [SerializeField]
        private string m_Key;

        public override string text
        {
            get { return base.text; }
            set
            {
                m_Key = value;
                base.text = Localizer.Get(value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_Key != null)
                base.text = Localizer.Get(m_Key);
        }

        protected override void OnLanguageChange()
        {
            base.OnLanguageChange();
            if (m_Key != null)
                base.text = Localizer.Get(m_Key);
        }
    }
}
