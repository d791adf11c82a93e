/*
 * Counts as active only while the active flag is set and the object is active in the hierarchy.
 */
using UnityEngine;

public class ToggleAnimationLink : UIAnimationLinkBase
{
	public bool active { get; set; }

	public override bool isActive { get { return active && base.isActive; } }
}
