using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the definition box and the landmark box. Fills the header (name, Latin term, sound button)
/// and definition of the selected structure; collapses or expands the box (its links) as its inner
/// content is hidden or shown; and, as a layout self-controller, lays the visible inner content out
/// below the header over the box's height.
/// </summary>
public abstract class ContentOrLandmarkBoxManager : BasicUIAnimation, ILayoutSelfController
{
    [SerializeField] protected Text title;
    [SerializeField] protected Text latin;
    [SerializeField] protected Button soundButton;
    [SerializeField] protected ScrollRect definition;
    [SerializeField] protected Text definitionText;
    [SerializeField] protected float headerHeight; // inner content starts this far below the box's top

    protected DrivenRectTransformTracker m_Tracker;

    private bool expanded; // whether the box is posed expanded

    // whether the box's outer frame may show, so the box may animate
    protected abstract bool isActive { get; }

    // collapsing must not switch the box (and its header) off
    public override bool keepActive { get { return true; } }

    protected override void Awake()
    {
        base.Awake();
        expanded = GetInnerContent().gameObject.activeSelf;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        MonoBehaviourSingleton<SelectionFunctions>.instance.onSelectWithID.AddListener(Populate);
        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
    }

    protected override void OnDisable()
    {
        MonoBehaviourSingleton<SelectionFunctions>.instance.onSelectWithID.RemoveListener(Populate);
        m_Tracker.Clear();
        base.OnDisable();
    }

    // Waits for the frame's end so a toggle group's off and on changes are handled as one step, then
    // expands or collapses the box to match, and returns when that animation is over.
    protected virtual IEnumerator Animate()
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        if (isActive && CheckShouldAnimate(expanded))
        {
            expanded = GetInnerContent().gameObject.activeSelf;
            UIAnimator animator = MonoBehaviourSingleton<UIAnimator>.instance;
            animator.AnimateTransition(this, expanded);
            while (animator.isAnimating)
                yield return null;
        }
    }

    protected virtual bool CheckShouldAnimate(bool lastExpanded)
    {
        return lastExpanded != GetInnerContent().gameObject.activeSelf;
    }

    public virtual void SetDefinitionActive(bool isOn)
    {
        definition.gameObject.SetActive(isOn);
        StartCoroutine(Animate());
    }

    // the rect whose shown state tells whether the box is expanded
    public virtual RectTransform GetInnerContent()
    {
        return definition.transform as RectTransform;
    }

    public virtual void SetLayoutHorizontal()
    {
        m_Tracker.Clear();
        if (definition.gameObject.activeSelf)
            m_Tracker.Add(this, definition.transform as RectTransform,
                DrivenTransformProperties.AnchoredPositionY |
                DrivenTransformProperties.AnchorMinY |
                DrivenTransformProperties.AnchorMaxY |
                DrivenTransformProperties.SizeDeltaY |
                DrivenTransformProperties.PivotY);
    }

    // stretches the inner content from below the header to the box's bottom
    public virtual void SetLayoutVertical()
    {
        RectTransform inner = GetInnerContent();
        inner.anchorMin = new Vector2(inner.anchorMin.x, 0f);
        inner.anchorMax = new Vector2(inner.anchorMax.x, 1f);
        inner.pivot = new Vector2(inner.pivot.x, 1f);
        inner.anchoredPosition = new Vector2(inner.anchoredPosition.x, -headerHeight);
        inner.sizeDelta = new Vector2(inner.sizeDelta.x, -headerHeight);
    }

    // A deselect sends an empty ID: the box keeps its text while it leaves.
    public virtual void Populate(string id)
    {
        if (id == string.Empty)
            return;
        PopulateLatinAndSound(id, out string latinName);
        PopulateWithData(UtilityFunctions.GetName(id), latinName, SystemLoader.ReadDefinition(id));
    }

    // hides the Latin term and the sound button when the structure has none, and points the button at it
    protected void PopulateLatinAndSound(string id, out string latinName)
    {
        latin.gameObject.SetActive(MonoBehaviourSingleton<SystemLoader>.instance.latinHash.TryGetValue(id, out latinName));
        soundButton.gameObject.SetActive(MonoBehaviourSingleton<PronunciationManager>.instance.DoesSoundExistForID(id));
        soundButton.onClick.RemoveAllListeners();
        soundButton.onClick.AddListener(() => MonoBehaviourSingleton<PronunciationManager>.instance.PlaySound(id));
    }

    protected void PopulateWithData(string titleText, string latinName, string definitionString = "")
    {
        title.text = titleText;
        latin.text = latinName;
        definitionText.text = definitionString;
        definition.verticalNormalizedPosition = 1f;
    }
}
