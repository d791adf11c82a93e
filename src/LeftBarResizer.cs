using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Knows whether the viewer's left bar is open (its caret toggle) and puts it back open without animating.
/// </summary>
public class LeftBarResizer : MonoBehaviourSingleton<LeftBarResizer>
{
    [SerializeField] private ToggleBase leftBarToggle; // caret, wired to ViewerAnimator.AnimateLeftBar
    [SerializeField] private UIAnimationLinkBase leftBarLink; // the bar's horizontal slide

    public bool leftBarToggleIsOn { get { return leftBarToggle.isOn; } }

    public void ResetToActive()
    {
        leftBarToggle.SetNoCallback(true);
        RectTransform bar = leftBarLink.transform as RectTransform;
        bar.anchoredPosition = new Vector2(leftBarLink.currIn, bar.anchoredPosition.y);
    }
}
