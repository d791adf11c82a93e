using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// the class that gets copied from, has sub classes that copy from it
public class UIAnimationCopySource : BasicUIAnimation
{
	/// <summary>
	/// Shared faders and buttons are owned here so all copies drive the same objects.
	/// </summary>
	public CanvasGroup leftBarFader; // left bar (for toggling optimized state)
	public CanvasGroup backgroundFader; // background for anatomy definition window (for toggling optimized state)

	// persistent animator buttons that need to change states and behavior (not animators themselves
	public Selectable refreshButton;
	public Selectable multiSelectButton;
	public Selectable[] notesButtons;

	protected UIAnimationCopy activeChild; // to keep track of which one of our copies is active
	/// <summary>
	/// Declared but not read anywhere in this class.
	/// </summary>
	private bool shouldFadeBackground; // to keep track of whether our child UIAnimationCopy wants to fade in our background for us (0.0.9.56)

	public override string animatorKey
	{
		// Empty key, so transitions go through the active child's key.
		get { return string.Empty; }
	}



	// pass data over to animator to use for animating
	public void SetAnimationCurve(AnimationClip clip, bool isIncoming, bool forceSinglePhase, UIAnimationCopy child)
	{
		// 0.0.9.56 NEW: determine flag for showing background based on outgoing animator's setting (determines if it should show background or not)
		if (isIncoming)
			activeChild = child;
		else
			activeChild = null;

		// Outgoing curves clear activeChild, so AnimateTo must not be called until an incoming
		// child is set.
		base.SetAnimationCurve(clip, isIncoming, forceSinglePhase);
	}

	// 0.0.9.56 NEW: always animate from active child
	public override void AnimateTo(string target)
	{
		AnimateFromActiveChildTo(target);
	}

	public void AnimateFromActiveChildTo(string target)
	{
		// Throws if no child is active.
		MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition(activeChild.animatorKey, target);
	}

	public void AnimateFromActiveChildTo(UIAnimation target)
	{
		MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition(activeChild, target);
	}

	// 0.0.9.56 NEW SYSTEM: this function has been rehauled to add new animation middle step support and support for animators parent/child relationship
	public IEnumerator AnimateBetweenChildren(AssetList.Chapter nextAsset, bool unloadModels)
	{
        // Switches between two copies: fades the old one out, loads the chapter, then fades the
        // new one in.
        Debug.Log("AnimateBetweenChildren");
        UIAnimationCopy nextChild = MonoBehaviourSingleton<UIAnimator>.instance.GetAnimation<UIAnimationCopy>(nextAsset.animTarget);
		UIAnimationCopy prevChild = activeChild;

		// Selections are cleared first so none survive into the next view.
		MonoBehaviourSingleton<SelectionFunctions>.instance.DeselectAll(); // always deselect previous selections when transitioning between large animators

		// should we (deactivate) activate the background?
		if (!prevChild.backgroundStateWhenIn && nextChild.backgroundStateWhenIn)
		{
			backgroundFader.gameObject.SetActive(true);
			// Shown but transparent, so the fade callback can bring it up from zero.
			backgroundFader.alpha = 0f;
		}

		CanvasGroup prevChildFadingGroup = prevChild.GetComponent<CanvasGroup>();
		CanvasGroup nextChildFadingGroup = nextChild.GetComponent<CanvasGroup>();

		yield return StartCoroutine(MonoBehaviourSingleton<UIAnimator>.instance.AnimateWithMiddleStep(TransitionBetweenChildren(nextChild, unloadModels, nextAsset.Execute(null)), (percent, fadingOut) =>
		{
			leftBarFader.alpha = percent;
			// Background alpha is 1 - percent, so it fades in during the fade-out phase only when
			// the new child needs it, and out during the fade-in phase only when the old child had
			// it.
			if ((fadingOut && !prevChild.backgroundStateWhenIn && nextChild.backgroundStateWhenIn) ||
				(!fadingOut && prevChild.backgroundStateWhenIn && !nextChild.backgroundStateWhenIn))
				backgroundFader.alpha = 1f - percent;

			if (fadingOut && prevChildFadingGroup != null)
				prevChildFadingGroup.alpha = percent;
			if (!fadingOut && nextChildFadingGroup != null)
				nextChildFadingGroup.alpha = percent;
		}));

		// Alphas are restored to full after the fade so later shows are not left dim.
		if (prevChildFadingGroup != null)
			prevChildFadingGroup.alpha = 1f;
		if (nextChildFadingGroup != null)
			nextChildFadingGroup.alpha = 1f;

		// should we deactivate the background?
		if (prevChild.backgroundStateWhenIn && !nextChild.backgroundStateWhenIn)
		{
			// Hidden only after the fade finishes, and alpha reset to 1 so the next show starts
			// from full.
			backgroundFader.gameObject.SetActive(false);
			backgroundFader.alpha = 1f;
		}
	}

	private IEnumerator TransitionBetweenChildren(UIAnimationCopy nextChild, bool unloadModels, IEnumerator targetExecute)
	{
        Debug.Log("TransitionBetweenChildren");
        // Runs in the middle of the transition while both children are faded.
        MonoBehaviourSingleton<AssetViewerManager>.instance.Unload(unloadModels);
		yield return StartCoroutine(targetExecute);

		UIAnimationEvent currAnimation = activeChild.animEvent;
		UIAnimationEvent nextAnimation = nextChild.animEvent;

		nextAnimation.gameObject.SetActive(true); // ensure this one is active!
		refreshButton.interactable = nextChild.refreshButtonStateWhenIn; // manipulate refresh button state
		multiSelectButton.interactable = nextChild.multiSelectButtonStateWhenIn;

		if (ScreenAspectManager.IsFullScreen()) // only do this if not split
			foreach (Selectable button in notesButtons)
				button.interactable = nextChild.noteButtonsStateWhenIn;

		if (nextAnimation.gameObject.name == "AnatomyViewerUI")
			nextAnimation.OnEnterEnd();
		// Landmark box is animated only when entering the landmark view from another view, and not
		// on phones.
		if (nextAnimation.gameObject.name == "LandmarkViewerUI" && currAnimation.gameObject.name != "LandmarkViewerUI" && !DeviceManager.isPhoneVersion) // Handle our case of transitioning
			nextAnimation.gameObject.GetComponentInParent<ViewerAnimator>().landmarkContentBox.Animate(true);

		// Children may share one event object; turning it off would hide the incoming view.
		if (currAnimation != nextAnimation)
			currAnimation.gameObject.SetActive(false); // ensure previous one is now off, but only if aren't operating on the same one (which happens with the large animator)

		// Updated last, since the code above still needs the old child's event.
		activeChild = nextChild; // replace our active child with our new wired up one
    }

    public void OnScreenSizeChange(float lastWidth)
    {
        // need to allow and disallow user interaction with notes button based on window small/big state
        foreach (Selectable button in notesButtons)
            button.interactable = (activeChild == null || activeChild.noteButtonsStateWhenIn) && ScreenAspectManager.IsFullScreen();
    }

    public void OnToggleSplit(bool isSplit)
    {
        foreach (Selectable button in notesButtons)
            button.gameObject.SetActive(!isSplit);
    }
}
