/*
 * End-to-end tests of the quizzes and the checklist, driven through the example scene by clicks on
 * named objects or visible texts. Each test instance uses a new preferences path and captures
 * Host.log. Dispose fails the test on any logged Exception or Error line. The last test instead
 * drives the quiz data's XML loading and the percentage helper directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The quizzes and the checklist, in the example's scene, driven by the user's clicks.</summary>
public class QuizTests : IDisposable
{
    readonly List<string> log = new List<string>();
    /// <summary>
    /// A new path per instance, so saved scores and ticks start empty in each test.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "quiz-tests-" + Guid.NewGuid());

    public QuizTests()
    {
        Start();
    }

    void Start()
    {
        // The texts below are the English ones, whatever language an earlier run saved.
        if (Localizer.currentLanguage != "en")
            Localizer.SetLanguage("en");
        AppState.Restart(prefs);
        // Start subscribes each time it runs, so a second call needs the earlier handler removed
        // first.
        Host.log += log.Add;
        Scene.Build();
        Host.RunFrames(3);
    }

    public void Dispose()
    {
        Host.log -= log.Add;
        Assert.DoesNotContain(log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }

    /// <summary>The first active object with this name or showing this text, as the example's "ui" command finds it.</summary>
    static GameObject Find(string name) => Host.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>())
        .FirstOrDefault(t => t.name == name || t.GetComponent<Text>()?.text.Trim(' ', ',') == name)?.gameObject;

    static void Click(string name)
    {
        Assert.True(EventSystem.HostClick(Find(name)), name);
        Host.RunFrames(40);
    }

    static string Text(string path) => Scene.gui.transform.Find(path).GetComponent<Text>().text;
    static bool Active(string path) => Scene.gui.transform.Find(path).gameObject.activeInHierarchy;
    /// <summary>
    /// The answer's colour is read from its toggle's target graphic.
    /// </summary>
    static Color Colour(string answer) => Find(answer).GetComponent<ToggleBase>().targetGraphic.color;

    [Fact]
    public void TheSectionCompletePanelOpensTheSectionsQuizFromTheViewer()
    {
        Click("Bones of the skull");
        Click("NextButton");
        Click("ToQuiz");
        Assert.True(Active("Quizzes/MC Quiz") && !Scene.viewer.activeSelf);
        Assert.Equal(("Skull quiz", "Which bone forms the lower jaw?"), (Text("Quizzes/MC Quiz/Title"), Text("Quizzes/MC Quiz/Prompt")));
        Click("Quiz Back");
        Assert.True(Active("Home") && !Active("Quizzes/MC Quiz"));
    }

    [Fact]
    public void AMultipleChoiceQuizFromTheListScoresShowsResultsSavesTheScoreAndGoesOn()
    {
        Click("Quizzes");
        Click("Skull quiz");
        Assert.Equal("Which bone forms the lower jaw?", Text("Quizzes/MC Quiz/Prompt"));
        Assert.Equal("Mandible", Find("Answer 2").GetComponentInChildren<Text>().text);
        Click("Answer 2");
        Click("Submit");
        // Answer 2 is the right one, so it turns the correct colour and Show Answer stays hidden.
        Assert.Equal(QuizManager.instance.correctColor, Colour("Answer 2"));
        Assert.False(Active("Quizzes/MC Quiz/Show Answer"));
        // A second Submit after a checked answer moves on to the next question.
        Click("Submit");
        Assert.Equal("Question 2 of 2", Text("Quizzes/MC Quiz/Question Number"));
        Click("Answer 2");
        Click("Submit");
        Assert.Equal(QuizManager.instance.incorrectColor, Colour("Answer 2"));
        // Show Answer selects the right answer, answer 1, and colours it as correct.
        Click("Show Answer");
        Assert.True(Find("Answer 1").GetComponent<ToggleBase>().isOn);
        Assert.Equal(QuizManager.instance.correctColor, Colour("Answer 1"));
        Click("Submit");
        // 1 of 2 right gives 50%. Details has one child per question.
        Assert.Equal(("50%", "(1/2 correct)"), (Text("Quizzes/Quiz Results/Percent"), Text("Quizzes/Quiz Results/Out Of")));
        Assert.Equal(2, Scene.gui.transform.Find("Quizzes/Quiz Results/Details").childCount);
        // The number of correct answers, 1, is stored in the preferences under the quiz's key.
        Assert.Equal(1, PlayerPrefs.GetInt("_quiz_scores_q_skull"));
        Click("Next Quiz");
        Assert.Equal("Find the bones", Text("Quizzes/Selection Quiz/Title"));
        Click("Quiz Back");
        Assert.True(Active("Home") && !Active("Quizzes/Quiz Results"));
        Assert.Equal("1/2\n(50%)", Find("Skull quiz").transform.parent.Find("Score").GetComponent<Text>().text);
    }

    [Fact]
    public void ASelectionQuizLoadsItsSceneChecksThePickedStructureAndRevealsTheAnswer()
    {
        Click("Femur"); // a bone view first, with its own way of picking
        UserInput.Key(KeyCode.Escape);
        Host.RunFrames(40);
        Click("Quizzes");
        Click("Find the bones");
        Assert.Equal("limb_quiz", SystemLoader.instance.currExtraScene);
        // The femur's renderer centre is projected to screen space, so the click lands on it in
        // the quiz scene.
        Vector3 femur = Main_VB.instance.mainCamera.WorldToScreenPoint(Find("Femur#~femur").GetComponent<Renderer>().bounds.center);
        UserInput.Click(femur.x, femur.y);
        Click("Submit");
        Assert.Equal("Correct!", Text("Quizzes/Selection Quiz/Feedback"));
        Click("Submit");
        // The second question's answer is not the femur, so the same pick is marked wrong and Show
        // Answer selects the patella.
        UserInput.Click(femur.x, femur.y);
        Click("Submit");
        Assert.Equal("Incorrect", Text("Quizzes/Selection Quiz/Feedback"));
        Click("Show Answer");
        Assert.Equal(new[] { "Patella#~patella" }, SelectionFunctions.instance.selectedObjects.Select(o => o.name));
        Click("Submit");
        Assert.Equal("50%", Text("Quizzes/Quiz Results/Percent"));
        Click("Quiz Back");
        // Leaving the quiz unloads its scene, so the femur can no longer be found.
        Assert.Null(Find("Femur#~femur"));
        Assert.Equal("1/2\n(50%)", Find("Find the bones").transform.parent.Find("Score").GetComponent<Text>().text);
    }

    [Fact]
    public void TheChecklistShowsTheUnitsRowsKeepsTicksOverARestartAndFollowsTheUnit()
    {
        Click("Checklist");
        Assert.Equal("Skeletal System checklist", Text("Home/Checklist Panel/Checklist Title"));
        // The rows list each unit with its percentage, then each item's text and its number.
        Assert.Equal(new[] { "Skull (0%)", "Name the main bones of the skull.", "1.1", "1.2", "Lower limb (0%)", "Find the head and neck of the femur.", "1.3", "Describe the parts of the knee joint.", "1.4" },
            Scene.gui.transform.Find("Home/Checklist Panel/Checklist Scroll/Rows").GetComponentsInChildren<Text>().Select(t => t.text.Trim(' ', ',')));
        Click("Describe the parts of the knee joint.");
        // One of the unit's two items is ticked, which is 50%. Overall it is 1 of 3, which rounds
        // to 33%.
        Assert.Equal("Lower limb (50%)", Find("Lower limb (50%)").GetComponent<Text>().text);
        Assert.Equal("1 of 3 checked (33%)", Text("Home/Checklist Panel/Checklist Total"));
        Assert.Equal(1, PlayerPrefs.GetInt("_checkist_state_v1_skel_3"));

        // Removed here because the Start below subscribes again.
        Host.log -= log.Add;
        Start();
        Click("Checklist");
        Assert.Equal("1 of 3 checked (33%)", Text("Home/Checklist Panel/Checklist Total"));
        Assert.True(Find("Describe the parts of the knee joint.").GetComponentInParent<ToggleBase>().isOn);
        Click("2. Cardiovascular System");
        // Clicking another unit switches the title and the total to that unit's items.
        Assert.Equal(("Cardiovascular System checklist", "0 of 2 checked (0%)"), (Text("Home/Checklist Panel/Checklist Title"), Text("Home/Checklist Panel/Checklist Total")));
        Assert.NotNull(Find("2.3"));
    }

    [Fact]
    public void QuizXmlGivesPromptsAnswersAndTheIndexOfTheMarkedAnswer()
    {
        var data = new AssetList.MCQuiz.QuizData();
        var reader = new XmlTextReader(new StringReader("<quiz><question><prompt>Q1</prompt><a>A</a><a>B</a><a correct=\"1\">C</a></question><question><prompt>Q2</prompt><a>D</a><a>E</a></question></quiz>"));
        // Moves the reader to the first question element, which LoadQuestion expects to start
        // from.
        while (reader.Read() && reader.Name != "question") { }
        data.LoadQuestion(reader);
        // The first call leaves the reader where the second question can be read.
        data.LoadQuestion(reader);
        Assert.Equal(new[] { "Q1", "Q2" }, data.questions.Select(q => q.prompt));
        Assert.Equal(new[] { "A", "B", "C" }, data.questions[0].answers);
        // The marked C is at index 2, and a question with no marked answer gets 0.
        Assert.Equal(new[] { 2, 0 }, data.questions.Select(q => ((AssetList.MCQuiz.Question)q).correct));
        // 2 of 3 is 66.67, which rounds to 67, and 1 of 3 is 33.33, which gives 33.
        Assert.Equal((67, 33), (UtilityFunctions.PercentToInt(2, 3), UtilityFunctions.PercentToInt(1, 3)));
    }
}
