using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel that swaps between a definition and a breadcrumb of the selected object's parents, sharing
/// one open animation for both.
/// </summary>
public class ContentBoxManager : ContentOrLandmarkBoxManager
{
	[SerializeField] protected UIAnimationRotationLink breadcrumbAnimation; // handles showing and hiding the breadcrumb area

	[SerializeField] protected ToggleBase breadcrumbToggle;
	[SerializeField] protected ScrollRect breadcrumb; // component containing created buttons and scroll component
	[SerializeField] protected GameObject breadcrumbPrefab; // prefab for individual breadcrumb buttons
	[SerializeField] protected float breadcrumbDelta; // the width by which breadcrumb buttons are shrunk per generation

	/// <summary>
	/// Reads the shared UI animator, so the singleton must exist before this is queried.
	/// </summary>
	protected override bool isActive { get { return MonoBehaviourSingleton<UIAnimator>.instance.GetAnimation<ContentBoxAnimation>("contentBox").active; } }



	protected override void OnEnable()
	{
		base.OnEnable();

		// refresh breadcrumb when an object is selected
		MonoBehaviourSingleton<SelectionFunctions>.instance.onSelectWithObj.AddListener(PopulateBreadcrumb);
	}

	protected override void OnDisable()
	{
		// Removed before base teardown so a selection event during disable cannot rebuild crumbs
		// on a disabled box.
		MonoBehaviourSingleton<SelectionFunctions>.instance.onSelectWithObj.RemoveListener(PopulateBreadcrumb);

		base.OnDisable();
	}

	protected override IEnumerator Animate()
	{
		yield return StartCoroutine(base.Animate());

		// Cleared only after the coroutine finishes, so toggle calls made mid-animation start no
		// second Animate.
		animateHasBeenCalled = false;
	}



	// bool determines if breadcrumb area is active
	public void SetBreadcrumbActive(bool isOn)
	{
		if (isOn)
			AnalyticsWrapper.SendEvent("3D views", "Breadcrumb button");
		breadcrumb.gameObject.SetActive(isOn);
		definition.gameObject.SetActive(false);
        // Flags the next SetAnimationCurve to add the breadcrumb rotation curve; it is consumed
        // and reset there.
        toggleBreadcrumb = true;

		// A forced toggle from SetBreadcrumbEnabled skips exactly one animation and clears the
		// flag.
		if (forceNoAnimation) forceNoAnimation = false;
		else if (!animateHasBeenCalled)
		{
			animateHasBeenCalled = true;
			StartCoroutine(Animate());
		}
	}

	// bool determines if definition area is active
	public override void SetDefinitionActive(bool isOn)
	{
		if (isOn)
			AnalyticsWrapper.SendEvent("3D views", "Definition button");
		breadcrumb.gameObject.SetActive(false);
		definition.gameObject.SetActive(isOn);

		if (forceNoAnimation) forceNoAnimation = false;
		else if (!animateHasBeenCalled)
		{
			animateHasBeenCalled = true;
			StartCoroutine(Animate());
		}
	}

	/// <summary>
	/// Adds the breadcrumb button's rotation curve on top of the base curves, once per breadcrumb
	/// toggle.
	/// </summary>
	public override void SetAnimationCurve(AnimationClip clip, bool isIncoming, bool forceSinglePhase)
	{
		base.SetAnimationCurve(clip, isIncoming, forceSinglePhase);
		if (toggleBreadcrumb)
		{
			// Rotation direction follows whether the breadcrumb is now shown; forceSinglePhase
			// overrides the two-phase setting.
			breadcrumbAnimation.SetCurve(clip, GetHierarchy(breadcrumbAnimation.transform), breadcrumb.gameObject.activeSelf, forceSinglePhase ? false : isTwoPhase);
			toggleBreadcrumb = false;
		}
	}

	/// <summary>
	/// While a breadcrumb toggle is pending, its link's active state is ignored so the box still
	/// counts as idle.
	/// </summary>
	public override bool IsAnimationDoingNothing() { return base.IsAnimationDoingNothing() && (toggleBreadcrumb ? true : !breadcrumbAnimation.isActive); }

	/// <summary>
	/// A pending breadcrumb toggle forces an animation even when the base check would skip it.
	/// </summary>
	protected override bool CheckShouldAnimate(bool lastShouldAnimate) { return toggleBreadcrumb || base.CheckShouldAnimate(lastShouldAnimate); }

	private bool toggleBreadcrumb;

	private bool animateHasBeenCalled;



