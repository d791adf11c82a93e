/*
 * Extends the button's tint to a Text component that is looked up again on every transition. The
 * two flags choose where to look, and when neither is set no text is tinted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ButtonWithText : ButtonAltAnim {
        [SerializeField]
        protected bool useText = true;
        [SerializeField]
        protected bool useTextInChildren = true;

        protected Text GetText() {
            Text retText = null;
            // With both flags set, GetComponentInChildren checks this object first and then its
            // children depth first.
            if (useText && useTextInChildren) {
                retText = GetComponentInChildren<Text>();
            }
            else if (useText) {
                retText = GetComponent<Text>();
            }
            else if (useTextInChildren) {
                // Only direct children are searched, and the first Text found wins.
                foreach (Transform child in transform) {
                    retText = child.GetComponent<Text>();
                    if (retText != null) {
                        break;
                    }
                }
            }
            return retText;
        }

        protected override void StartColorTweenAlt(Color targetColor, bool instant) {
            Text text = GetText();
            if (text != null) {
                text.CrossFadeColor(targetColor, instant ? 0.0f : colors.fadeDuration, true, true);
            }
        }
    }
}
