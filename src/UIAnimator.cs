using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Handles the animation of UI. Non-animator animations are animations made from scripting
/// rather than made from the animation editor.
/// </summary>
[RequireComponent(typeof(Animation))]
public class UIAnimator : MonoBehaviourSingleton<UIAnimator>
{
    [NonSerialized]
    public UnityEvent onAnimationComplete;
	private Dictionary<string,UIAnimation> animations;
	private Animation anim;
	private UIAnimation enteringObject; // the object the latest transition brings in

    public const float duration = 0.75f;
	
	/// <summary>
	/// Whether this UIAnimator's animation is taking place or not.
	/// </summary>
	public bool isAnimating { get { return anim.isPlaying; } } 
	
	/// <summary>
	/// Children are gathered and hidden here, so a panel with startEnabled unset stays inactive
	/// until a transition turns it on. A duplicate non-empty animatorKey throws from
	/// Dictionary.Add, and an empty key leaves that panel reachable only by reference.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();
		
		onAnimationComplete = new UnityEvent();
		
		anim = GetComponent<Animation>();
		animations = new Dictionary<string,UIAnimation>();
		
		// Prepare the animations for animation
		UIAnimation[] uiAnimationComponents = GetComponentsInChildren<UIAnimation>();
		foreach( UIAnimation uianim in uiAnimationComponents )
		{
			// Store the animation component in the dictionary
			if( uianim.animatorKey != string.Empty )
				animations.Add(uianim.animatorKey, uianim);
			
			// Set the animation object as not active if the start animation not enabled property is set to true
			if(!uianim.startEnabled) uianim.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Throws KeyNotFoundException for an unknown key, and returns null when the stored animation
    /// is not of type T.
    /// </summary>
    public T GetAnimation<T>(string key) where T : UIAnimation
    {
        return animations[key] as T;
    }

    public float GetTimePerFrame()
    {
        Debug.Log(anim.name);
        Debug.Log(anim.gameObject);
        Debug.Log(anim.clip.length);
        // One over the frame rate; a clip at 30 frames per second gives about 0.033.
        return 1f / anim.clip.frameRate;
    }

    /// <summary>
    /// Input stays off for the whole sequence: a reverse fade from 1 to 0, then the optional middle
    /// step, then a forward fade from 0 to 1.
    /// </summary>
    public IEnumerator AnimateWithMiddleStep(IEnumerator middleStep, Action<float, bool> onAnimationValueChange)
    {
        GUIMisc.interactable = false;
        yield return StartCoroutine(CoroutineAnimation(onAnimationValueChange, true, false));
        if (middleStep != null)
            yield return StartCoroutine(middleStep);
        yield return StartCoroutine(CoroutineAnimation(onAnimationValueChange, false, false));
        GUIMisc.interactable = true;
    }

    /// <summary>
    /// Input is turned back on as soon as the second clip starts, not when it finishes.
    /// </summary>
    public IEnumerator AnimateWithMiddleStep(IEnumerator middleStep, Animation anim, string clipNameFirst, string clipNameSecond)
    {
        GUIMisc.interactable = false;
        anim.Play(clipNameFirst);
        while (anim.isPlaying)
            yield return null;
        if (middleStep != null)
            yield return StartCoroutine(middleStep);
        anim.Play(clipNameSecond);
        GUIMisc.interactable = true;
    }

    /// <summary>
    /// The direction flag is inverted before it reaches the private fade, so zeroToOne true runs
    /// from 0 up to 1 and false runs from 1 down to 0.
    /// </summary>
    public IEnumerator CoroutineAnimation(Action<float> onAnimationValueChange, bool zeroToOne, Action onComplete = null)
    {
        GUIMisc.interactable = false;
        yield return StartCoroutine(CoroutineAnimation((float percent, bool reverse) =>
        {
            onAnimationValueChange(percent);
        }, !zeroToOne, false));
        GUIMisc.interactable = true;
        if (onComplete != null)
            onComplete();
    }

    public IEnumerator WaitForAnimation(IEnumerator afterAnim, Animation anim, string clipName)
    {
        anim.Play(clipName);

        while (anim.isPlaying)
            yield return null;

        // Yielding the enumerator directly, not through StartCoroutine, makes Unity run it as a
        // nested coroutine of this one.
        yield return afterAnim;
    }

    private IEnumerator CoroutineAnimation(Action<float, bool> onChange, bool reverse, bool ignoreTimescale = false)
    {
        // Half of duration, so each fade lasts 0.375 seconds.
        float GUIAnimDuration = duration * 0.5f;
        float elapsedTime = 0.0f;
            
        while (elapsedTime < GUIAnimDuration)
        {
            elapsedTime += ignoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime;
            // The clamp keeps the value within 0 to 1 even when the last frame overshoots the
            // duration.
            float percent = Mathf.Clamp01(elapsedTime / GUIAnimDuration);
            if (onChange != null)
            {
                onChange(reverse ? 1.0f - percent : percent, reverse);
            }

            yield return null;
        }

        // One more call with the exact end value, so listeners always end on 0 or 1 whatever the
        // frame timing was.
        if (onChange != null)
            onChange(reverse ? 0.0f : 1.0f, reverse);
    }
	
    private delegate UIAnimation GetAnim(out bool exists);

	/// <summary>
	/// Animates the transition. Instead of specifying in and out animations, can specify whether the object is
	/// coming in or out.
	/// </summary>
	/// <param name="keyOutTrue">
	/// Animation key for when out state is true
	/// </param>
	/// <param name="keyOutFalse">
	/// Animation key for when out state is false
	/// </param>
	/// <param name="state">
	/// Out state or in state.
	/// </param>
    public void AnimateTransitionBasedOnState(string keyOutTrue, string keyOutFalse, bool state)
    {
        if (state)
            AnimateTransition(keyOutTrue, keyOutFalse);
        else
            AnimateTransition(keyOutFalse, keyOutTrue);
    }

    public void AnimateTransitionBasedOnState(UIAnimation outTrue, UIAnimation outFalse, bool state)
    {
        if (state)
            AnimateTransition(outTrue, outFalse);
        else
            AnimateTransition(outFalse, outTrue);
    }
	
	/// <summary>
	/// Animates the transition.
	/// </summary>
	/// <param name="key">
	/// Animation key.
	/// </param>
	/// <param name='animateIn'>
	/// If set to <c>true</c> animate from the object being gone to the object being present.
	/// If set to <c>false</c> animate from the object being present to the object being gone.
	/// </param>
	public void AnimateTransition(string key, bool animateIn)
	{
        UIAnimation objectToAnimate = null;
        if ( animations.TryGetValue(key, out objectToAnimate) == false)
        {
            Debug.LogError("No UIAnimation objects found");
        }
        else if (animateIn == true)
        {
            objectToAnimate.SetActive(true);
            AnimateTransitionInner(null, objectToAnimate);
        }
        else
        {
            AnimateTransitionInner(objectToAnimate, null);
        }
	}

    /// <summary>
    /// A non-null object is activated before the branch, so even an exit transition begins from a
    /// visible panel.
    /// </summary>
    public void AnimateTransition(UIAnimation obj, bool animateIn)
    {
        if (obj != null)
            obj.SetActive(true);
        if (obj == null)
        {
            Debug.LogError("No UIAnimation objects found");
        }
        else if (animateIn == true)
        {
            AnimateTransitionInner(null, obj);
        }
        else
        {
            AnimateTransitionInner(obj, null);
        }
    }

    private UIAnimation FindAnimation(string key)
    {
        UIAnimation returnValue;
        animations.TryGetValue(key, out returnValue);
        return returnValue;
    }

	/// <summary>
	/// Animates the transition, specifying both out and in animation keys.
	/// </summary>
	/// <param name="outKey">
	/// Out key.
	/// </param>
	/// <param name='inKey'>
	/// In key.
	/// </param>
    public void AnimateTransition(string outKey, string inKey)
    {
        // An unknown key resolves to null here; that side is then skipped, and it is an error only
        // when both sides are null.
        AnimateTransition(FindAnimation(outKey), FindAnimation(inKey));
    }

    public void AnimateTransition(UIAnimation outAnim, string inKey)
    {
        AnimateTransition(outAnim, FindAnimation(inKey));
    }

    public void AnimateTransition(string outKey, UIAnimation inAnim)
    {
        AnimateTransition(FindAnimation(outKey), inAnim);
    }

	/// <summary>
	/// Animates the transition, specifying both out and in animation keys.
	/// </summary>
	/// <param name="outObject">
	/// Out key.
	/// </param>
	/// <param name='inObject'>
	/// In key.
	/// </param>
	public void AnimateTransition(UIAnimation outObject, UIAnimation inObject)
	{
		if(outObject == null && inObject == null)
		{
			Debug.LogError("No UIAnimation objects found");
			return;
		}
		
		if(outObject != null)
			outObject.SetActive(true);
		
		if(inObject != null)
			inObject.SetActive(true);
		
		AnimateTransitionInner(outObject, inObject);
	}

    private bool IsAnimationDoingNothing(UIAnimation uiAnimation)
    {
        return uiAnimation == null || uiAnimation.IsAnimationDoingNothing();
    }

    private void AnimateTransitionInner(UIAnimation outObject, UIAnimation inObject)
    {
        // A transition already playing is jumped to its last frame before stopping, so its objects
        // finish in their end pose and not at the first frame.
        if (anim.isPlaying)
        {
            // Sample will make the last frame of the animation the final frame
            // Stop will stop the animation
            // No sample will immediately stop the animation making the final frame whatever anim.GetClip()[0] is
            anim.clip.SampleAnimation(gameObject, anim.clip.length);
            anim.Stop();
        }

		// The single shared clip is rebuilt on every transition, so only one transition can run at
		// a time.
		anim.clip.ClearCurves();
		enteringObject = inObject;
		
		if(outObject != null && (outObject.animEvent != null))
		{
			outObject.animEvent.OnInit();
			outObject.animEvent.OnExitStart();
		}
		
		if (inObject != null && inObject.animEvent != null)
		{
			inObject.animEvent.OnInit();
			inObject.animEvent.OnEnterStart();
		}
		
		// Each side is told whether the other side animates, letting the curves it adds fit a
		// one-sided or two-sided transition.
		if (outObject != null)
			outObject.SetAnimationCurve(anim.clip, false, IsAnimationDoingNothing(inObject));

        if (inObject != null)
			inObject.SetAnimationCurve(anim.clip, true, IsAnimationDoingNothing(outObject));

        // When neither side adds any motion, cleanup runs at once and no clip plays.
        if (IsAnimationDoingNothing(outObject) && IsAnimationDoingNothing(inObject))
            CleanupAnimation(outObject, inObject);
        else
        {
            // Content box types leave input enabled while they animate; any other type disables it
            // until the clip ends.
            if (outObject && outObject.GetType() != typeof(ContentBoxAnimation) && outObject.GetType() != typeof(ContentBoxManager))
                GUIMisc.interactable = false;
            if (inObject && inObject.GetType() != typeof(ContentBoxAnimation) && inObject.GetType() != typeof(ContentBoxManager))
                GUIMisc.interactable = false;
			
			UtilityFunctions.PauseAutoRotateState(true);
			
			// Keeps rotation curves from flipping between equal quaternions of opposite sign while
			// interpolating.
			anim.clip.EnsureQuaternionContinuity();
			anim.Play();
			
			StartCoroutine(OnAnimationComplete(outObject, inObject));
		}
	}
	
	private void CleanupAnimation(UIAnimation outObject, UIAnimation inObject)
	{
		if(outObject != null)
		{
			if(outObject.animEvent != null)
			{
				outObject.animEvent.OnExitEnd();
				outObject.animEvent.OnDone();
			}
			
			// Exiting objects are deactivated unless keepActive is set or a later transition brings
			// them back in; entering objects keep the active state set earlier.
			if( !outObject.keepActive && outObject != enteringObject )
				outObject.SetActive(false);
		}
		
		if(inObject != null && (inObject.animEvent != null))
		{
			inObject.animEvent.OnEnterEnd();
			inObject.animEvent.OnDone();
		}

        // Auto-rotation is always resumed here, both after a played clip and when nothing
        // animated.
        UtilityFunctions.PauseAutoRotateState(false);

        if (onAnimationComplete != null)
            onAnimationComplete.Invoke();
	}
	
	/// <summary>
	/// Input is re-enabled here after every played clip, even for transitions that never disabled
	/// it.
	/// </summary>
	private IEnumerator OnAnimationComplete(UIAnimation outObject, UIAnimation inObject)
	{
		while(anim.isPlaying)
			yield return null;

        GUIMisc.interactable = true;
		
		CleanupAnimation(outObject, inObject);
	}
}
