using UnityEngine;

/// <summary>
/// The frame of the definition or landmark box, sliding vertically; its first link is that slide.
/// While not active (split screen, phone) it stays where it is and adds no curves.
/// </summary>
public class ContentBoxAnimation : BasicUIAnimation
{
    public bool active { get; set; } = true;

    private UIAnimationLinkBase slide { get { return (UIAnimationLinkBase)links[0]; } }
    public float inValue { get { return slide.currIn; } }
    public float outValue { get { return slide.currOut; } }

    public override void Animate(bool animateIn)
    {
        if (active)
            base.Animate(animateIn);
    }

    public override bool IsAnimationDoingNothing()
    {
        return !active || base.IsAnimationDoingNothing();
    }

    public override void SetAnimationCurve(AnimationClip clip, bool isIncoming, bool forceSinglePhase)
    {
        if (active)
            base.SetAnimationCurve(clip, isIncoming, forceSinglePhase);
    }
}
