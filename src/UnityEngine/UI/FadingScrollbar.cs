/*
 * Hides a scrollbar until asked to show it. FadeInAndStartTimer makes it fully visible at once and
 * records the time. Update fades it out over fadeTime once waitTime has passed. Repeated calls
 * restart the wait.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class FadingScrollbar : Scrollbar
    {

        const float fadeTime = 0.75f;
        const float waitTime = 2;

        /// <summary>
        /// Infinity means no fade is pending, since Infinity plus waitTime is never exceeded.
        /// </summary>
        float timer = Mathf.Infinity;

        protected override void Start()
        {
            base.Start();
            Fade(false, 0);
        }

        void Update()
        {
            if (Time.time > timer + waitTime)
            {
                Fade(false, fadeTime);
                timer = Mathf.Infinity;
            }
        }

        public void FadeInAndStartTimer()
        {
            Fade(true, 0);
            timer = Time.time;
        }

        void Fade(bool state, float time)
        {
            if (targetGraphic != null)
            {
                targetGraphic.CrossFadeAlpha(state ? 1 : 0, time, false);
            }
            else
            {
                // Falls back to the handle's Graphic when no target graphic is set.
                handleRect.GetComponent<Graphic>().CrossFadeAlpha(state ? 1 : 0, time, false);
            }

        }

    }
}
