using System.Collections.Generic;
using UnityEngine;

public class UIAnimationIgnoreSingle : BasicUIAnimation
{
	// Script attached to a parent that wants to ignore the animation state of a particular child (whatever index passed to branch)
	[SerializeField] protected List<UIAnimationLink> branchAttributes; // components that come from the main LandmarkContentBox that are condtionally animated with the group

	/// <summary>
	/// Index of the branch to skip; values below -1 disable the branch handling entirely.
	/// </summary>
	public int branch { get; set; } // determines which children to ignore



	public override bool IsAnimationDoingNothing()
	{
		// ensure we think we aren't doing anything if the branch isn't doing anything
		// make sure that our animation status depends on all but one child animation status
		// e.g., we've got two children and want to ignore the second one, i.e., branch = 1
		if (branch >= -1)
			for (int i = 0; i < branchAttributes.Count; i++)
			{
				if (i == branch)
					continue;

				// Any active branch other than the skipped one counts as still animating.
				if (branchAttributes[i].gameObject.activeInHierarchy) // is turned on
					return false;
			}
		return base.IsAnimationDoingNothing();
	}

	public override void SetAnimationCurve(AnimationClip clip, bool isIncoming, bool forceSinglePhase)
	{
		if (branch >= -1)
			for (int i = 0; i < branchAttributes.Count; i++)
			{
				if (i == branch)
					continue;

				// The skipped branch gets no curve, so it keeps its own state.
				SetCurveForData(branchAttributes[i], clip, isIncoming, forceSinglePhase);
			}
		base.SetAnimationCurve(clip, isIncoming, forceSinglePhase);
	}
}
