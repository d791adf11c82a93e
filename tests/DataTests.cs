/*
 * Checks the program's data code on its own, without building the scene: string lookup and
 * language switching in Localizer, the indexes DataLoader builds over the shipped course file, and
 * the timeline strings HistoryManager writes from selection and visibility, read back through
 * TimelineManagerFunctions. Each test starts from AppState.Restart. Tests that switch language set
 * English back in a finally block, because the language and its listeners are statics shared with
 * other tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetList;
using UnityEngine;
using Xunit;

/// <summary>Localizer lookups, DataLoader's indexes on the shipped course file, and HistoryManager's timeline strings
/// replayed through TimelineManagerFunctions.</summary>
public class DataTests
{
    /// <summary>A fresh engine whose PlayerPrefs live in a folder of this test run, in the given language.</summary>
    static void ResetIn(string language)
    {
        // Restart clears the stored language, so SetLanguage has to follow it.
        AppState.Restart();
        Localizer.SetLanguage(language);
    }

    [Fact]
    public void LocalizerGivesTheCurrentLanguageAndTheKeyWhenMissing()
    {
        ResetIn("en");
        var calls = new List<string>();
        UnityEngine.Events.UnityAction plain = () => calls.Add("plain:" + Localizer.Get("yes"));
        UnityEngine.Events.UnityAction late = () => calls.Add("late");
        UnityEngine.Events.UnityAction early = () => calls.Add("early");
        try
        {
            Assert.Equal("Yes", Localizer.Get("yes"));
            // A key with no string comes back unchanged.
            Assert.Equal("no_such_key", Localizer.Get("no_such_key"));
            Assert.Equal("Question 2 of 5", Localizer.Format("quiz_question_num", 2, 5));
            string[] keys = { "cancel", "zzz" };
            // MultiSet translates the array in place, leaving keys that have no string as they
            // are.
            Localizer.MultiSet(keys);
            Assert.Equal(new[] { "Cancel", "zzz" }, keys);

            // On a change, plain listeners run before after-listeners, and an after-listener added
            // with false goes ahead of the one added earlier, giving plain, early, late; the plain
            // listener already sees the new language's string.
            Localizer.AddListenerAfter(late);
            Localizer.AddListener(plain);
            Localizer.AddListenerAfter(early, false);
            Localizer.SetLanguage("de");
            Assert.Equal(new[] { "plain:Ja", "early", "late" }, calls);
            Assert.Equal("Frage 2 von 5", Localizer.Format("quiz_question_num", 2, 5));
            // The chosen language is stored in PlayerPrefs.
            Assert.Equal("de", PlayerPrefs.GetString("language"));

            Localizer.SetLanguage("ja"); // no strings in this language: keys come back
            Assert.Equal("yes", Localizer.Get("yes"));
            // A language with no strings also switches style formatting off.
            Assert.False(Localizer.allowStyleFormatting);
        }
        finally
        {
            // The listeners are removed and English restored so that a failure here does not carry
            // into other tests that share these statics.
            Localizer.RemoveListener(plain);
            Localizer.RemoveListenerAfter(late);
            Localizer.RemoveListenerAfter(early);
            Localizer.SetLanguage("en");
        }
    }

    [Fact]
    public void DataLoaderIndexesSystemsSectionsAndItemsOfTheCourse()
    {
        ResetIn("en");
        // A DataLoader of the test's own, apart from the singleton, indexes the course file.
        var data = new DataLoader();
        List<AssetListObject> course = data.GetTopics(DataLoader.Orderings.Course);
        List<AssetListObject> quizzes = data.GetTopics(DataLoader.Orderings.Quiz);
        Assert.Equal(2, data.systemCount);
        Assert.Equal(5, data.sectionCount);
        Assert.Equal(16, course.Count); // 2 system and 5 section headers, 9 chapters
        Assert.Equal(11, quizzes.Count); // the same headers, 4 quizzes

        // GetSystem and GetSection give the list index of a header in the chosen ordering; system
        // 1, the second, is at 7 in the course list but 6 in the quiz list, since fewer quizzes
        // than chapters come before it.
        Assert.Equal(7, data.GetSystem(DataLoader.Orderings.Course, 1));
        Assert.Equal(6, data.GetSystem(DataLoader.Orderings.Quiz, 1));
        Assert.Equal(11, data.GetSection(DataLoader.Orderings.Course, 3));
        Assert.Equal(9, data.GetSection(DataLoader.Orderings.Quiz, 3));
        Assert.Equal(2, data.GetSectionMap(1));
        // System 1's section headers, in course order.
        Assert.Equal(new[] { "Heart", "Vessels", "Whole body" }, data.GetSectionHeadersForSystem(1).Select(h => h.name));

        // Chapters come back as their own subclass, and index is their place in the course list.
        var femur = data.GetAssetByID<Chapter>(DataLoader.Orderings.Course, "femur");
        Assert.IsType<BoneView>(femur);
        Assert.Same(femur, course[femur.index]);
        Assert.Equal("1.3", femur.numberID); // system 1, third chapter of the system
        Assert.True(femur.firstInSection);
        Assert.Equal(-2, femur.lastInSection); // not the section's end
        var limbQuiz = data.GetAssetByID<Quiz>(DataLoader.Orderings.Quiz, "q_limb");
        Assert.IsType<SelectionQuiz>(limbQuiz);
        Assert.Equal("1.2", limbQuiz.numberID); // quizzes are counted on their own
        // A chapter's lastInSection holds the quiz-list index of its section's last quiz when the
        // chapter ends a section that has quizzes, -1 when the section has none and -2 otherwise.
        var lastQuiz = data.GetAssetByID<Quiz>(DataLoader.Orderings.Quiz, "q_limb_mc");
        Assert.Equal(lastQuiz.index, data.GetAssetByID<Chapter>(DataLoader.Orderings.Course, "knee").lastInSection); // the section's last quiz
        Assert.Equal(-1, data.GetAssetByID<Chapter>(DataLoader.Orderings.Course, "arteries").lastInSection); // no quiz
        // lastInSystem marks only the system's final quiz.
        Assert.True(lastQuiz.lastInSystem);
        Assert.False(limbQuiz.lastInSystem);

        try
        {
            // After SetLanguage the same chapter, the system header and SystemsPopulator's names
            // already read in German, with no new DataLoader.
            Localizer.SetLanguage("de");
            Assert.Equal("Oberschenkelknochen", femur.name);
            Assert.Equal("Herz-Kreislauf-System", data.GetSystemHeader(1).name);
            Assert.Equal("Herz-Kreislauf-System", SystemsPopulator.names[1]);
        }
        finally
        {
            Localizer.SetLanguage("en");
        }
    }

    [Fact]
    public void HistorySnapshotReplaysThroughTheTimeline()
    {
        // Builds a minimal scene by hand: SelectedLayer as layer 8, the transObject tag, GUI, GUI
        // Camera and Main Camera by name, and a rig carrying the components the timeline code
        // uses.
        AppState.Restart();
        Host.RegisterLayer("SelectedLayer", 8);
        Host.RegisterTag("transObject");
        var body = new GameObject("Body");
        foreach (string name in new[] { "GUI", "GUI Camera", "Main Camera" })
            new GameObject(name);
        var rig = new GameObject("rig");
        rig.AddComponent<Main_VB>();
        var cam = rig.AddComponent<ObjectInspectionCamera>();
        rig.AddComponent<CameraFunctions>();
        var loader = rig.AddComponent<SystemLoader>();
        var selection = rig.AddComponent<SelectionFunctions>();
        var timeline = rig.AddComponent<TimelineManagerFunctions>();

        // Registered as SystemLoader does it: by the ID after the first '~', renderers in allRenderers.
        GameObject Part(string name, Transform parent, bool withRenderer = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            if (withRenderer)
                go.AddComponent<MeshRenderer>();
            if (name.Contains("~"))
                loader.activeStructures.Add(UtilityFunctions.GetIDWithChecking(name), withRenderer ? new BodyStructureWithRenderer(go) : new BodyStructure(go));
            return go;
        }
        // Leg groups four bones and has no renderer; Helper has a renderer but no '~', so it gets
        // no ID.
        GameObject leg = Part("Leg#grp~000050", body.transform, false);
        GameObject femur = Part("Femur#bone~000100", leg.transform);
        GameObject tibia = Part("Tibia#bone~000200", leg.transform);
        GameObject fibula = Part("Fibula#bone~000300", leg.transform);
        GameObject patella = Part("Patella#bone~000400", leg.transform);
        Part("Helper", body.transform);
        // Fibula is tagged as transparent, Patella's renderer is off, and Femur sits on
        // SelectedLayer.
        fibula.tag = "transObject";
        patella.GetComponent<Renderer>().enabled = false;
        femur.layer = 8;
        selection.selectedObjects.AddRange(new[] { leg, femur, leg }); // femur is inside the selected leg
        // All the body's renderers go into SystemLoader's private renderer list.
        var renderers = (ReplacementList<Renderer>)typeof(SystemLoader).GetField("allRenderers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader);
        renderers.AddRange(body.GetComponentsInChildren<Renderer>());

        // Each brace names one object with a letter for its state: visible parts get e, the
        // transObject Fibula t, and the selected Leg s, listed once and after the parts; hidden
        // Patella and ID-less Helper are left out.
        Assert.Equal("{0|0|e|Femur#bone~000100}{0|0|e|Tibia#bone~000200}{0|0|t|Fibula#bone~000300}{0|0|s|Leg#grp~000050}",
            HistoryManager.GenerateTimeline(false));
        // The transparent variant differs only in Tibia, written as t instead of e.
        Assert.Equal("{0|0|e|Femur#bone~000100}{0|0|t|Tibia#bone~000200}{0|0|t|Fibula#bone~000300}{0|0|s|Leg#grp~000050}",
            HistoryManager.GenerateTransTimeline(false));

        cam.pivotPosition = new Vector3(1, 2, 3);
        cam.x = 10;
        cam.y = 20;
        cam.distance = 5;
        // The string made with true is read back as one keyframe: e becomes visibility 4, t
        // visibility 1, and s selected 1 with visibility -1.
        timeline.PrepTimeline(HistoryManager.GenerateTimeline(true));
        KeyframeObject frame = timeline.keyframes.Single();
        Assert.Equal(new[] { (femur, 4, 0), (tibia, 4, 0), (fibula, 1, 0), (leg, -1, 1) },
            frame.actions.Select(a => (a.obj, a.visibility, a.selected)));

        cam.pivotPosition = Vector3.zero;
        cam.x = cam.y = cam.distance = 0;
        // With play on, running keyframe 0's camera step restores the pivot, angles and distance
        // that were saved before the camera was zeroed.
        timeline.timelinePlay = true;
        timeline.ExecuteKeyframeCamera(0);
        Assert.Equal(new Vector3(1, 2, 3), cam.pivotPosition);
        Assert.Equal(new[] { 10f, 20f }, new[] { cam.x, cam.y });
        Assert.Equal(5, cam.distance, 3);
    }
}
