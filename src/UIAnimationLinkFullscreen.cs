using UnityEngine;

// This script allows one to kind of desensitize information about the size of things on our canvas
// By fullscreening to the canvas, we bypass information like minimze height, canvas height, etc.
public class UIAnimationLinkFullscreen : UIAnimationLink
{
	[SerializeField] private bool relativeAnchors; // for absolute positioning of the thing (so it isn't offset by its original position)
	private Rect baseSize;

	public override void SetCurve(AnimationClip clip, string hierarchy, bool isAnimatingIn, bool twoPhaseAnimation)
	{
		// store base value we're animating to
		if (isAnimatingIn)
			baseSize = new Rect((transform as RectTransform).anchoredPosition.x, (transform as RectTransform).anchoredPosition.y, (transform as RectTransform).sizeDelta.x, (transform as RectTransform).sizeDelta.y);

		// Without relative anchors it expands to the canvas centre and full size; with them,
		// everything goes to zero.
		clip.SetCurve(hierarchy, typeof(RectTransform), "m_AnchoredPosition.x", GetCurve(relativeAnchors ? 0f : ScaleFactor.canvasSize.x / 2f, baseSize.x, isAnimatingIn, twoPhaseAnimation));
		clip.SetCurve(hierarchy, typeof(RectTransform), "m_AnchoredPosition.y", GetCurve(relativeAnchors ? 0f : -ScaleFactor.canvasSize.y / 2f, baseSize.y, isAnimatingIn, twoPhaseAnimation));
		clip.SetCurve(hierarchy, typeof(RectTransform), "m_SizeDelta.x", GetCurve(relativeAnchors ? 0f : ScaleFactor.canvasSize.x, baseSize.width, isAnimatingIn, twoPhaseAnimation));
		clip.SetCurve(hierarchy, typeof(RectTransform), "m_SizeDelta.y", GetCurve(relativeAnchors ? 0f : ScaleFactor.canvasSize.y, baseSize.height, isAnimatingIn, twoPhaseAnimation));
	}
}
