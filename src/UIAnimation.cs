using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A panel that UIAnimator moves in or out: it adds its curves to UIAnimator's shared clip, with paths
/// relative to the UIAnimator's GameObject, and is found there by its animatorKey.
/// </summary>
public abstract class UIAnimation : UIBehaviour
{
    [SerializeField] protected string m_AnimatorKey = string.Empty;
    [SerializeField] protected bool m_KeepActive;
    [SerializeField] protected bool m_IsTwoPhase;
    public bool startEnabled;

    public virtual string animatorKey { get { return m_AnimatorKey; } }
    public virtual bool keepActive { get { return m_KeepActive; } }
    public virtual bool isTwoPhase { get { return m_IsTwoPhase; } }
    public UIAnimationEvent animEvent { get; protected set; }

    protected override void Awake()
    {
        animEvent = GetComponent<UIAnimationEvent>();
    }

    public virtual void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }

    public abstract bool IsAnimationDoingNothing();

    public abstract void SetAnimationCurve(AnimationClip clip, bool isIncoming, bool forceSinglePhase);

    public virtual void AnimateTo(string key)
    {
        MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition(this, key);
    }

    // "a/b/c" path of t below the UIAnimator's GameObject
    protected string GetHierarchy(Transform t)
    {
        Transform root = MonoBehaviourSingleton<UIAnimator>.instance.transform;
        string path = t.name;
        for (t = t.parent; t != root; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }
}
