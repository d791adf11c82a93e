using System.Collections;
using UnityEngine;

/// <summary>
/// Home screen: swaps the units list and the checklist region, and fades the asset list around a rebuild.
/// </summary>
public class HomeScreenAnimator : MonoBehaviourSingleton<HomeScreenAnimator>
{
    [SerializeField] private BasicUIAnimation chapters; // units (asset) list region
    [SerializeField] private BasicUIAnimation checklist; // checklist region
    [SerializeField] private CanvasGroup assetList; // faded while the list is rebuilt

    private bool chapterState = true;

    public bool currCheckState { get; private set; }
    public bool currQuizState { get; private set; }

    // the checklist comes in as the units list goes out, and back, in one transition
    public void SetCheckState(bool state)
    {
        if (state == currCheckState)
            return;
        currCheckState = state;
        chapterState = !state;
        MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransitionBasedOnState(chapters, checklist, state);
    }

    public void SetChapterState(bool state)
    {
        if (state == chapterState)
            return;
        chapterState = state;
        chapters.Animate(state);
    }

    // wired to the quiz toggle
    public void SetQuizState(bool state)
    {
        currQuizState = state;
    }

    // run on the UIAnimator so the fade finishes even if the home screen is switched off meanwhile
    public void AnimateBetweenAssetLists(IEnumerator rebuild)
    {
        UIAnimator animator = MonoBehaviourSingleton<UIAnimator>.instance;
        animator.StartCoroutine(animator.AnimateWithMiddleStep(rebuild, (percent, fadingOut) => assetList.alpha = percent));
    }

    public void AnimateAssetListIn()
    {
        UIAnimator animator = MonoBehaviourSingleton<UIAnimator>.instance;
        animator.StartCoroutine(animator.CoroutineAnimation(percent => assetList.alpha = percent, true));
    }
}
