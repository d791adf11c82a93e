// ColorAndSpriteToggle extends the normal Toggle by adding the ability to modify and fade between two sprites as well as two different colors.

using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Toggle that drives its target graphic's color, its Image sprite, or both, from isOn, and can
    /// recolor a Text component as well.
    /// </summary>
    public class ColorAndSpriteToggle : ColorToggle
    {
        [SerializeField]
        protected Sprite upSprite;
        [SerializeField]
        protected Sprite downSprite;

        /// <summary>
        /// ColorMode changes only the color, SpriteMode only the sprite, ColorAndSpriteMode both.
        /// Text is recolored in every mode except SpriteMode.
        /// </summary>
        public enum ToggleMode
        {
            ColorMode,
            SpriteMode,
            ColorAndSpriteMode,
        }
        [SerializeField]
        protected ToggleMode mode = ToggleMode.ColorMode;

        // Allow the text to modified as well.
        [SerializeField]
        protected bool useText;
        [SerializeField]
        protected bool useTextInChildren;

        /// <summary>
        /// By default the text uses the same up and down colors as the graphic. Subclasses can
        /// override these to give the text its own colors.
        /// </summary>
        protected virtual Color textUpColor
        {
            get { return upColor; }
        }

        protected virtual Color textDownColor
        {
            get { return downColor; }
        }

        protected override void PlayEffect()
        {
            PlayEffect(true);
        }

        /// <summary>
        /// Plays the appropriate effect based on the on/off state and target(s) of the toggle.
        /// </summary>
        /// <param name="forceInstant"></param>
        protected override void PlayEffect(bool forceInstant)
        {
            // Without a target graphic nothing changes, not even the text.
            if (targetGraphic == null) return; // Silently return in case the toggle is configured with images.

            // In some cases we may not want to fade the color, Eg. Using a sprite only effect if targetGraphic is also a sprite.
            if (mode != ToggleMode.SpriteMode)
            {
                targetGraphic.color = isOn ? downColor : upColor;
            }

            // Toggle the text for this toggle as well.
            if (ShouldSetText())
            {
                SetText();
            }

            if (mode != ToggleMode.ColorMode)
            {
                // In the mixed mode the color and text are already applied before this return, so
                // only the sprite swap is skipped.
                if (!(targetGraphic is Image)) return; // Image componmemts are required for sprite switching.

                // Only change the sprite if there is one to change to.
                if (downSprite != null || upSprite != null)
                {
                    if (isOn)
                    {
                        (targetGraphic as Image).sprite = downSprite;
                    }
                    else
                    {
                        (targetGraphic as Image).sprite = upSprite;
                    }
                }
            }
        }

        /// <summary>
        /// Used to determine whether or not the subclass should modify the Text.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldSetText()
        {
            return mode != ToggleMode.SpriteMode;
        }

        /// <summary>
        /// Modify the text Color to fade between two different Colors.
        /// </summary>
        protected virtual void SetText()
        {
            // get the text component.
            Text text = GetText();

            // validate that we found the text in case this script exists in a self managed hierarchy.
            if (text != null)
            {
                text.color = (isOn ? textDownColor : textUpColor);
            }
        }

        /// <summary>
        /// Return the component that is supposed to hold the text
        /// Intended to be overriden for language change capability.
        /// </summary>
        /// <returns>The Text component</returns>
        protected virtual Text GetText()
        {
            return GetText<Text>();
        }

        /// <summary>
        /// Selects the appropriate component to search for modified text.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T GetText<T>() where T : Text
        {
            // Get the Text since the toggle wants to take over the Text.
            T text = null;
            if (useText && useTextInChildren)
            {
                // searching for text on self or children.
                text = GetComponentInChildren<T>();
            }
            else if (useText)
            {
                // only search for text on this specific transform.
                text = GetComponent<T>();
            }
            else if (useTextInChildren)
            {
                // Only check if the text is a descendant of this transform, not on this actual gameObject.
                foreach (Transform t in transform)
                {
                    text = t.GetComponent<T>();
                    // only find the first reference, do not support multiple text components.
                    if (text != null)
                    {
                        break;
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Every selection state maps to the matching ColorBlock entry, and a tween is started only
        /// for ColorTint. Other transition types do nothing here.
        /// </summary>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            Color targetColor;

            switch (state)
            {
                case SelectionState.Normal:
#pragma warning disable 0618
                    targetColor = this.colors.normalColor;
#pragma warning restore 0618
                    break;
                case SelectionState.Highlighted:
#pragma warning disable 0618
                    targetColor = this.colors.highlightedColor;
#pragma warning restore 0618
                    break;
                case SelectionState.Pressed:
#pragma warning disable 0618
                    targetColor = this.colors.pressedColor;
#pragma warning restore 0618
                    break;
                case SelectionState.Disabled:
#pragma warning disable 0618
                    targetColor = this.colors.disabledColor;
#pragma warning restore 0618
                    break;
                default:
                    targetColor = Color.black;
                    break;
            }
            // Only start a new tween if the gameObject is active, all other effects skipped otherwise.
            if (gameObject.activeInHierarchy)
            {
                switch (transition)
                {
                    case Transition.ColorTint:
                        // Find/Set the colors used for tweening.
#pragma warning disable 0618
                        StartColorTween(targetColor * this.colors.colorMultiplier, instant);
#pragma warning restore 0618
                        break;
                }
            }
        }

        /// <summary>
        /// Start a new color tween, tweens to the given color.
        /// </summary>
        /// <param name="targetColor"></param>
        /// <param name="instant"></param>
        protected virtual void StartColorTween(Color targetColor, bool instant)
        {
            if (targetGraphic == null)
            {
                return;
            }

            // The tween multiplies with the graphic's base color and does not overwrite it, which
            // keeps the isOn color from PlayEffect. A zero duration applies the change at once.
            targetGraphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);

            // also tween the text if that has been set as well.
            Text text = GetText();
            // The text gets the same tint so that it tracks hover and press states.
            if (text != null)
            {
                text.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
            }
        }

        /// <summary>
        /// White is the neutral multiplier, so the tint on the graphic and text is cleared before
        /// the base class resets.
        /// </summary>
        protected override void InstantClearState()
        {
            switch (transition)
            {
                case Transition.ColorTint:
                        // Force-set the color to white, return to normal states.
                        StartColorTween(Color.white, true);
                        break;
            }

            // Call the base class to clear the actual targetGraphic.
            base.InstantClearState();
        }
    }
}
