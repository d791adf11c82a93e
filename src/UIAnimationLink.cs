using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UIAnimationLink : UIBehaviour
{
	public enum ValueType
	{
		Basic,
		FromCanvasWidth,
		FromCanvasHeight,
		FromObjectWidthReverse,
		FromObjectHeightReverse,
		FromCanvasWidthReverse,
		FromCanvasHeightReverse,
		FromObjectWidth,
		FromObjectHeight,
	}

	[System.Serializable]
	public class ValueData
	{
		public float value;
		public ValueType type;

		public float GetModifiedValue(float currWidth, float currHeight)
		{
			switch (type)
			{
                // The Canvas types measure from the far edge: canvas width 1920 with value 300
                // gives 1620; Reverse gives -1620.
                case ValueType.FromCanvasWidth: return ScaleFactor.canvasSize.x - value;
                case ValueType.FromCanvasHeight: return ScaleFactor.canvasSize.y - value;
                case ValueType.FromCanvasWidthReverse: return value - ScaleFactor.canvasSize.x;
                case ValueType.FromCanvasHeightReverse: return value - ScaleFactor.canvasSize.y;
				case ValueType.FromObjectWidthReverse: return value - currWidth;
				case ValueType.FromObjectHeightReverse: return value - currHeight;
				case ValueType.FromObjectWidth: return currWidth - value;
				case ValueType.FromObjectHeight: return currHeight - value;
				default: return value;
			}
		}
	}

	public abstract void SetCurve(AnimationClip clip, string hierarchy, bool isAnimatingIn, bool twoPhaseAnimation);

	public virtual bool isActive { get { return gameObject.activeInHierarchy; } }



	/// <summary>
	/// Neither constant is used by GetCurve.
	/// </summary>
	public const float inTangent = 6f;
	public const float outTangent = 100f;

	/// <summary>
	/// A two-phase in-curve runs from 0.375 to 0.75 and an out-curve from 0 to 0.375; single phase
	/// runs from 0 to 0.75.
	/// </summary>
	protected AnimationCurve GetCurve(float currIn, float currOut, bool isAnimatingIn, bool twoPhaseAnimation)
	{
		// each phase lasts the length of 1 / phases
		// with two phases, each phase is 0.5s with 30 frames per second or 15 keyframes
		// total animation frames: 30
		// total keyframes to fill out: 2
        // second phase: keyframe at 15 / 30 = 0.5
        // first phase: keyframe at 0
        Keyframe a = new Keyframe(twoPhaseAnimation ? (isAnimatingIn ? 0.375f : 0f) : 0f, isAnimatingIn ? currOut : currIn); // start
        Keyframe b = new Keyframe((twoPhaseAnimation ? (isAnimatingIn ? 1f : 0.5f) : 1f) * UIAnimator.duration, isAnimatingIn ? currIn : currOut); // fade approximated to 12 frames

        return new AnimationCurve(new Keyframe[] { a, b });
	}
}
