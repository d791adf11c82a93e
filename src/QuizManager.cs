/*
 * Runs a quiz from load to results. LoadQuiz picks the multiple-choice or selection sub-manager,
 * resets the question counter and the set of correct answers, wires the next-quiz button, and
 * starts the sub-manager's Init, which calls back LoadNextQuestionInstant to show the first
 * question. The shared submit button then alternates between SubmitAnswer, which grades through
 * the sub-manager and records correct indices, and LoadNextQuestion, which advances or, after the
 * last question, fills the results screen and reports the score. SubQuizManager holds the prompt,
 * feedback and show-answer UI common to both quiz types, MCQuizManager adds option toggles graded
 * by correct index, and Exit unloads everything once the transition home has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

// these classes manage quizzing, including text display and managing state transitions. 
public class QuizManager : MonoBehaviourSingleton<QuizManager>
{
    [SerializeField]
    private Text title;

    public Text selectionTitle;
    private string currQuizID;
    private AssetList.Quiz.QuizData currQuiz;

    /// <summary>
    /// Set in LoadNextQuestion when the shown question becomes the current one, and read by
    /// sub-managers at submit time to label the button "done" or "next_question".
    /// </summary>
    [SerializeField]
    private bool lastQuestion;
    public bool isLastQuestion { get { return lastQuestion; } }

    private int _currQuestionNum;
    [SerializeField]
    private Text completedTitle;
    [SerializeField]
    private Text questionNum;
    /// <summary>
    /// The setter refreshes the labels: in a 5-question quiz, value 0 formats "quiz_question_num"
    /// with 1 and 5, and the same text is mirrored into the sub-manager's altQuestionNum. Writing
    /// _currQuestionNum directly skips this refresh.
    /// </summary>
    private int currQuestionNum
    {
        get { return _currQuestionNum; }
        set
        {
            _currQuestionNum = value;

            if(currQuiz == null)
            {
                questionNum.text = string.Empty;
            }
            else
            {
                string questionPrefix = Localizer.Format("quiz_question_num", value + 1, currQuiz.questions.Count);
                questionNum.text = questionPrefix;
                if (currSubManager != null)
                {
                    currSubManager.altQuestionNum.text = questionPrefix;
                }
            }
        }
    }

    [SerializeField]
    private Text resultsText;
    /// <summary>
    /// Only valid once currQuestionNum has been advanced into range; it is -1 right after LoadQuiz.
    /// </summary>
    private AssetList.Quiz.Question currQuestion
    {
        get
        {
            return currQuiz.questions[currQuestionNum];
        }
    }

    /// <summary>
    /// Holds question indices, not answers, so Count is the number answered correctly and re-adding
    /// an index has no effect.
    /// </summary>
    private HashSet<int> correctAnswers;

    [SerializeField]
    private Text resultsOutOfText;
    [SerializeField]
    private Button resultsNextQuizBtn;

    [SerializeField]
    private Transform detailsContent;
    [SerializeField]
    private GameObject detailsPrefab;
    [SerializeField]
    private Sprite detailsCorrectSprite;
    [SerializeField]
    private Color detailsCorrectColor;
    public Color correctColor
    {
        get { return detailsCorrectColor; }
    }
    [SerializeField]
    private Sprite detailsIncorrectSprite;
    [SerializeField]
    private Color detailsIncorrectColor;
    public Color incorrectColor
    {
        get { return detailsIncorrectColor; }
    }

    [SerializeField]
    private Color boldReplacementColor = new Color(0.6156863f, 0.04313726f, 0.2313726f);

    public Color mcReplacementColor {
        get { return boldReplacementColor; }
    }

    public GameObject subTopBar;


    [SerializeField]
    private MCQuizManager multiChoiceManager;
    [SerializeField]
    private SelectQuizManager selectionQuizManager;

    /// <summary>
    /// Chosen in LoadQuiz and cleared in UnloadOnAnimationComplete; most methods below dereference
    /// it, so they rely on LoadQuiz having run first.
    /// </summary>
    SubQuizManager currSubManager { get; set; }

    [SerializeField]
    public Joystick quizJoystick;

    /// <summary>
    /// Called once per completed quiz with the count of correct answers.
    /// </summary>
    private Action<float> SetScore;

    public IEnumerator LoadQuiz(string id, int quizIndex, string quizName, bool isSelectQuiz, bool isLastQuiz, Action<float> scoreSetter, AssetList.Quiz.QuizData qdata)
    {
        AnalyticsWrapper.SendQuizEvent("Load quiz", quizIndex.ToString());
        currQuiz = qdata;
        currQuizID = id;

        if (isSelectQuiz)
        {
            currSubManager = selectionQuizManager;
        }
        else
        {
            currSubManager = multiChoiceManager;
        }

        title.text = quizName;
        selectionTitle.text = quizName;
        // For Japanese and Simplified Chinese, spaces become no-break spaces so the title does not
        // wrap at them.
        if(Localizer.currentLanguage == "ja" || Localizer.currentLanguage == "zh-Hans")
        {
            selectionTitle.text = selectionTitle.text.Replace(' ', '\u00A0');
        }
        
        completedTitle.text = quizName;
        // Set through the field so the labels are not formatted with -1; the first
        // LoadNextQuestion raises it to 0.
        _currQuestionNum = -1;
        correctAnswers = new HashSet<int>();
        SetScore = scoreSetter;

        // Clears listeners from earlier loads so clicks don't fire for several quizzes at once.
        resultsNextQuizBtn.onClick.RemoveAllListeners();

        if (isLastQuiz)
        {
            resultsNextQuizBtn.interactable = false;
        }
        else
        {
            resultsNextQuizBtn.interactable = true;

            // The lambda captures this variable and advances it past topics that are not
            // AssetList.Quiz, e.g. from quiz 2 with a non-quiz at index 3 and a quiz at 4, a click
            // loads index 4.
            int nextQuizIndex = quizIndex + 1;
            resultsNextQuizBtn.onClick.AddListener(() =>
            {
                AnalyticsWrapper.SendQuizEvent("Next Quiz Button");
                while (nextQuizIndex < DataLoader.instance.GetTopics(DataLoader.Orderings.Quiz).Count && DataLoader.instance.GetTopics(DataLoader.Orderings.Quiz)[nextQuizIndex] as AssetList.Quiz == null)
                {
                    nextQuizIndex++;
                }

                AssetList.Quiz nextQuiz = DataLoader.instance.GetTopics(DataLoader.Orderings.Quiz)[nextQuizIndex] as AssetList.Quiz;

                // Runs the next quiz's Execute and, in its callback, animates from the results
                // screen to that quiz's animTarget.
                StartCoroutine(nextQuiz.Execute(() =>
                {
                    UIAnimator.instance.AnimateTransition("quizResults", nextQuiz.animTarget);
                }));
            });
        }

        // MCQuizManager.Init calls its completion callback before yielding, so the first question
        // begins loading inside this call.
        yield return SystemLoader.instance.StartCoroutine(currSubManager.Init(currQuiz, LoadNextQuestionInstant));
    }

    public void SubmitAnswer()
    {
        // For question Q Mark it Correct/Incorrect

        if (currSubManager.SubmitAnswer(currQuestion))
        {
            correctAnswers.Add(currQuestionNum);
        }

        // The same button now advances instead of grading again; LoadNextQuestion switches it
        // back.
        currSubManager.submitButton.onClick.RemoveAllListeners();
        currSubManager.submitButton.onClick.AddListener(LoadNextQuestion);

        AnalyticsWrapper.SendQuizEvent("Answer submitted", null);
    }

    public void ShowCorrect(bool isOn)
    {
        // Acts only when the toggle turns on; switching it off does nothing.
        if (!isOn) { return; }

        currSubManager.ShowCorrect(currQuestion);

        AnalyticsWrapper.SendQuizEvent("Show answer", null);
    }

    public void Exit()
    {
        AnalyticsWrapper.SendQuizEvent("Exited quiz");
        // Unloading waits for the transition to finish so the screens stay populated while they
        // animate out.
        UIAnimator.instance.onAnimationComplete.AddListener(UnloadOnAnimationComplete);
        UIAnimator.instance.AnimateTransition("quizNoBG", "home");
        GUIMisc.ClearBackFunction();
    }

    private void UnloadOnAnimationComplete()
    {
        foreach (Transform child in detailsContent)
        {
            Destroy(child.gameObject);
        }

        currQuiz = null;
        currSubManager.Unload();
        currSubManager = null;

        // Runs after the quiz and sub-manager references are dropped so their assets can be
        // released.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        // Removes itself so later transitions don't repeat the unload.
        UIAnimator.instance.onAnimationComplete.RemoveListener(UnloadOnAnimationComplete);
    }

    public void LoadNextQuestionInstant()
    {
        LoadNextQuestion(true);
    }

    public void LoadNextQuestion()
    {
        LoadNextQuestion(false);
    }

    protected void LoadNextQuestion(bool instant)
    {
        // Rebinding here makes the button grade the question about to be shown.
        currSubManager.submitButton.onClick.RemoveAllListeners();
        currSubManager.submitButton.onClick.AddListener(SubmitAnswer);
      

        // Starting at -1, a 3-question quiz goes -1→0, 0→1, 1→2; on the next call 2 < 2 fails and
        // the results branch runs. With no questions the first call goes straight to results.
        if (currQuestionNum < currQuiz.questions.Count - 1)
        {
            currQuestionNum++;

            // The instant path comes from Init and runs on SystemLoader; button clicks use the
            // animated path on this component.
            if (instant)
            {
                SystemLoader.instance.StartCoroutine(currSubManager.LoadQuestion(currQuestion));
            }
            else
            {
                StartCoroutine(currSubManager.AnimateAndLoadQuestion(currQuestion));
            }


            if(currQuestionNum == currQuiz.questions.Count-1)
            {
                lastQuestion = true;
            }
            else
            {
                lastQuestion = false;
            }

        }
        else
        {

            AnalyticsWrapper.SendQuizEvent("Viewed detailed results");

            // For 7 correct out of 10, the second label reads "(7/10 " plus the localized
            // "correct_message" and ")".
            resultsText.text = UtilityFunctions.PercentToInt(correctAnswers.Count, currQuiz.questions.Count) + "%";
            resultsOutOfText.text = "(" + correctAnswers.Count + "/" + currQuiz.questions.Count + " " + Localizer.Get("correct_message") + ")";

            SetScore(correctAnswers.Count);

            // Old rows from a previous quiz are removed before rebuilding one row per question.
            foreach (Transform child in detailsContent)
            {
                Destroy(child.gameObject);
            }

            GameObject detailRow;
            for (int i = 0; i < currQuiz.questions.Count; i++)
            {
                detailRow = Instantiate(detailsPrefab);
                detailRow.GetComponent<Text>().text = currQuiz.questions[i].prompt;

                // Correct rows are tinted green when the question has no correctAnswer text,
                // otherwise that text is appended in green.
                if (correctAnswers.Contains(i))
                {
                    // picker needs this to show the options
                    if (String.IsNullOrEmpty(currQuiz.questions[i].correctAnswer))
                    {
                        detailRow.GetComponent<Text>().color = new Color(0.1640625f, 0.609375f, 0.35546875f);
                    }
                    else
                    {
                        detailRow.GetComponent<Text>().text += "\n<color=#009245>" + currQuiz.questions[i].correctAnswer + "</color>";
                    }
                }
                else
                {
                    // Wrong rows append the selected answer in red and the correct answer below
                    // it, except when the sub-manager's ToString is "SelectQuizManager", where the
                    // prompt stays alone; rows with neither answer text also keep the bare prompt.
                    if (String.IsNullOrEmpty(currQuiz.questions[i].selectedAnswer))
                    {
                        if (String.IsNullOrEmpty(currQuiz.questions[i].correctAnswer))
                        {
                            detailRow.GetComponent<Text>().text = detailRow.GetComponent<Text>().text;
                        }
                        else if (currSubManager.ToString() != "SelectQuizManager")
                        {
                            detailRow.GetComponent<Text>().text += "\n<color=#C80000>" + currQuiz.questions[i].selectedAnswer + "</color>" + 
                                "\n" + currQuiz.questions[i].correctAnswer; 
                        }
                    }
                    else if (currSubManager.ToString() != "SelectQuizManager")
                    {
                        detailRow.GetComponent<Text>().text += "\n<color=#C80000>" + currQuiz.questions[i].selectedAnswer + "</color>" +
                                "\n" + currQuiz.questions[i].correctAnswer;
                    }
                }
                // worldPositionStays false keeps the prefab's local layout inside the list.
                detailRow.transform.SetParent(detailsContent, false);
            }

            currSubManager.QuizTypeAnalytics();

            AnalyticsWrapper.SendQuizEvent("Quiz completed", currQuizID);

            // Buckets: 0.5 gives "<= 50%", 0.7 gives "50% - 75%", 0.8 gives "75% - 90%", 0.9 gives
            // ">= 90%".
            float correctPercentage = (float)correctAnswers.Count / ((float)currQuiz.questions.Count);
            if (correctPercentage <= 0.5f)
            {
                AnalyticsWrapper.SendQuizEvent("Quiz completed with <= 50%", currQuizID);
            }
            else if (correctPercentage <= 0.75f)
            {
                AnalyticsWrapper.SendQuizEvent("Quiz completed with 50% - 75%", currQuizID);
            }
            else if (correctPercentage < 0.90f)
            {
                AnalyticsWrapper.SendQuizEvent("Quiz completed with 75% - 90%", currQuizID);
            }
            else
            {
                AnalyticsWrapper.SendQuizEvent("Quiz completed with >= 90%", currQuizID);
            }

            // The results screen is reached through the animator found above the sub-manager's
            // prompt.
            currSubManager.animator.AnimateTo("quizResults");
        }
    }

    public void OnEnable()
    {
        // Skips the screen hit when the analytics singleton doesn't exist yet.
        if (AnalyticsWrapper.instance != null)
        {
            AnalyticsWrapper.SendAppScreenHit("Practice quiz screen");
        }
    }
}

/// <summary>
/// Plain serializable class whose fields are filled on QuizManager in the inspector; subclasses
/// supply grading, option loading, answer reveal and button animations.
/// </summary>
[Serializable]
public abstract class SubQuizManager
{
    [SerializeField]
    protected Text prompt;

    public GameObject promptRegion;

    [SerializeField]
    protected Text feedbackText;

    public Text altQuestionNum;

    abstract protected void AnimateSubmitButton(int animationType);

    [SerializeField]
    protected UnityEngine.UI.LocalizedText submitButtonText;

    public Button submitButton;

    [SerializeField]
    protected ToggleBase showAnswerButton;

    public Text OnShowAnswerText;

    public CanvasGroup fadeGroup;

    public UIAnimation animator
    {
        // Looked up from the prompt's parents on every access rather than cached.
        get { return prompt.GetComponentInParent<UIAnimation>(); }
    }

    abstract protected void Reset();

    public IEnumerator LoadQuestion(AssetList.Quiz.Question question)
    {

        //this step exists to give the cancas a chance to wake up and calculate stuff. which takes a frame.
        yield return null;
        // The hint joins two localized strings, the second in blue, and stays hidden until
        // ShowCorrectBase shows it.
        OnShowAnswerText.text = Localizer.Get("highlight_message") + "<color=#15a1d1>" + Localizer.Get("highlight_message_blue") + "</color>.";
        OnShowAnswerText.gameObject.SetActive(false);
        prompt.text = question.prompt;
        
        if(Localizer.currentLanguage == "ja" || Localizer.currentLanguage == "zh-Hans")
        {
            // Best fit is turned off and ModifyLanguageEndings gets the prompt's generator and
            // settings for its current rect size, so it runs after the text is set.
            prompt.resizeTextForBestFit = false;
            prompt.text = prompt.text.Replace(' ', '\u00A0');
            prompt.text = UnityEngine.UI.TextLocalizedModifyEndings.ModifyLanguageEndings(prompt.text, prompt.cachedTextGenerator, prompt.GetGenerationSettings(prompt.rectTransform.rect.size));

        }

        feedbackText.text = String.Empty;
        submitButtonText.text = "submit";
        showAnswerButton.gameObject.SetActive(false);

        // The subclass fills in its answer controls before Reset repositions the submit button.
        LoadQuestionAddl(question);
        Reset();
    }

    abstract public IEnumerator AnimateAndLoadQuestion(AssetList.Quiz.Question quizQuestion);

    abstract protected void LoadQuestionAddl(AssetList.Quiz.Question question);

    public virtual void Unload()
    {
    }

    abstract public IEnumerator Init(AssetList.Quiz.QuizData data, System.Action OnComplete);

    abstract public void ShowCorrect(AssetList.Quiz.Question question);

    abstract public bool SubmitAnswer(AssetList.Quiz.Question question);

    /// <summary>
    /// Returns isCorrect unchanged so SubmitAnswer overrides can return this directly.
    /// </summary>
    protected bool SubmitAnswerBase(bool isCorrect, bool isLastQuestion)
    {
        if (isLastQuestion)
        {
            submitButtonText.text = "done";
        }
        else
        {
            submitButtonText.text = "next_question";
        }

        if (isCorrect)
        {
            feedbackText.text = Localizer.Get("correct");
            feedbackText.color = QuizManager.instance.correctColor;
        }
        else
        {
            feedbackText.text = Localizer.Get("incorrect");
            feedbackText.color = QuizManager.instance.incorrectColor;

            // The show-answer toggle is offered only after a wrong answer, reset to off and made
            // usable again for each question.
            showAnswerButton.gameObject.SetActive(true);
            showAnswerButton.isOn = false;
            showAnswerButton.interactable = true;

            // In MCQuizManager, 3 moves the submit button down.
            AnimateSubmitButton(3);
        }

        return isCorrect;
    }

    protected void ShowCorrectBase()
    {

        OnShowAnswerText.gameObject.SetActive(true);
        feedbackText.text = String.Empty;
    }

    protected void QuizTypeAnalytics(string key)
    {
        AnalyticsWrapper.SendQuizEvent("Quiz completed by type", key);
    }

    public abstract void QuizTypeAnalytics();
}

[Serializable]
public class MCQuizManager : SubQuizManager
{
    [SerializeField]
    private ToggleBase[] options;
    [SerializeField]
    private Color baseTextColor;

    [SerializeField]
    public GameObject questionScroll;

    /// <summary>
    /// Restores every option's colour and bold styling; the cast expects each targetGraphic to be a
    /// ToggleBoldText.
    /// </summary>
    override public IEnumerator Init(AssetList.Quiz.QuizData data, System.Action OnComplete)
    {
        foreach (ToggleBase toggle in options)
        {
            toggle.targetGraphic.color = baseTextColor;

            (toggle.targetGraphic as ToggleBoldText).ResetStyling();
        }

        // The callback runs before the yield, so the first question load starts synchronously.
        OnComplete();
        yield return null;
    }

    override protected void Reset()
    {
        // Parks the submit button at the show-answer button's position; AnimateSubmitButton moves
        // it from there.
        submitButton.GetComponent<RectTransform>().position = showAnswerButton.transform.position;
    }

    /// <summary>
    /// 2 moves the button up, 3 moves it down; other values play nothing.
    /// </summary>
    override protected void AnimateSubmitButton(int animationType)
    {
        switch (animationType)
        {
            case 2:
                submitButton.GetComponent<Animation>().Play("SubmitButtonMoveUpMC");
                break;

            case 3:
                submitButton.GetComponent<Animation>().Play("SubmitButtonMoveDownMC");
                break;
        }
    }

    public override IEnumerator AnimateAndLoadQuestion(AssetList.Quiz.Question quizQuestion)
    {
        // LoadQuestion is passed as the middle step of UIAnimator.AnimateWithMiddleStep, together
        // with the fade group's Animation and two clip names.
        yield return UIAnimator.instance.AnimateWithMiddleStep(
            LoadQuestion(quizQuestion),
            fadeGroup.GetComponent<Animation>(),
            "MultipleChoiceQuizScreenAnimation",
            "MCQuizScreenEnter"
        );
    }

    override public bool SubmitAnswer(AssetList.Quiz.Question question)
    {
        // Only options backed by an answer are checked and locked; hidden extras are left as they
        // are.
        for (int i = 0; i < question.answers.Count; i++)
        {
            options[i].interactable = false;
            if (options[i].isOn)
            {
                if (i == Correct(question))
                {
                    options[i].targetGraphic.color = QuizManager.instance.correctColor;
                }
                else
                {
                    options[i].targetGraphic.color = QuizManager.instance.incorrectColor;

                    // Appends with +=, and the results screen shows this text in red for wrong
                    // answers.
                    question.selectedAnswer += question.answers[i];

                    AnimateSubmitButton(3);
                }
            }

        }

        // Correctness depends only on whether the option at the correct index is on.
        return SubmitAnswerBase(options[Correct(question)].isOn, QuizManager.instance.isLastQuestion);
    }

    override public void ShowCorrect(AssetList.Quiz.Question question)
    {


        showAnswerButton.interactable = false;

        ShowCorrectBase();

        // Clears the highlight from currently active toggles in the group before marking the
        // correct one.
        foreach (ToggleBase t in options[0].group.ActiveToggles())
        {
            t.targetGraphic.color = baseTextColor;
        }

        options[Correct(question)].isOn = true;
        options[Correct(question)].targetGraphic.color = QuizManager.instance.correctColor;

        showAnswerButton.gameObject.SetActive(false);

        // Moves the submit button up, since the show-answer button is hidden at this point.
        AnimateSubmitButton(2);
    }

    override protected void LoadQuestionAddl(AssetList.Quiz.Question question)
    {
        // Option i shows answer i; the loop expects no more answers than there are option toggles.
        for (int i = 0; i < question.answers.Count; i++)
        {
            options[i].gameObject.SetActive(true);
            options[i].isOn = false;
            options[i].interactable = true;
            options[i].targetGraphic.color = baseTextColor;
            (options[i].targetGraphic as Text).text = question.answers[i];
        }

        // Extra toggles are unchecked, recoloured and hidden so a shorter question shows only its
        // own answers.
        for (int i = question.answers.Count; i < options.Length; i++)
        {
            options[i].isOn = false;
            options[i].targetGraphic.color = baseTextColor;
            options[i].gameObject.SetActive(false);
        }

        questionScroll.GetComponent<QuizScrollManager>().Reset();
    }

    private int Correct(AssetList.Quiz.Question q)
    {
        // The cast expects an MCQuiz question; correct indexes both answers and options.
        return (q as AssetList.MCQuiz.Question).correct;
    }

    override public void QuizTypeAnalytics()
    {
        QuizTypeAnalytics("Multiple choice");
    }
}
