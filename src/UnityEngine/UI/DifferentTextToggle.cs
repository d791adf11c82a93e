using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// Toggle that modifies a specific text component to fade between different colors based on on/off state
    /// This is useful for toggles that manage a different backdrop / text
    /// IE: Checkmark in a box, an outlined but highlighted text
    /// </summary>
    public class DifferentTextToggle : ColorAndSpriteToggle
    {
        /// <summary>
        /// Text component whose color follows the on/off state.
        /// </summary>
        [SerializeField]
        protected Text m_Text;
        [SerializeField]
        protected Color m_TextUpColor = Color.white;
        [SerializeField]
        protected Color m_TextDownColor = Color.black;

        protected override Color textDownColor
        {
            get { return m_TextDownColor; }
        }

        protected override Color textUpColor
        {
            get { return m_TextUpColor; }
        }

        /// <summary>
        /// A different text is required to be passed in as it can be in a different heirarchy than the
        /// targetGraphic in the actual Toggle.  This allows for any text to be changed rather than was previously
        /// supported in ColorAndSpriteToggle which only supports modifying Text that is a child of the toggle.
        /// 
        /// </summary>
        /// <returns></returns>
        protected override Text GetText()
        {
            return m_Text;
        }

        protected override bool ShouldSetText()
        {
            return true;
        }
    }
}
