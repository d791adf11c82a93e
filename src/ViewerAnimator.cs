/*
 * Coordinates the viewer's panel animations: the left bar and its button colour, the selection
 * content box, the landmark content box and the visibility buttons. Each handler picks what to
 * move from the device type, split-screen mode, whether the landmark viewer is showing and whether
 * an object is selected. Collapsing the left bar, selecting or deselecting, and toggling split
 * view each have their own method, and split view snaps positions instead of animating them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ViewerAnimator : MonoBehaviour {
    [SerializeField] private BasicUIAnimation           leftBar;
    [SerializeField] private BasicUIAnimation           leftBarButtonColor;
    [SerializeField] private ContentBoxAnimation        contentBox;
    [SerializeField] public ContentBoxAnimation         landmarkContentBox;

    /// <summary>
    /// Both viewer objects are looked up by name from UIAnimator on every access, not cached.
    /// </summary>
    private GameObject anatomyViewer {get { return MonoBehaviourSingleton<UIAnimator>.instance.GetAnimation<UIAnimation>("anatomyViewer").gameObject;}}
    private GameObject landmarkViewer {get { return MonoBehaviourSingleton<UIAnimator>.instance.GetAnimation<UIAnimation>("landmarkViewer").gameObject;}}
    [SerializeField] UIAnimationLinkBase visibilityButtons;

    void Awake(){
        if(DeviceManager.isPhoneVersion){
            // On phones the landmark content box starts inactive.
            landmarkContentBox.active = false;
        }
    }

    public void AnimateLeftBar(bool state)
    {
        AnalyticsWrapper.SendEvent("Left Panel", "Collapse caret");
        // ExpandedView is set to the inverse of state before any animation starts.
        MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.ExpandedView = !state;

        // On phones the left bar animates together with the content box that is showing: the
        // landmark box when the landmark viewer is active, otherwise the selection box when
        // something is selected; with neither, the bar animates alone, as it always does on other
        // devices.
        if (DeviceManager.isPhoneVersion){
            if (landmarkViewer.activeInHierarchy){
                MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransitionBasedOnState(landmarkContentBox, leftBar, state);
            }
            else if (MonoBehaviourSingleton<SelectionFunctions>.instance.lastSelectedObject != null) {
                MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransitionBasedOnState(contentBox, leftBar, state);
            }
            else {
                leftBar.Animate(state);
            }
        }
        else{
            leftBar.Animate(state);
        }
    }

    public void OnSelectOrDeselect(bool state)
    {
        // On phones with the left bar toggle on, selection only animates the left bar button's
        // colour, and not even that while the landmark viewer is active.
        if(DeviceManager.isPhoneVersion && LeftBarResizer.instance.leftBarToggleIsOn){
            if (!landmarkViewer.activeInHierarchy){
                leftBarButtonColor.Animate(state);
            }
        }
        else{
            // Only animate content box in if not in split screen mode
            //      and not in the quiz panel
            if(!ScreenAspectManager.IsSplitScreenMode() &&
                !MonoBehaviourSingleton<QuizManager>.instance.isActiveAndEnabled && !landmarkViewer.activeSelf) {
                contentBox.Animate(state);
            }
        }
    }

    public void OnToggleSplit(bool isSplit)
    {
        // Split mode changes the selection box and visibility buttons only when the anatomy viewer
        // is active and an object is selected, snapping each straight to its out or in position.
        if (anatomyViewer.activeInHierarchy && MonoBehaviourSingleton<SelectionFunctions>.instance.lastSelectedObject != null){
            contentBox.active = !isSplit; // If we're in split screen view, contentbox shouldnt be active since we'll see it full screen
            // Move to last animation state because no animations played
            (contentBox.transform as RectTransform).anchoredPosition = new Vector2((contentBox.transform as RectTransform).anchoredPosition.x,
                (isSplit) ? contentBox.outValue : contentBox.inValue);

            visibilityButtons.gameObject.SetActive(!isSplit);
            (visibilityButtons.transform as RectTransform).anchoredPosition = new Vector2((visibilityButtons.transform as RectTransform).anchoredPosition.x,
                (isSplit) ? visibilityButtons.currOut : visibilityButtons.currIn);
        }

        // Landmarks should disappear in each mode until a new selection is made
        if (isSplit){
            // The landmark box is handled whatever the viewer or selection: deactivated and
            // snapped out on split, reactivated and snapped in otherwise.
            landmarkContentBox.active = false;

            (landmarkContentBox.transform as RectTransform).anchoredPosition = new Vector2((landmarkContentBox.transform as RectTransform).anchoredPosition.x,
                landmarkContentBox.outValue);
        }
        else{
            landmarkContentBox.active = true;

            (landmarkContentBox.transform as RectTransform).anchoredPosition = new Vector2((landmarkContentBox.transform as RectTransform).anchoredPosition.x,
                landmarkContentBox.inValue);

        }
    }

}
