using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class responsible for controlling animations on banner messages.
/// </summary>
[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(RectTransform))]
public class BannerMessageAnimator : MonoBehaviourSingleton<BannerMessageAnimator>
{
    // Variables set in editor to set how long the text will animate and wait.
    [SerializeField]
    private float animationTime;
    /// <summary>
    /// Seconds the banner holds fully slid in between the slide-in and slide-out, which each take
    /// animationTime.
    /// </summary>
    [SerializeField]
    private float waitTime;

    // Animation component which controlls the animation of the panel.
    Animation anim;

    // Child text box.
    Text textBox;

    // Required for MonoBehaviourSingleton.
    protected override void Awake()
    {
        // The singleton base must run before the lookups below, so the override calls it first.
        base.Awake();

        // Create reference to the anim component.
        anim = GetComponent<Animation>();

        // Create reference to the text component.
        textBox = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// When the banner is disabled, make sure the rect transform is back to 0 so it works properly next time.
    /// </summary>
    void OnDisable()
    {
        (anim.transform as RectTransform).anchoredPosition = new Vector2(0, (anim.transform as RectTransform).anchoredPosition.y);
    }

    /// <summary>
    /// Main method called from other classes to start animation of text.
    /// </summary>
    /// <param name="message">Message.</param>
    public Coroutine AnimateWithMessage(string message)
    {
        // Started on this component, so disabling or destroying the banner stops the coroutine;
        // callers can yield on the returned Coroutine to wait for the whole slide-in, hold and
        // slide-out.
        return StartCoroutine(Animate(message));
    }

    /// <summary>
    /// Coroutine Animate text in banner.
    /// </summary>
    /// <param name="message">Message to be animated.</param>
    IEnumerator Animate(string message)
    {        
        // Send the message to the banner child.
        textBox.text = message;

        // The new text can change the banner's width, and the keyframes below read rect.width, so
        // the layout is marked dirty first.
        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);

        // Waiting to the end of the frame lets the layout rebuild run, so rect.width reflects the
        // new message before the curve is built.
        yield return new WaitForEndOfFrame();

        // If it's already playing stop the anim.
        if (anim.isPlaying)
        {
            // A banner already on screen is cut off and its clip rebuilt, so a second message
            // restarts the cycle from the current curve rather than queuing.
            anim.Stop();
        }

        // Reset the clip.
        anim.clip.ClearCurves();

        // Set the keyframes.
        anim.clip.SetCurve(string.Empty, typeof(RectTransform), "m_AnchoredPosition.x",
            new AnimationCurve(new Keyframe(0, 0, 6, 100),
                // The next one ends at the actual size of the object.
                new Keyframe(animationTime, -(transform as RectTransform).rect.width, 6, float.PositiveInfinity),
                new Keyframe(animationTime + waitTime, -(transform as RectTransform).rect.width, float.PositiveInfinity, 100),
                new Keyframe(animationTime * 2 + waitTime, 0, 6, 100)
            ));

        // Play the animation
        anim.Play();

        // Wait until the animation is complete.
        while (anim.isPlaying)
        {
            // Yielding each frame keeps the returned Coroutine running until the clip ends, so a
            // caller waiting on it resumes only after the slide-out.
            yield return null;
        }
    }
}
