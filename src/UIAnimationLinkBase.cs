using UnityEngine;

public class UIAnimationLinkBase : UIAnimationLink
{
	[SerializeField] protected string targetComponentName; // component to record animation value
	[SerializeField] protected string attribute; // component's attribute
	[SerializeField] protected ValueData inValue; // value to animate toward
	[SerializeField] protected ValueData outValue; // value to animate from
	/// <summary>
	/// Filled in from the current scroll offset so the curve starts where the user left it.
	/// </summary>
	protected ValueData currentPositionValue; // this is generated within the link in case the user might want to link some other canvas item to the position of this item within the list
    [SerializeField] private bool refreshLayoutOnUpdate;

	protected UIAnimationLinkBase() : base()
	{
		currentPositionValue = new ValueData();
		currentPositionValue.type = ValueType.Basic;
	}



	public virtual float currOut
	{
		// Computed from the current rect on every read, so it follows resizes.
		get { return outValue.GetModifiedValue((transform as RectTransform).rect.width, (transform as RectTransform).rect.height); }
		set { outValue.value = value; }
	}

	public virtual float currIn
	{
		get { return inValue.GetModifiedValue((transform as RectTransform).rect.width, (transform as RectTransform).rect.height); }
		set { inValue.value = value; }
	}

	public virtual float currPos
	{
		get { return currentPositionValue.GetModifiedValue((transform as RectTransform).rect.width, (transform as RectTransform).rect.height); }
		set { currentPositionValue.value = value; }
	}



	public override void SetCurve(AnimationClip clip, string hierarchy, bool isAnimatingIn, bool twoPhaseAnimation)
	{
		// if we're animating a rect transform's anchored pos y we must dynamically change it in case the user scrolled this link (remove this if we can grab scroll position dynamically)
		if (targetComponentName == "RectTransform" && attribute == "m_AnchoredPosition.y")
		{
			// Replaces the fixed end value with the live scroll position for the side being left.
			currPos = gameObject.GetComponent<RectTransform>().anchoredPosition.y; // the scroll position

			if (isAnimatingIn)
				clip.SetCurve(hierarchy, gameObject.GetComponent(targetComponentName).GetType(), attribute, GetCurve(currIn, currPos, isAnimatingIn, twoPhaseAnimation));
			else clip.SetCurve(hierarchy, gameObject.GetComponent(targetComponentName).GetType(), attribute, GetCurve(currPos, currOut, isAnimatingIn, twoPhaseAnimation));
		}
		else clip.SetCurve(hierarchy, gameObject.GetComponent(targetComponentName).GetType(), attribute, GetCurve(currIn, currOut, isAnimatingIn, twoPhaseAnimation));
	}
}
