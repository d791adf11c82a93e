/*
 * Quiz mode in which the player answers by selecting an object in a loaded 3D scene. Init loads
 * the quiz scene and timeline, picks the male or female culling layer and records the layout start
 * positions. Reset restores those positions and grows the prompt for long text. SubmitAnswer
 * checks the last selected object's ID against the answers, ShowCorrect selects every answer, and
 * Unload resets the quiz and unloads the scene. Prompt animations are chosen by an int code; one
 * of them is a coroutine hosted on QuizManager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable()]
public class SelectQuizManager : SubQuizManager
{

    /// <summary>
    /// Hidden in Init when the scene does not allow hiding.
    /// </summary>
    [SerializeField]
    private VisibilityButtons showFadeHideButtons;

    /// <summary>
    /// Height that animation code 3 adds to the prompt.
    /// </summary>
    [SerializeField]
    private float animatePromptRegionModifier;

    /// <summary>
    /// Prompt size restored by Reset; assigning it to the Vector2 sizeDelta drops z.
    /// </summary>
    [SerializeField]
    private Vector3 panelSize;

    /// <summary>
    /// Cached in Init; ResizePromptRegion and the size animation use it, so they need Init to have
    /// run.
    /// </summary>
    RectTransform promptRegionRect;
    Vector2 promptRegionStartSize;
    Vector2 submitButtonStartPos;
    Vector2 feedbackTextStartPos;
    /// <summary>
    /// Lets Reset stop a running size animation on QuizManager, which hosts it.
    /// </summary>
    Coroutine animatingPromptRegionSizeDelta;

    override protected void LoadQuestionAddl(AssetList.Quiz.Question question)
    {
        TimelineManagerFunctions.instance.Refresh();
    }

    /// <summary>
    /// Forces a canvas rebuild so the text generator counts lines for the current text, not the
    /// last layout.
    /// </summary>
    protected int GetNumberOfLines(Text myText)
    {
        Canvas.ForceUpdateCanvases();
        return myText.cachedTextGenerator.lines.Count;
    }

    protected void ResizePromptRegion()
    {
        //resize prompt panel if must: 2 lines is regular size
        Text text = promptRegion.GetComponentInChildren<TextAdjustLocalizedWithOverrides>();
        int lines = GetNumberOfLines(text);
        if (lines > 2)
        {
            promptRegionStartSize = new Vector2(promptRegionRect.sizeDelta.x, promptRegionRect.sizeDelta.y);
            // Each line past two adds one font line height; 4 lines with a line height of 30 add
            // 60.
            Vector2 heightChange = new Vector2(0, text.font.lineHeight * (lines - 2));
            promptRegionRect.sizeDelta = new Vector2(promptRegionRect.sizeDelta.x, promptRegionRect.sizeDelta.y + heightChange.y);
        }
    }

    /// <summary>
    /// Stops animations and restores the stored size and positions before regrowing the prompt, so
    /// the growth starts from panelSize.
    /// </summary>
    override protected void Reset()
    {
        if(animatingPromptRegionSizeDelta != null)
        {
            QuizManager.instance.StopCoroutine(animatingPromptRegionSizeDelta);
        }
        promptRegion.GetComponent<Animation>().Stop();
        submitButton.GetComponent<Animation>().Stop();

        promptRegion.GetComponent<RectTransform>().sizeDelta = panelSize;
        submitButton.GetComponent<RectTransform>().anchoredPosition = submitButtonStartPos;
        feedbackText.gameObject.GetComponent<RectTransform>().anchoredPosition = feedbackTextStartPos;
        ResizePromptRegion();
    }

    /// <summary>
    /// Codes: 0 fades the submit button in, 1 fades it out, 2 reverses the prompt and moves the
    /// button up, 3 grows the prompt by animatePromptRegionModifier; any other code only stops
    /// animations.
    /// </summary>
    override protected void AnimateSubmitButton(int animationType)
    {
        promptRegion.GetComponent<Animation>().Stop();
        submitButton.GetComponent<Animation>().Stop();
        switch (animationType)
        {
            case 0:
                submitButton.GetComponent<Animation>().Play("SubmitButtonFadeInDissection");
                break;
            case 1:
                submitButton.GetComponent<Animation>().Play("SubmitButtonFadeOutDissection");
                break;
            case 2:
                promptRegion.GetComponent<Animation>().Play("PromptRegionReverseAnimation");
                submitButton.GetComponent<Animation>().Play("SubmitButtonMoveUpDissection");
                break;
            case 3:
                // Starts from the current size and is tracked so Reset can stop it.
                animatingPromptRegionSizeDelta = QuizManager.instance.StartCoroutine(AnimatePromptRegionSizeDelta(promptRegionRect.sizeDelta, new Vector2(promptRegionRect.sizeDelta.x, promptRegionRect.sizeDelta.y + animatePromptRegionModifier)));
                break;
            default:
                break;
        }
    }

    public override IEnumerator AnimateAndLoadQuestion(AssetList.Quiz.Question quizQuestion)
    {
        yield return LoadQuestion(quizQuestion);
    }

    /// <summary>
    /// Lerps the prompt size and moves the show-answer button and feedback text from y 47 to 91
    /// over 0.3 s, then sets the end values, as the last step's progress can overshoot 1.
    /// </summary>
    IEnumerator AnimatePromptRegionSizeDelta(Vector2 startSize, Vector2 endSize)
    {
        float startTime = Time.time;
        float duration = 0.3f;
        float progress = 0;

        RectTransform showAnswerButtonRect = showAnswerButton.GetComponent<RectTransform>();
        RectTransform feedbackRect = feedbackText.gameObject.GetComponent<RectTransform>();

        Vector2 showAnswerStart = new Vector2(showAnswerButtonRect.anchoredPosition.x, 47);
        Vector2 showAnswerEnd = new Vector2(showAnswerButtonRect.anchoredPosition.x, 91);

        Vector2 feedbackStart = new Vector2(feedbackRect.anchoredPosition.x, 47);
        Vector2 feedbackEnd = new Vector2(feedbackRect.anchoredPosition.x, 91);

        // Progress advances by frame time over 0.3 s, so at 60 fps the loop takes about 18 frames.
        while (progress < 1)
        {
            promptRegionRect.sizeDelta = Vector2.Lerp(startSize, endSize, progress);
            showAnswerButtonRect.anchoredPosition = Vector2.Lerp(showAnswerStart, showAnswerEnd, progress);
            feedbackRect.anchoredPosition = Vector2.Lerp(feedbackStart, feedbackEnd, progress);
            progress += Time.deltaTime / duration;
            yield return null;
        }
        promptRegionRect.sizeDelta = endSize;
        showAnswerButtonRect.anchoredPosition = showAnswerEnd;
        feedbackRect.anchoredPosition = feedbackEnd;
    }

    /// <summary>
    /// Casts data to the selection quiz type; layout is captured and OnComplete runs only after the
    /// scene and the timeline have loaded.
    /// </summary>
    override public IEnumerator Init(AssetList.Quiz.QuizData data, System.Action OnComplete)
    {
        yield return SystemLoader.instance.StartLoadExtraScene((data as AssetList.SelectionQuiz.QuizData).scene);
        if ((data as AssetList.SelectionQuiz.QuizData).male)
        {
            Main_VB.instance.SetCullingMask("MaleLayer");
        }
        else
        {
            Main_VB.instance.SetCullingMask("FemaleLayer");
        }
        yield return TimelineManagerFunctions.instance.StartInitTimeline((data as AssetList.SelectionQuiz.QuizData).timeline, true, true);
        // Single selection, since SubmitAnswer looks only at the last selected object.
        SelectionFunctions.instance.multiSelectOn = false;
        showFadeHideButtons.gameObject.SetActive(VisibilityButtons.CurrentSceneAllowsHiding());
        promptRegionRect = promptRegion.GetComponent<RectTransform>();
        submitButtonStartPos = submitButton.GetComponent<RectTransform>().anchoredPosition;
        // Feedback text starts at the submit button's y and keeps its own x.
        feedbackTextStartPos = new Vector2(feedbackText.gameObject.GetComponent<RectTransform>().anchoredPosition.x, submitButton.GetComponent<RectTransform>().anchoredPosition.y);
        OnComplete();
    }

    override public bool SubmitAnswer(AssetList.Quiz.Question question)
    {
        // Correct when the last selected object's ID is in the answers; with several answers, any
        // one passes.
        return SubmitAnswerBase(question.answers.Contains(UtilityFunctions.GetID(SelectionFunctions.instance.lastSelectedObject)), QuizManager.instance.isLastQuestion);
    }

    override public void ShowCorrect(AssetList.Quiz.Question question)
    {
        ShowCorrectBase();
        // Clears the selection, then, where hiding is allowed, fades the visible scene and shows
        // each answer, so the answers stand out.
        SelectionFunctions.instance.DeselectAll(false, false);
        if (VisibilityButtons.CurrentSceneAllowsHiding())
        {
            VisibilityFunctions.instance.TransparentAllVisible();
        }
        foreach (string id in question.answers)
        {
            if (VisibilityButtons.CurrentSceneAllowsHiding())
            {
                VisibilityFunctions.instance.ShowObjectByID(id);
            }
            // Each answer is selected in turn; the select callbacks then run once with the last
            // object.
            SelectionFunctions.instance.SelectObjectByID(id, false);
        }
        OnShowAnswerText.gameObject.SetActive(true);
        SelectionFunctions.instance.InvokeSelectCallbacksWithLastObj();
        showAnswerButton.isOn = false;
        showAnswerButton.gameObject.SetActive(false);
    }

    override public void Unload()
    {
        // Restores the quiz layout before deselecting and unloading the scene.
        Reset();
        SelectionFunctions.instance.DeselectAll(true, false);
        SystemLoader.instance.Unload();
    }

    override public void QuizTypeAnalytics()
    {
        // Reports this quiz type as Dissection.
        QuizTypeAnalytics("Dissection");
    }
}
