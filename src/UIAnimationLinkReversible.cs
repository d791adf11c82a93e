/*
 * Swaps the in and out values while reverse is set, so curves built by SetCurve run backward.
 */
using UnityEngine;

// subclass that can be reversed mid-animation
public class UIAnimationLinkReversible : UIAnimationLinkBase
{
	public bool reverse { get; set; }

	public override float currIn { get { return reverse ? base.currOut : base.currIn; } }
	public override float currOut { get { return reverse ? base.currIn : base.currOut; } }
}