	// (de)activates button for external use
	public void SetBreadcrumbEnabled(bool active)
	{
		// rotate and temporarily disable breadcrumb animation if selection becomes deactive
		if (!active && breadcrumbToggle.isOn)
		{
			// Set before isOn changes, since that change can call SetBreadcrumbActive, which must
			// then skip its animation.
			forceNoAnimation = true;
			breadcrumbToggle.isOn = false;
			// Snaps the button to its out rotation because no animation will rotate it back.
			breadcrumbToggle.transform.rotation = Quaternion.Euler(breadcrumbAnimation.currOut);
		}

		breadcrumbAnimation.GetComponent<ToggleBase>().interactable = active;
	}

	private bool forceNoAnimation;



	// recreates selection breadcrumbs from passed game object, clears breadcrumbs when no such game object is passed
	public void PopulateBreadcrumb(GameObject obj)
	{
		// destroy old breadcrumbs
		foreach (Transform child in breadcrumb.content)
			Destroy(child.gameObject);

		// create new breadcrumbs if obj is not null (0.0.11.179 NOTE: the find statement is probably slow, maybe we should be sending the parent game object to the breadcrumbs anyway)
		if (obj != null)
		{
			// Hierarchy example: anatomyContainer > A > B > obj yields crumbs "A", "B", "obj",
			// with obj last.
			RectTransform tempCrumb = null;

			// traverse our newly selected object's parent tree to populate our breadcrumbs
			Transform traverse = obj.transform;
			bool first = true; // make sure not to make first button interactable
			// Stops at the object whose parent is anatomyContainer; if obj is not under that
			// container, the loop runs until parent is null and throws.
			while (traverse.parent != MonoBehaviourSingleton<SystemLoader>.instance.anatomyContainer)
			{
				// Captured per iteration so each click handler keeps its own ID.
				string currID = UtilityFunctions.GetID(traverse.gameObject); // used by creating subselection in OnClick (shouldn't exist already)

				// determine width of our new breadcrumb and create it
				tempCrumb = Instantiate(breadcrumbPrefab).transform as RectTransform;
				tempCrumb.SetParent(breadcrumb.content, false);
				// Inserting at the front keeps the root-most ancestor first, since the walk goes
				// upward.
				tempCrumb.SetAsFirstSibling();

				tempCrumb.GetComponent<Text>().text = UtilityFunctions.GetName(traverse.gameObject); // set new breadcrumb name

				if (first) // destroy the button component so we can't interact with it
				{
					// The first crumb is the selection itself, so clicking it would only reselect
					// it.
					Destroy(tempCrumb.GetComponent<Button>());
					first = false;
				}
				else // create sub-selection on click
                    tempCrumb.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Singleton<VisibilityFunctions>.instance.ShowObjectByID(currID);
                        MonoBehaviourSingleton<SelectionFunctions>.instance.SelectObjectByID(currID, true);
                    });

                // go up in hierarchy
                traverse = traverse.parent;
			}

			// need to decide how much to resize all breadcrumbs (depending on how many breadcrumbs exist) so the window doesn't overflow and they aren't cut off
			for (int i = 0; i < breadcrumb.content.childCount; i++)
			{
				tempCrumb = breadcrumb.content.GetChild(i) as RectTransform;
				// Each crumb narrows with depth: with breadcrumbDelta 20, crumb 0 is offset 0,
				// crumb 2 is -40.
				tempCrumb.sizeDelta = new Vector2(-breadcrumbDelta * i, tempCrumb.sizeDelta.y);
			}

			// make sure scroll view starts at the bottom, i.e., we are showing the bottom of the breadcrumb hierarchy
			breadcrumb.verticalNormalizedPosition = 0f;
		}
	}



	public override void SetLayoutHorizontal()
	{
		base.SetLayoutHorizontal();

		if (breadcrumb.gameObject.activeSelf)
		{
			// Drives the vertical layout of the breadcrumb only while it is shown, as the
			// definition is otherwise.
			m_Tracker.Add(this, breadcrumb.transform as RectTransform,
				DrivenTransformProperties.AnchoredPositionY |
				DrivenTransformProperties.AnchorMinY |
				DrivenTransformProperties.AnchorMaxY |
				DrivenTransformProperties.SizeDeltaY |
				DrivenTransformProperties.PivotY);
		}
	}

	// tells us which rect transform to check for collapsed status
	public override RectTransform GetInnerContent()
	{
		// Whichever area is visible is the one checked for collapse.
		if (breadcrumb.gameObject.activeSelf)
			return breadcrumb.transform as RectTransform;
		return base.GetInnerContent();
	}
}
