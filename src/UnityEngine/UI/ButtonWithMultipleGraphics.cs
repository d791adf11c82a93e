/*
 * Applies each tint the button receives to every graphic in altGraphics as well, with the same
 * fade timing as the target graphic.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ButtonWithMultipleGraphics : ButtonAltAnim {
        [SerializeField]
        protected Graphic[] altGraphics;

        protected override void StartColorTweenAlt(Color targetColor, bool instant) {
            foreach (Graphic g in altGraphics) {
                g.CrossFadeColor(targetColor, instant ? 0.0f : colors.fadeDuration, true, true);
            }
        }
    }
}
