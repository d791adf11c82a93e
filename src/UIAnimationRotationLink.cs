using System.Collections.Generic;
using UnityEngine;

// Rotation animation needs to be 30 frames and fps too, so that 90 degree sweep is smooth (more than that, i.e., 60 fps, but this is okay)
// Rotation animation needs to me time based, i.e., clip.length 0.5f in the animation component, top level transform as the item to be animated, and Quaternion.Lerp instead of float linear lerp
public class UIAnimationRotationLink : UIAnimationLink
{
	[SerializeField] protected Vector3 inValue; // value to animate toward
	[SerializeField] protected Vector3 outValue; // value to animate from

	public Vector3 currIn { get { return inValue; } }
	public Vector3 currOut { get { return outValue; } }

	private List<List<float>> cachedValues; // store our values so we don't have to do math in editor all over again every time to create quaternions



	public override void SetCurve(AnimationClip clip, string hierarchy, bool isAnimatingIn, bool twoPhaseAnimation)
	{
		// A 1s clip at 30 fps gives 30 frames and 31 samples.
		float frames = Mathf.Round(clip.length * clip.frameRate);
		// Cached from the clip's length, and made again when a later clip has another frame count.
		if (cachedValues == null || cachedValues.Count != frames + 1)
		{
			cachedValues = new List<List<float>>();
			Quaternion a = Quaternion.Euler(inValue);
			Quaternion b = Quaternion.Euler(outValue);

			// create our animation
			for (int j = 0; j <= frames; j++)
			{
				cachedValues.Add(new List<float>());
				// Samples go from out to in, and animating out reads them in reverse.
				Quaternion c = Quaternion.Lerp(b, a, j / frames);

				for (int i = 0; i < 4; i++)
					cachedValues[cachedValues.Count - 1].Add(c[i]);
			}
		}

		float animOffset = twoPhaseAnimation ? (isAnimatingIn ? 0.375f : 0f) : 0f; // is it fading in (or out), then must start it a the second phase, i.e., at 0.375 through the whole clip (1.5 out of 4)
		// Two-phase keys every second sample at half spacing: 31 samples at 30 fps yield 16 keys
		// spanning 0.375 to 0.875s.
		float animDelta = (twoPhaseAnimation ? 0.5f : 1f) / clip.frameRate; // skip every other frame if two phase!
		string[] indicies = new string[] { "x", "y", "z", "w" };

		for (int i = 0; i < 4; i++)
		{
			AnimationCurve curve = new AnimationCurve();

			for (int j = 0; j <= frames; j += (twoPhaseAnimation ? 2 : 1))
				curve.AddKey(new Keyframe(animOffset + (j * animDelta), cachedValues[isAnimatingIn ? j : ((int)frames - j)][i]));

			clip.SetCurve(hierarchy, typeof(Transform), "localRotation." + indicies[i], curve);
		}
	}
}
