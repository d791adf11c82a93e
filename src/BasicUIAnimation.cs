using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A panel animated by its list of UIAnimationLinks; links whose object is off add no curves.
/// </summary>
public class BasicUIAnimation : UIAnimation
{
    [SerializeField] protected List<UIAnimationLink> links = new List<UIAnimationLink>();

    public virtual void Animate(bool animateIn)
    {
        MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition(this, animateIn);
    }

    public override bool IsAnimationDoingNothing()
    {
        foreach (UIAnimationLink link in links)
            if (link.isActive)
                return false;
        return true;
    }

    public override void SetAnimationCurve(AnimationClip clip, bool isIncoming, bool forceSinglePhase)
    {
        foreach (UIAnimationLink link in links)
            SetCurveForData(link, clip, isIncoming, forceSinglePhase);
    }

    // two phases only when the panel wants them and the other side of the transition animates too
    protected void SetCurveForData(UIAnimationLink link, AnimationClip clip, bool isIncoming, bool forceSinglePhase)
    {
        if (link.isActive)
            link.SetCurve(clip, GetHierarchy(link.transform), isIncoming, !forceSinglePhase && isTwoPhase);
    }
}
