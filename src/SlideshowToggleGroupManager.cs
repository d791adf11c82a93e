using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays out the slideshow's thumbnail strip: the toggles live in slideshowToggleLayout, the
/// content of a horizontal scroll view. The view rects are as wide as the main region, plus the
/// left bar while that is collapsed (ExpandedView), and the strip scrolls so that the chosen
/// slide's toggle is centred.
/// </summary>
public class SlideshowToggleGroupManager : MonoBehaviourSingleton<SlideshowToggleGroupManager>
{
    private const float scrollTime = 0.2f;

    public GameObject slideshowToggleLayout;
    /// <summary>
    /// Scale for the toggles on low-resolution tablets; 0 means ScaleFactor.scale is used.
    /// </summary>
    public float lowResTabletScaleFactor;

    [SerializeField] private ScrollRect strip;
    [SerializeField] private RectTransform[] viewRects;
    [SerializeField] private RectTransform mainRegion;
    [SerializeField] private RectTransform leftBar;

    private Coroutine scrolling;

    public bool ExpandedView { get; set; }

    public void SetViewRectWidths()
    {
        float width = mainRegion.rect.width + (ExpandedView ? leftBar.rect.width : 0);
        foreach(RectTransform rect in viewRects) {
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }

    /// <summary>
    /// Called after each UI animation, once the layout has settled. A fullscreen picture keeps the
    /// canvas's size that its animation gave it.
    /// </summary>
    public void ResetViewSizes()
    {
        if(!AssetViewerManager.instance.imageIsFullscreen) {
            SetViewRectWidths();
        }
        PositionSlideshowButtonLayout(false);
    }

    /// <summary>
    /// Back home the left bar is open again, so the view drops its expanded width.
    /// </summary>
    public void CorrectViewSizeForExpandedView()
    {
        ExpandedView = false;
        SetViewRectWidths();
    }

    /// <summary>
    /// Scrolls the strip so that the active toggle is centred, as far as the strip allows. The
    /// toggles are placed by a layout group, anchored at the content's left edge.
    /// </summary>
    public void PositionSlideshowButtonLayout(bool animate)
    {
        RectTransform content = slideshowToggleLayout.transform as RectTransform;
        ToggleBase active = slideshowToggleLayout.GetComponent<ToggleGroupOverride>().ActiveToggles().FirstOrDefault();
        float viewWidth = (strip.transform as RectTransform).rect.width;
        float scrollable = content.rect.width - viewWidth;
        float target = 0;
        if(active != null && scrollable > 0) {
            RectTransform rt = active.transform as RectTransform;
            float centre = rt.anchoredPosition.x + (0.5f - rt.pivot.x) * rt.rect.width * rt.localScale.x;
            target = Mathf.Clamp01((centre - viewWidth / 2) / scrollable);
        }

        if(scrolling != null) {
            StopCoroutine(scrolling);
            scrolling = null;
        }
        if(animate && isActiveAndEnabled) {
            scrolling = StartCoroutine(ScrollTo(target));
        } else {
            strip.normalizedPosition = new Vector2(target, strip.normalizedPosition.y);
        }
    }

    private IEnumerator ScrollTo(float target)
    {
        float start = strip.normalizedPosition.x;
        for(float t = Time.deltaTime / scrollTime; t < 1; t += Time.deltaTime / scrollTime) {
            strip.normalizedPosition = new Vector2(Mathf.Lerp(start, target, t), strip.normalizedPosition.y);
            yield return null;
        }
        strip.normalizedPosition = new Vector2(target, strip.normalizedPosition.y);
        scrolling = null;
    }
}
