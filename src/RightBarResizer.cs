/*
 * On phones, stretches each listed panel to the canvas height at start and sets each animation
 * link's currIn to that height.
 */
using UnityEngine;

public class RightBarResizer : MonoBehaviour {
    [SerializeField]
    RectTransform[] rects;
    [SerializeField]
    UIAnimationLinkBase[] animLinks;

	void Start () {
        if(DeviceManager.isPhoneVersion)
        {
            foreach(RectTransform rect in rects)
            {
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, ScaleFactor.canvasSize.y);
                // A pivot y of 1 gives an offset of 0; a pivot y of 0 moves the panel down by its
                // full height.
                rect.anchoredPosition = new Vector2(0, -ScaleFactor.canvasSize.y * (1f - rect.pivot.y));
            }
            foreach(UIAnimationLinkBase animLink in animLinks)
            {
                animLink.currIn = ScaleFactor.canvasSize.y;
            }
        }
	}
}
