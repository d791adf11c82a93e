/*
 * Button subclass whose state transitions handle only color tint, applying the tint to the target
 * graphic and then passing the same color to a subclass hook so extra graphics fade together.
 * Sprite swap and animation transitions are ignored. Clicks are dropped while more than one touch
 * is on screen. An unknown state maps to black.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public abstract class ButtonAltAnim : UnityEngine.UI.Button {
        protected override void DoStateTransition(SelectionState state, bool instant) {
            Color targetColor;
            switch (state) {
                case SelectionState.Normal:
                    targetColor = colors.normalColor;
                    break;
                case SelectionState.Highlighted:
                    targetColor = colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    targetColor = colors.pressedColor;
                    break;
                case SelectionState.Disabled:
                    targetColor = colors.disabledColor;
                    break;
                default:
                    targetColor = Color.black;
                    break;
            }

            // Inactive objects get no tween at all. The color is applied on the next state change
            // after the object becomes active.
            if (gameObject.activeInHierarchy) {
                switch (this.transition) {
                    case Transition.ColorTint:
                        StartColorTween(targetColor * colors.colorMultiplier, instant);
                        break;
                }
            }
        }

        protected void StartColorTween(Color targetColor, bool instant) {
            if (targetGraphic == null) {
                return;
            }

            // An instant change uses zero duration. Otherwise the button's fade duration applies,
            // and the subclass hook uses the same timing.
            targetGraphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
            StartColorTweenAlt(targetColor, instant);
        }

        protected abstract void StartColorTweenAlt(Color targetColor, bool instant);

        /// <summary>
        /// Clearing resets to white instantly, so the graphics lose any tint without a fade.
        /// </summary>
        protected override void InstantClearState() {
            switch (this.transition) {
                case Transition.ColorTint:
                    this.StartColorTween(Color.white, true);
                    break;
            }
            base.InstantClearState();
        }

        public override void OnPointerClick(PointerEventData eventData) {
            // Ignores the click when more than one touch is present, such as during a pinch.
            if (Input.touchCount > 1) {
                return;
            }
            base.OnPointerClick(eventData);
        }
    }
}
