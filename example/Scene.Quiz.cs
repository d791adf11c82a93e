// The quizzes and the checklist: the multiple-choice and selection quiz screens, the results screen (QuizManager with
// its two sub-managers), the checklist panel (ChecklistContent), and the scene content the selection quiz loads.
// JoinHome joins these parts to the home screen (built before them, in Scene.Home.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Set by BuildQuizzes and read by BuildChecklist, so it is null until the quiz build has run;
    /// every template handed to the quiz and checklist managers as a prefab is parented here.
    /// </summary>
    static Transform quizPrefabs;

    static partial void BuildQuizzes()
    {
        quizPrefabs = SceneKit.Obj("Quiz Prefabs").transform;
        // The parent is made inactive before any template is added under it, so the detail text,
        // section header, checklist row and link templates never show or run in the scene
        // themselves.
        quizPrefabs.gameObject.SetActive(false);
        Transform quizzes = SceneKit.UI<RectTransform>("Quizzes", gui.transform);
        // The QuizManager is the hub: both sub-managers and all results widgets are set on it, and
        // every Back button calls its Exit.
        QuizManager manager = quizzes.gameObject.AddComponent<QuizManager>();

        GameObject mc = QuizPanel("MC Quiz", quizzes, "quizMC");
        // The section's quiz opened from the viewer's section-complete panel (its ToQuiz button) comes in on the quiz
        // screen by its own key, with the same slide.
        BasicUIAnimation fromViewer = mc.AddComponent<BasicUIAnimation>();
        // A second animator on the same screen object, under its own key, reusing the one link
        // QuizPanel added; either key therefore moves the same anchored x between the in value and
        // 1200.
        SceneKit.Set(fromViewer, "m_AnimatorKey", "quizFromViewer");
        SceneKit.Set(fromViewer, "links", new System.Collections.Generic.List<UIAnimationLink> { mc.GetComponent<UIAnimationLinkBase>() });
        // The selection screen stays active when it slides out: its sub-manager reads its prompt when the quiz unloads.
        GameObject select = QuizPanel("Selection Quiz", quizzes, "quizNoBG");
        SceneKit.Set(select.GetComponent<BasicUIAnimation>(), "m_KeepActive", true);
        GameObject results = QuizPanel("Quiz Results", quizzes, "quizResults");

        // Made with new and reached only through the manager's multiChoiceManager field, which is
        // set once its parts are filled in.
        MCQuizManager mcManager = new MCQuizManager();
        ToggleGroupOverride answers = SceneKit.UI<ToggleGroupOverride>("Answers", mc.transform);
        // With switch-off allowed, all four answers can be off at once, which is the state before
        // anything is chosen.
        answers.allowSwitchOff = true;
        ScrollRect scroll = SceneKit.UI<ScrollRect>("Question Scroll", answers.transform);
        scroll.content = SceneKit.UI<RectTransform>("Content", scroll.transform);
        scroll.gameObject.AddComponent<QuizScrollManager>();
        // Exactly four answer toggles; each gets its bold-text graphic and checkmark and joins the
        // Answers group.
        ToggleBase[] options = new ToggleBase[4];
        for (int i = 0; i < options.Length; i++)
        {
            options[i] = SceneKit.UI<ToggleBase>("Answer " + (i + 1), scroll.content);
            options[i].targetGraphic = SceneKit.UI<ToggleBoldText>("Text", options[i].transform);
            options[i].graphic = SceneKit.UI<Image>("Checkmark", options[i].transform);
            options[i].group = answers;
        }
        SceneKit.Set(mcManager, "options", options);
        SceneKit.Set(mcManager, "baseTextColor", Color.black);
        mcManager.questionScroll = scroll.gameObject;
        // Clips returns the same GameObject it got, so the Fade CanvasGroup is fetched back from
        // it after the two named clips are added.
        mcManager.fadeGroup = Clips(SceneKit.UI<CanvasGroup>("Fade", mc.transform).gameObject, "MultipleChoiceQuizScreenAnimation", "MCQuizScreenEnter").GetComponent<CanvasGroup>();
        // fadeGroup is already set here, so the ?? in SubQuiz keeps the Fade group instead of
        // adding a CanvasGroup to the whole MC panel; swapping these two steps would change which
        // group fades.
        SubQuiz(mcManager, mc.transform, manager, SceneKit.Text("Prompt", mc.transform), "SubmitButtonMoveUpMC", "SubmitButtonMoveDownMC");
        SceneKit.Set(manager, "title", SceneKit.Text("Title", mc.transform));
        SceneKit.Set(manager, "questionNum", SceneKit.Text("Question Number", mc.transform));
        SceneKit.Set(manager, "multiChoiceManager", mcManager);

        SelectQuizManager selectManager = new SelectQuizManager();
        // The prompt lives inside this region, and the region's Animation carries the reverse clip
        // the selection quiz plays.
        GameObject region = Clips(SceneKit.UI<Image>("Prompt Region", select.transform).gameObject, "PromptRegionReverseAnimation");
        VisibilityButtons visibility = SceneKit.UI<VisibilityButtons>("Visibility Buttons", select.transform);
        // The toolbar starts inactive; it is only stored on the selection manager here.
        visibility.gameObject.SetActive(false);
        SceneKit.Set(selectManager, "showFadeHideButtons", visibility);
        SceneKit.Set(selectManager, "panelSize", new Vector3(600, 100, 0));
        SceneKit.Set(selectManager, "animatePromptRegionModifier", 44f);
        // Three submit clips this time (fade in, fade out, move up), against two for the
        // multiple-choice screen; params passes them straight to Clips.
        SubQuiz(selectManager, select.transform, manager, SceneKit.UI<TextAdjustLocalizedWithOverrides>("Prompt", region.transform), "SubmitButtonFadeInDissection", "SubmitButtonFadeOutDissection", "SubmitButtonMoveUpDissection");
        // This must follow SubQuiz, which sets promptRegion to the prompt's own object; here it is
        // replaced by the enclosing region.
        selectManager.promptRegion = region;
        manager.selectionTitle = SceneKit.Text("Title", select.transform);
        SceneKit.Set(manager, "selectionQuizManager", selectManager);

        SceneKit.Set(manager, "completedTitle", SceneKit.Text("Title", results.transform));
        SceneKit.Set(manager, "resultsText", SceneKit.Text("Percent", results.transform));
        SceneKit.Set(manager, "resultsOutOfText", SceneKit.Text("Out Of", results.transform));
        SceneKit.Set(manager, "resultsNextQuizBtn", SceneKit.Button("Next Quiz", results.transform, "Next quiz"));
        SceneKit.Set(manager, "detailsContent", SceneKit.UI<VerticalLayoutGroup>("Details", results.transform).transform);
        // The per-question result row template, kept under the inactive prefab parent.
        SceneKit.Set(manager, "detailsPrefab", SceneKit.Text("Detail", quizPrefabs).gameObject);
        SceneKit.Set(manager, "detailsCorrectColor", new Color(0, 0.57f, 0.27f));
        SceneKit.Set(manager, "detailsIncorrectColor", new Color(0.78f, 0, 0));
        // Each of the three screens gets its own Back button, and all of them call the manager's
        // Exit.
        foreach (GameObject panel in new[] { mc, select, results })
            SceneKit.Button("Quiz Back", panel.transform, "Back").onClick.AddPersistentListener(manager, "Exit");

        // Order matters: BuildChecklist fills quizChecklistPanel and creates "Checklist Manager",
        // both of which JoinHome looks up.
        BuildChecklist();
        JoinHome();
        // Only registers the builder under "limb_quiz"; the scene objects are made when Host calls
        // it, not now.
        Host.RegisterScene("limb_quiz", BuildLimbQuizScene);
    }

    /// <summary>A quiz screen UIAnimator slides in and out by its key; coming home hides it (see JoinHome).</summary>
    static GameObject QuizPanel(string name, Transform parent, string key)
    {
        BasicUIAnimation panel = SceneKit.UI<BasicUIAnimation>(name, parent);
        SceneKit.Set(panel, "m_AnimatorKey", key);
        // The link sits on the panel itself and drives its RectTransform's anchored x: the in
        // value is a default ValueData, the out value 1200, so the screen slides sideways off the
        // canvas.
        UIAnimationLinkBase link = panel.gameObject.AddComponent<UIAnimationLinkBase>();
        SceneKit.Set(link, "targetComponentName", "RectTransform");
        SceneKit.Set(link, "attribute", "m_AnchoredPosition.x");
        SceneKit.Set(link, "inValue", new UIAnimationLink.ValueData());
        SceneKit.Set(link, "outValue", new UIAnimationLink.ValueData { value = 1200 });
        SceneKit.Set(panel, "links", new System.Collections.Generic.List<UIAnimationLink> { link });
        return panel.gameObject;
    }

    /// <summary>An Animation holding the named (empty) clips the scripts play.</summary>
    static GameObject Clips(GameObject go, params string[] names)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (string n in names)
            anim.AddClip(new AnimationClip(), n);
        return go;
    }

    /// <summary>The parts both quiz kinds share: prompt, feedback, submit button, reveal toggle and its message.</summary>
    static void SubQuiz(SubQuizManager sub, Transform panel, QuizManager manager, Text prompt, params string[] submitClips)
    {
        SceneKit.Set(sub, "prompt", prompt);
        // A default only: the selection quiz later replaces it with its larger prompt region.
        sub.promptRegion = prompt.gameObject;
        SceneKit.Set(sub, "feedbackText", SceneKit.Text("Feedback", panel));
        sub.altQuestionNum = SceneKit.Text("Alt Question Number", panel);
        // No label is passed; the button's text is the LocalizedText set as submitButtonText just
        // below.
        sub.submitButton = SceneKit.Button("Submit", panel);
        Clips(sub.submitButton.gameObject, submitClips);
        SceneKit.Set(sub, "submitButtonText", SceneKit.UI<LocalizedText>("Text", sub.submitButton.transform));
        ToggleBase reveal = SceneKit.Toggle<ToggleBase>("Show Answer", panel, "Show answer");
        // Show Answer goes to the QuizManager's ShowCorrect, not to the sub-manager, so both quiz
        // kinds share one reveal handler.
        reveal.onValueChanged.AddPersistentListener(manager, "ShowCorrect");
        SceneKit.Set(sub, "showAnswerButton", reveal);
        sub.OnShowAnswerText = SceneKit.Text("Answer Message", panel);
        // An existing fade group wins; only when none was set does the whole panel get a
        // CanvasGroup of its own.
        sub.fadeGroup = sub.fadeGroup ?? panel.gameObject.AddComponent<CanvasGroup>();
    }

    /// <summary>The checklist panel: title, total, the scroll of section headers and rows (prefabs), and its manager.</summary>
    static void BuildChecklist()
    {
        ChecklistContent checklist = SceneKit.UI<ChecklistContent>("Checklist Manager", gui.transform);
        // An empty key: the panel gets the same sideways slide as the quiz screens but is driven
        // through the home animator, which JoinHome hands it to.
        quizChecklistPanel = QuizPanel("Checklist Panel", checklist.transform, "");
        SceneKit.Set(checklist, "titleText", SceneKit.Text("Checklist Title", quizChecklistPanel.transform));
        SceneKit.Set(checklist, "completedPercentText", SceneKit.Text("Checklist Total", quizChecklistPanel.transform));
        ScrollRect scroll = SceneKit.UI<ScrollRect>("Checklist Scroll", quizChecklistPanel.transform);
        scroll.content = SceneKit.UI<VerticalLayoutGroup>("Rows", scroll.transform).GetComponent<RectTransform>();
        SceneKit.Set(checklist, "checklistScroll", scroll);
        SceneKit.Set(checklist, "searchElements", new Selectable[0]);
        // The colour is stored as a hex string, not a Color.
        SceneKit.Set(checklist, "m_BoldReplacementColor", "#9D0B3B");

        GameObject header = SceneKit.UI<RectTransform>("Section Header", quizPrefabs).gameObject;
        SceneKit.Text("Text", header.transform);
        SceneKit.Set(checklist, "headerPrefab", header);
        ToggleBase row = SceneKit.Toggle<ToggleBase>("Checklist Row", quizPrefabs);
        // Each row's ChecklistScrollElement targets the row's own Text.
        SceneKit.Set(row.gameObject.AddComponent<ChecklistScrollElement>(), "target", SceneKit.Text("Text", row.transform));
        SceneKit.Set(checklist, "checkPrefab", row.gameObject);
        Text link = SceneKit.Text("Link", quizPrefabs);
        link.gameObject.AddComponent<Button>();
        ChecklistScrollParameters links = new ChecklistScrollParameters();
        SceneKit.Set(links, "m_LinkPrefab", link.gameObject);
        SceneKit.Set(checklist, "childParams", links);
    }

    /// <summary>
    /// Written by BuildChecklist and read by JoinHome; JoinHome fails if it is still null.
    /// </summary>
    static GameObject quizChecklistPanel;

    /// <summary>
    /// Joins the quizzes and the checklist to the home screen: coming home hides the quiz screens, the home animator
    /// swaps its course list for the checklist panel, the Checklist list kind opens the checklist, and the unit toggles
    /// are the ones the checklist follows.
    /// </summary>
    static void JoinHome()
    {
        // The home screen must already exist; if Find returns null, the GetComponent on the next
        // line throws a NullReferenceException.
        Transform home = gui.transform.Find("Home");
        HomeScreenAnimator animator = home.GetComponent<HomeScreenAnimator>();
        ToggleBase checklistKind = home.Find("ListKinds/Checklist").GetComponent<ToggleBase>();
        home.Find("ListKinds/Quizzes").GetComponent<ToggleBase>().onValueChanged.AddPersistentListener(animator, "SetQuizState");
        UIAnimationEvent homeEvents = home.GetComponent<UIAnimationEvent>() ?? home.gameObject.AddComponent<UIAnimationEvent>();
        // Fires when the home screen starts entering: MC Quiz and Quiz Results are switched off,
        // while Selection Quiz is left out of the list, in step with its keep-active setting.
        UIAnimationEvent.Entry enter = new UIAnimationEvent.Entry { eventID = UIAnimationEvent.Type.EnterStart };
        foreach (string panel in new[] { "MC Quiz", "Quiz Results" })
            enter.callback.AddPersistentListener(gui.transform.Find("Quizzes/" + panel).gameObject, "SetActive", false);
        // Copies the existing entries and appends the new one, so earlier entries survive; a null
        // list counts as empty.
        homeEvents.delegates = new System.Collections.Generic.List<UIAnimationEvent.Entry>(homeEvents.delegates ?? new System.Collections.Generic.List<UIAnimationEvent.Entry>()) { enter };

        ChecklistContent content = gui.transform.Find("Checklist Manager").GetComponent<ChecklistContent>();
        // Moved under Home with worldPositionStays false, so it keeps its local layout; the
        // ChecklistContent stays where it was and still points at it.
        quizChecklistPanel.transform.SetParent(home, false);
        SceneKit.Set(animator, "checklist", quizChecklistPanel.GetComponent<BasicUIAnimation>());
        // The checklist follows the home screen's unit toggle group, not a group of its own.
        SceneKit.Set(content, "systemsToggleGroup", home.Find("UnitsBar/UnitsContent").GetComponent<ToggleGroupOverride>());
        // Both listeners fire on each change of the Checklist kind toggle, the animator's
        // SetCheckState first and then the content's OnSwitchToChecklist, in the order they were
        // added.
        checklistKind.onValueChanged.AddPersistentListener(animator, "SetCheckState");
        checklistKind.onValueChanged.AddPersistentListener(content, "OnSwitchToChecklist");
    }

    /// <summary>The selection quiz's scene: a thigh bone and a kneecap in front of the camera, under its root "Lower limb".</summary>
    static void BuildLimbQuizScene()
    {
        // One material shared by both bones.
        Material bone = Mat("Bone", new Color(0.9f, 0.85f, 0.7f));
        Transform limb = SceneKit.Obj("Lower limb#~000600").transform;
        // The two parts sit 2 units apart on x, at -1 and +1, with the femur 2.5 tall against the
        // kneecap's 0.5.
        Part("Femur#~femur", limb, new Vector3(-1, 0, 0), new Vector3(0.6f, 2.5f, 0.6f), bone);
        Part("Patella#~patella", limb, new Vector3(1, 0, 0), new Vector3(0.5f, 0.5f, 0.5f), bone);
    }
}
