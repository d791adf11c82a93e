/*
 * Drives the example scene's home screen and item viewers through GUI clicks, the back key, typing
 * and pointer input, and checks what each screen shows. SceneTest has already restarted the
 * program and built the scene. The helpers search only active GUI transforms, by object name or by
 * shown text, click through the host's event system, and then run frames so slides and loads can
 * finish. Rows reads the texts of the course rows, leaving out score texts, so the list compares
 * as plain strings. One test switches to a comma-decimal culture and rebuilds the scene, to check
 * that item data written with dot decimals is still read correctly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The home course list and opening each kind of item, in the example's scene, by the user's clicks.</summary>
public class HomeTests : SceneTest
{
    /// <summary>
    /// GetComponentsInChildren without includeInactive returns only active objects, so every lookup
    /// below ignores hidden screens.
    /// </summary>
    static IEnumerable<Transform> Active => Scene.gui.GetComponentsInChildren<Transform>();
    /// <summary>
    /// Takes the first match in hierarchy order, by name or by Text; it throws if nothing active
    /// matches.
    /// </summary>
    static GameObject Find(string nameOrText) => Active.First(t => t.name == nameOrText || t.GetComponent<Text>()?.text == nameOrText).gameObject;
    static T Find<T>(string name) where T : Component => Find(name).GetComponent<T>();
    /// <summary>
    /// The event system must accept the click; the frames then default to 40 so animations settle.
    /// </summary>
    static void Click(string nameOrText, int frames = 40)
    {
        Assert.True(EventSystem.HostClick(Find(nameOrText)));
        Host.RunFrames(frames);
    }
    /// <summary>The course row showing the item's name.</summary>
    static void Open(string item) => Click(Active.First(t => t.GetComponent<AssetsScrollElement>() && t.Find("Name").GetComponent<Text>().text == item).name);
    static string[] Rows => Find("AssetsContent").GetComponentsInChildren<Text>().Where(t => t.name != "Score").Select(t => t.text).ToArray();
    /// <summary>The back key; the first one closes the first-time tip when it shows.</summary>
    static void Back(int frames = 40)
    {
        // Escape is held down for one frame and released before the settling frames run.
        for (int i = Scene.onboarding.transform.Find("Panel").gameObject.activeSelf ? 2 : 1; i > 0; i--)
        {
            Input.SetKey(KeyCode.Escape, true);
            Host.RunFrame();
            Input.SetKey(KeyCode.Escape, false);
            Host.RunFrames(frames);
        }
    }
    static string Title => Find("Left Bar").transform.Find("Title").GetComponent<Text>().text;
    static string Description => Find("Description").GetComponentInChildren<Text>().text;
    /// <summary>
    /// Whether the registered part's renderer is enabled, that is, whether it is drawn.
    /// </summary>
    static bool Shown(string id) => ((GameObject)SystemLoader.instance.activeStructures[id]).GetComponent<Renderer>().enabled;

    [Fact]
    public void TheCourseListShowsHeadersAndRowsJumpsToUnitsAndSectionsAndRecyclesRows()
    {
        // The list opens on the skeletal unit, with only 7 row objects; the count is still 7 after
        // jumping elsewhere, because rows are reused.
        Assert.Equal(new[] { "Skeletal System", "Skull", "Skull", "Bones of the skull", "Lower limb", "Femur", "Knee joint" }, Rows);
        Assert.Equal(7, Find("AssetsContent").transform.childCount);
        // Eighty frames let the jump to the unit finish.
        Click("2. Cardiovascular System", 80);
        Assert.Equal(("Cardiovascular System", 0f), (Rows[0], Find<RectTransform>("SectionsBar").anchoredPosition.x)); // the last unit's jump holds
        Assert.Equal(new[] { "Heart", "Vessels", "Whole body" }, Find("SectionsContent").GetComponentsInChildren<Text>().Select(t => t.text));
        Click("Vessels");
        Assert.Contains("Major arteries", Rows);
        Assert.Equal(7, Find("AssetsContent").transform.childCount);
        // Choosing the first unit swaps the sections bar to that unit's sections.
        Click("1. Skeletal System");
        Assert.Equal(new[] { "Skull", "Lower limb" }, Find("SectionsContent").GetComponentsInChildren<Text>().Select(t => t.text));
        Open("Femur");
        Back();
        Assert.Equal((-300f, 0), (Find<RectTransform>("SectionsBar").anchoredPosition.x, Find("SectionsContent").transform.childCount)); // an item put it away
    }

    [Fact]
    public void SearchShowsMatchesOrNoResultsAndClearingReturnsToTheList()
    {
        // Typing filters the list, and the femur row comes first.
        Find<InputField>("SearchField").HostType("femur");
        Host.RunFrames(40);
        Assert.Equal("Femur", Rows.First());
        Find<InputField>("SearchField").HostType("zzz");
        Host.RunFrames(40);
        // A query with no match shows NoResults.
        Assert.True(Find("NoResults").activeInHierarchy);
        // Clearing the search hides NoResults and brings the skull rows back.
        Click("SearchClear");
        Assert.DoesNotContain(Active, t => t.name == "NoResults");
        Assert.Equal(new[] { "Skull", "Skull", "Bones of the skull", "Lower limb", "Femur", "Knee joint" }, Rows.Take(6));
    }

    [Fact]
    public void AStandardViewLoadsItsQuickViewPlaysLinksAndBackUnloads()
    {
        Open("Skull");
        Assert.Equal("Skull", Title);
        Assert.DoesNotContain(Active, t => t == AssetViewerManager.instance.imageView.transform || t.name == "MovieScreen"); // the other kinds' own
        // The Skull view shows 000100 but keeps @000500 hidden, and the main camera renders
        // MaleLayer.
        Assert.True(Shown("000100") && !Shown("@000500"));
        Assert.Equal(1 << LayerMask.NameToLayer("MaleLayer"), Main_VB.instance.mainCamera.cullingMask & (1 << LayerMask.NameToLayer("MaleLayer")));
        // A link toggles its part: the first click shows Mandible, the second hides it again.
        Click("Mandible");
        Assert.True(Shown("@000500"));
        Click("Mandible");
        Assert.False(Shown("@000500"));
        // Going home removes the view's link rows.
        Back();
        Assert.True(Find("Home").activeInHierarchy);
        Assert.Empty(Scene.viewer.transform.Find("Left Bar/Links").Cast<Transform>());
        Open("Skull");
        Back(2);
        Open("Skull"); // while the slide home still plays: the viewer stays on once both slides are over
        Assert.Contains(Active, t => t.name == "AnatomyViewerUI");
        Assert.DoesNotContain(Active, t => t.name == "Home");
    }

    [Fact]
    public void AnExternalModelViewLoadsTheModelScaledFromModelData()
    {
        Click("2. Cardiovascular System");
        Open("Heart");
        // The model is loaded under the object named component, and its scale of 0.5 comes from
        // the item's model data.
        Transform model = GameObject.Find("component").transform.Cast<Transform>().First(t => t.name.Contains("heart"));
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), model.localScale);
    }

    [Fact]
    public void AMovieShowsItsPosterAndATapLoadsItWithItsTitle()
    {
        Click("2. Cardiovascular System");
        Open("The heartbeat");
        // The poster sprite is set before the movie loads; tapping the screen hands the movie's ID
        // and title to the player.
        Assert.NotNull(Find<UnityEngine.UI.Image>("MovieScreen").sprite);
        Click("MovieScreen");
        Assert.Equal(("heartbeat", "The heartbeat"), (MoviePlayer.Instance.movie, MoviePlayer.Instance.title));
    }

    [Fact]
    public void AnIllustrationPlacesItsLabelsAndZoomsFullscreen()
    {
        Open("Bones of the skull");
        // An illustration has no label toggle and no slide arrows, which slideshows have.
        Assert.DoesNotContain(Active, t => t.name == "LabelsToggle" || t.name == "NextSlide");
        RectTransform mandible = Find<RectTransform>("Mandible");
        // Labels are placed from their data: Mandible is anchored at (0.7, 0.2) with its pivot at
        // the middle of its right edge.
        Assert.Equal((new Vector2(0.7f, 0.2f), new Vector2(1, 0.5f)), (mandible.anchorMin, mandible.pivot));
        AssetViewerManager viewer = AssetViewerManager.instance;
        Transform picture = viewer.imageView.transform;
        Vector2 home = ((RectTransform)picture).anchoredPosition;
        Click("Image");
        Assert.Equal((true, new Vector2(1024, 768)), (viewer.imageIsFullscreen, ((RectTransform)picture).sizeDelta)); // over the canvas
        // A wheel notch zooms the fullscreen picture.
        UserInput.Wheel(1);
        Assert.True(picture.localScale.x > 1);
        // Two quick taps make a double tap, which brings the zoom back to 1 once the frames have
        // run.
        for (int i = 0; i < 2; i++)
        {
            UserInput.Press(600, 300, 1);
            UserInput.Release(600, 300, 1);
        }
        Host.RunFrames(40);
        Assert.Equal(1f, picture.localScale.x, 2);
        // After a pause, a single tap leaves fullscreen and puts the picture back where it was.
        Host.RunFrames(20);
        UserInput.Click(600, 300);
        Host.RunFrames(40);
        Assert.False(viewer.imageIsFullscreen);
        Assert.Equal(home, ((RectTransform)picture).anchoredPosition);
        // The LeaveFullscreen button leaves fullscreen as well.
        Click("Image");
        Click("LeaveFullscreen");
        Assert.False(viewer.imageIsFullscreen);
    }

    [Fact]
    public void ASlideshowMovesBetweenSlidesByToggleButtonAndSwipeAndTogglesItsLabels()
    {
        Open("Knee joint");
        Transform toggles = Find("SlideToggles").transform;
        // Knee joint has two slides, one toggle each, and the description ends with the current
        // slide's caption.
        Assert.Equal(2, toggles.childCount);
        Assert.EndsWith("The right knee from the front.", Description);
        // The labels toggle hides the label texts, such as Patella.
        Click("LabelsToggle");
        Assert.DoesNotContain(Active, t => t.GetComponent<Text>()?.text == "Patella");
        // Clicking the second toggle goes to slide 2.
        Assert.True(EventSystem.HostClick(toggles.GetChild(1).gameObject));
        Host.RunFrames(40);
        Assert.EndsWith("The ligaments that hold the knee together.", Description);
        // PrevSlide goes back and turns the first toggle on.
        Click("PrevSlide");
        Assert.True(toggles.GetChild(0).GetComponent<ToggleBase>().isOn);
        // The first-time tip may be up at this point; it is closed so the swipe reaches the slide.
        if (Scene.onboarding.transform.Find("Panel").gameObject.activeSelf)
            Click("Next");
        // A 200-pixel drag to the right moves on to the second slide.
        UserInput.Press(500, 300, 1);
        UserInput.Move(700, 300, 3);
        UserInput.Release(700, 300, 40);
        Assert.True(toggles.GetChild(1).GetComponent<ToggleBase>().isOn);
    }

    [Fact]
    public void OnADeviceWithCommaDecimalsTheItemsReadTheirDotDecimalData()
    {
        // The German culture uses a comma as its decimal separator; the old culture is restored in
        // finally.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The constructor built the scene under the old culture, so the program is restarted
            // and the scene built again under the new one.
            AppState.Restart();
            Scene.Build();
            Host.RunFrames(3);
            Open("Bones of the skull");
            // Label anchors come out with the values written in the data, 0.7 and 0.2.
            Assert.Equal(new Vector2(0.7f, 0.2f), Find<RectTransform>("Mandible").anchorMin);
            Back();
            Open("Knee joint");
            Assert.Equal(new Vector2(0.3f, 0.6f), Find<RectTransform>("Patella").anchorMin);
            Back();
            Open("Femur");
            Click("OK");
            ObjectInspectionCamera cam = ObjectInspectionCamera.instance;
            // The bone view's y angle of 10 and pivot height of 0.8 are read from its data, and
            // Zoom In halves the distance.
            Assert.Equal(10f, cam.y);
            Assert.Equal(0.8f, cam.pivotPosition.y, 3);
            float distance = cam.distance;
            Click("Zoom In");
            Assert.Equal(distance / 2, cam.distance, 3);
            Back();
            Click("2. Cardiovascular System");
            Open("Heart");
            // The heart model's scale of 0.5 is also read correctly.
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), GameObject.Find("component").transform.Cast<Transform>().First(t => t.name.Contains("heart")).localScale);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ChangingTheLanguageReloadsTheListTheSectionsBarAndTheOpenItem()
    {
        // A language change while the cardiovascular unit shows relabels its rows and section
        // buttons within five frames.
        Click("2. Cardiovascular System");
        Localizer.SetLanguage("de");
        Host.RunFrames(5);
        Assert.Contains("Herz-Kreislauf-System", Rows);
        Assert.Equal(new[] { "Herz", "Gefäße", "Ganzer Körper" }, Find("SectionsContent").GetComponentsInChildren<Text>().Select(t => t.text));
        Open("Herz");
        // The open view's link is renamed too; a link clicked before the change keeps its toggle
        // on after it, and the title follows the language.
        Assert.Equal("Linke Herzkammer", Find<Text>("Link(Clone)").text);
        Click("Linke Herzkammer");
        Localizer.SetLanguage("en");
        Host.RunFrames(5);
        Assert.Equal(("Heart", "Left ventricle"), (Title, Find<Text>("Link(Clone)").text));
        Assert.True(Find<ToggleBase>("Link(Clone)").isOn);
    }

    [Fact]
    public void TheViewerGoesToPreviousAndNextItemsAndShowsTheSectionCompletePanel()
    {
        Open("Skull");
        // The course's first item has no previous item.
        Assert.False(Find<Button>("PrevButton").interactable);
        // Next from Skull opens the illustration in the image viewer, which replaces the anatomy
        // viewer.
        Click("NextButton");
        Assert.Equal("Bones of the skull", Title);
        Assert.True(Find("ImageViewerUI").activeSelf);
        Assert.DoesNotContain(Active, t => t.name == "AnatomyViewerUI");
        Click("PrevButton");
        Assert.Equal("Skull", Title);
        // Next from the section's last item shows the completion panel with its quiz and checklist
        // buttons, with no animation running and the GUI accepting input.
        Click("NextButton");
        Click("NextButton");
        Assert.True(Find("SectionComplete").activeSelf && Find("ToQuiz").activeSelf && Find("ToChecklist").activeSelf);
        Assert.False(UIAnimator.instance.isAnimating);
        Assert.True(GUIMisc.interactable);
    }

    [Fact]
    public void ABoneViewLoadsItsBoneListsKeyLandmarksNamesTheBoneAndOpensAgainFromHome()
    {
        Open("Femur");
        // Opening Femur shows femur_shaft, lists landmark links starting with Head, and puts femur
        // as the landmark box title.
        Assert.True(Shown("femur_shaft"));
        Assert.Equal("Head", Find<Text>("Link(Clone)").text);
        Assert.Equal("femur", Find("Landmark Box Content").transform.Find("Title").GetComponent<Text>().text);
        // Opening the item again from home builds the same link list.
        Back();
        Open("Femur");
        Assert.Equal("Head", Find<Text>("Link(Clone)").text);
    }

    [Fact]
    public void ALandmarkLinkSelectsTheLandmarkZoomsTheCameraToItAndNamesItInTheLandmarkBox()
    {
        Open("Femur");
        // The Head link names the landmark, sets the camera angles to (10, 20), and brings the
        // camera closer than before.
        float far = ObjectInspectionCamera.instance.distance;
        Click("Head");
        Assert.Equal("Head", Find("Landmark Box Content").transform.Find("Title").GetComponent<Text>().text);
        Assert.Equal((10f, 20f), (ObjectInspectionCamera.instance.x, ObjectInspectionCamera.instance.y));
        Assert.True(ObjectInspectionCamera.instance.distance < far);
        // the split femur's centre (its shaft's; the empty pivot adds nothing), raised by the landmark's yMod
        Assert.True(Vector3.Distance(new Vector3(0, 0.9f, 0), ObjectInspectionCamera.instance.pivotPosition) < 0.001f);
        // Each landmark sets its own angles.
        Click("Neck");
        Assert.Equal("Neck", Find("Landmark Box Content").transform.Find("Title").GetComponent<Text>().text);
        Assert.Equal((-20f, 10f), (ObjectInspectionCamera.instance.x, ObjectInspectionCamera.instance.y));
    }

    [Fact]
    public void BackHomeAfterSteppingIntoAnEarlierUnitTheListHighlightsThatUnit()
    {
        // From Heart, two steps back cross into the skeletal unit's Femur; going home then
        // highlights that unit and lists its rows.
        Click("2. Cardiovascular System");
        Open("Heart");
        Click("PrevButton");
        Click("PrevButton");
        Assert.Equal("Femur", Title);
        Back();
        Assert.True(Find("1. Skeletal System").GetComponentInParent<ToggleBase>().isOn);
        Assert.Contains("Femur", Rows);
    }
}
