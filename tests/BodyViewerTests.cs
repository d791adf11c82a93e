/*
 * Drives the example scene through simulated mouse, touch, wheel and scripted camera input, and
 * checks how the body viewer responds: which parts are selected (seen through their layer), where
 * the orbit camera points and how far away it is, and which body's layer the camera and its light
 * render. Each test inherits SceneTest's construction, so the program is restarted and the scene
 * built and run three frames before the test body. SceneTest's Dispose then fails the test if
 * anything logged an exception or error. The helpers look parts up by registered ID and project a
 * part's bounds centre to the screen, so clicks land on the part wherever the camera has put it.
 * The assembly attribute runs tests one at a time, since they share engine and program statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start and the body viewer, in the example's scene, driven by the user's input.</summary>
public class BodyViewerTests : SceneTest
{
    static ObjectInspectionCamera Cam => ObjectInspectionCamera.instance;
    /// <summary>
    /// Looks a part up by the exact key it was registered under, a leading '@' included.
    /// </summary>
    static GameObject Part(string id) => (GameObject)SystemLoader.instance.activeStructures[id];
    /// <summary>
    /// Screen point of the centre of the part's renderer bounds, seen by the main camera; its x and
    /// y are fed to UserInput so a click hits that part.
    /// </summary>
    static Vector3 At(string id) => Main_VB.instance.mainCamera.WorldToScreenPoint(Part(id).GetComponent<Renderer>().bounds.center);
    static int Layer(string name) => LayerMask.NameToLayer(name);

    [Fact]
    public void StartLoadsTheAnatomyAndBringsUpTheHomeScreen()
    {
        // Loading has finished and the GUI accepts input once the constructor's three frames have
        // run.
        Assert.True(SystemLoader.instance.isLoadComplete && GUIMisc.interactable);
        Assert.True(Scene.gui.transform.Find("Home").gameObject.activeInHierarchy);
        // Each pair is a registered ID and the layer its part should be on: ordinary parts on
        // Default, the female-only and male-only parts on their own layers.
        foreach ((string id, string layer) in new[] { ("000100", "Default"), ("@000500", "Default"), ("000201", "Default"), ("000202", "Default"), ("000300", "FemaleLayer"), ("000400", "MaleLayer") })
        {
            Assert.Equal((Layer(layer), "secretObject"), (Part(id).layer, Part(id).tag));
            // The part's colour from its _SecretColor property must map back, through
            // ColorManager.ToKey, to this very part in the colour manager.
            Color key = SystemLoader.instance.ActiveStructuresR(id).secretColor.GetColor("_SecretColor");
            Assert.Same(Part(id), (GameObject)SystemLoader.instance.colorManager[ColorManager.ToKey(key)]);
        }
    }

    [Fact]
    public void RegistrationKeysByTheIDWithAtMarkAndLayersBySexFlag()
    {
        // The part whose name carries '@' is keyed with the '@' kept, and not also under the bare
        // number.
        Assert.True(SystemLoader.instance.activeStructures.ContainsKey("@000500") && !SystemLoader.instance.activeStructures.ContainsKey("000500"));
        Assert.IsNotType<BodyStructureWithRenderer>(SystemLoader.instance.activeStructures["000200"]);
        // The layer follows the text between '#' and '~', whatever its letter case; VeinFemale
        // also contains "male", so the female check must win over the male one. Any other text
        // gives Default.
        Assert.Equal(Layer("FemaleLayer"), SystemLoader.GetLayerForObj("Vein#VeinFemale~9"));
        Assert.Equal(Layer("MaleLayer"), SystemLoader.GetLayerForObj("Vein#veinmale~9"));
        Assert.Equal(Layer("Default"), SystemLoader.GetLayerForObj("Vein#vein~9"));
    }

    [Fact]
    public void AClickSelectsAPartASecondDeselectsItAndEmptySpaceDeselectsAll()
    {
        OpenBody();
        var ids = new List<string>();
        var states = new List<bool>();
        // Records every selection event: the ID selected, and whether each event was a select
        // (true) or a deselect (false).
        SelectionFunctions.instance.onSelectWithID.AddListener(ids.Add);
        SelectionFunctions.instance.onSelectOrDeselect.AddListener(states.Add);
        Vector3 p = At("000100");
        UserInput.Click(p.x, p.y);
        // Selection shows as the part moving to SelectedLayer; a second click on the same part
        // puts it back on Default.
        Assert.Equal(Layer("SelectedLayer"), Part("000100").layer);
        UserInput.Click(p.x, p.y);
        Assert.Equal(Layer("Default"), Part("000100").layer);
        Assert.Equal("000100", ids[0]);
        Assert.Equal(new[] { true, false }, states);
        p = At("000201");
        UserInput.Click(p.x, p.y);
        // A click at (10, 10), which hits no part, clears the whole selection, 000201 included.
        UserInput.Click(10, 10);
        Assert.Empty(SelectionFunctions.instance.selectedObjects);
        Assert.Equal(Layer("Default"), Part("000201").layer);
    }

    [Fact]
    public void ALeftDragOrbitsARightDragOrPanModePansTheWheelZoomsAndNoneSelects()
    {
        OpenBody();
        Vector3 p = At("000100");
        // A 100-pixel left drag that starts on a part orbits rather than selects, turning the
        // orbit angle x to 30.
        UserInput.Press(p.x, p.y);
        UserInput.Move(p.x + 100, p.y);
        UserInput.Release(p.x + 100, p.y);
        Assert.Equal(30f, Cam.x, 3);
        // A right drag of 100 pixels to the right moves the body along the camera's right axis
        // instead of turning it.
        UserInput.RightDrag(500, 400, 600, 400);
        Transform body = Main_VB.instance.fullBody.transform;
        Assert.True(Vector3.Dot(body.position, Cam.transform.right) > 0.1f);
        // In pan mode a left drag pans too: x stays at 30, and dragging down 100 pixels moves the
        // body against the camera's up direction.
        Main_VB.instance.TogglePan(true);
        Vector3 before = body.position;
        UserInput.Press(500, 400);
        UserInput.Move(500, 300);
        UserInput.Release(500, 300);
        Assert.Equal(30f, Cam.x, 3);
        Assert.True(Vector3.Dot(body.position - before, Cam.transform.rotation * Vector3.up) < -0.1f);
        // With touch input on, a one-finger drag in pan mode also pans; moving left moves the body
        // against the camera's right axis.
        UserInput.touch = true;
        before = body.position;
        UserInput.Press(400, 300);
        UserInput.Move(300, 300);
        UserInput.Release(300, 300);
        UserInput.touch = false;
        Assert.True(Vector3.Dot(body.position - before, Cam.transform.right) < -0.1f);
        before = body.position;
        // A move with no button held changes nothing.
        UserInput.Move(700, 500);
        Assert.Equal(before, body.position);
        // After two frames this scripted move has brought the panned body back to the origin.
        CameraFunctions.instance.CameraMove("0,0,10,0");
        Host.RunFrames(2);
        Assert.Equal(Vector3.zero, body.position);
        Main_VB.instance.TogglePan(false);
        // After an instant jump, one wheel notch is expected to leave the distance at 9.
        CameraFunctions.instance.CameraMove("30,0,10,0", true);
        UserInput.Wheel(1);
        Assert.Equal(9f, Cam.distance, 3);
        // None of these drags left anything selected, although the first one started on a part.
        Assert.Empty(SelectionFunctions.instance.selectedObjects);
    }

    [Fact]
    public void ADoubleClickSelectsThePartAndTheCameraStepsToFrameIt()
    {
        OpenBody();
        Vector3 p = At("000100");
        // With the third arguments given here, the two clicks count as one double click; the next
        // test uses 22 and 30 and gets two single clicks.
        UserInput.Press(p.x, p.y, 1);
        UserInput.Release(p.x, p.y, 2);
        UserInput.Press(p.x, p.y, 1);
        UserInput.Release(p.x, p.y, 10);
        // Straight after the double click the camera is still animating, with the distance
        // somewhere between 2 and 9.9.
        Assert.True(CameraFunctions.instance.animating);
        Assert.InRange(Cam.distance, 2f, 9.9f);
        Host.RunFrames(30);
        Assert.False(CameraFunctions.instance.animating);
        // Thirty frames later the step has ended: the pivot is on the part's bounds centre, the
        // part is selected and the distance is 10/6.
        Assert.Equal((Part("000100").GetComponent<Renderer>().bounds.center, Layer("SelectedLayer")), (Cam.pivotPosition, Part("000100").layer));
        Assert.Equal(10f / 6, Cam.distance, 3);
    }

    [Fact]
    public void ClicksFurtherApartThanTheDoubleClickWindowAreTwoClicks()
    {
        OpenBody();
        float distance = Cam.distance;
        Vector3 p = At("000100");
        UserInput.Press(p.x, p.y, 1);
        UserInput.Release(p.x, p.y, 22);
        UserInput.Press(p.x, p.y, 1);
        UserInput.Release(p.x, p.y, 30);
        // Two single clicks select and then deselect, so the part ends on Default and the distance
        // is unchanged.
        Assert.Equal((distance, Layer("Default")), (Cam.distance, Part("000100").layer));
    }

    [Fact]
    public void ScriptedMovesJumpAtOnceOrStepToTheTargetAndReportTheEnd()
    {
        OpenBody();
        int ended = 0;
        CameraFunctions.instance.onCameraAnimationEnded.AddListener(() => ended++);
        // The trailing true makes the move jump at once; per the assertion, the seven values give
        // pivot (1,2,3), x 90, y 10 and distance 5.
        CameraFunctions.instance.CameraMove("1,2,3,90,10,5,0", true);
        Assert.Equal((90f, 10f, 5f, new Vector3(1, 2, 3)), (Cam.x, Cam.y, Cam.distance, Cam.pivotPosition));
        // CameraOrbit steps over frames: after 15 frames x lies between 65 and 85; after 20 more
        // it is 60, which is 90 less 30, and the end event has fired once.
        CameraFunctions.instance.CameraOrbit("-30,0,2,1");
        Host.RunFrames(15);
        Assert.True(CameraFunctions.instance.animating && Cam.x < 85 && Cam.x > 65);
        Host.RunFrames(20);
        Assert.Equal((60f, 10f, 1), (Cam.x, Cam.distance, ended));
        // Without the jump flag the move does not finish in the call, so the end count stays at 1.
        CameraFunctions.instance.CameraMove("0,0,10,0");
        Assert.Equal(9.821896f, Cam.distance, 4);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void TheCullingMaskShowsOneBodysPartsAndOnlyThoseArePicked()
    {
        // 000300 sits on FemaleLayer and is picked while the female body shows.
        OpenBody();
        Vector3 p = At("000300");
        UserInput.Click(p.x, p.y);
        Assert.Equal(Layer("SelectedLayer"), Part("000300").layer);
        // NextButton moves on to the male body; a click at the same screen spot then picks 000400,
        // and 000300 is back on FemaleLayer and not selected.
        Tap(t => t.name == "NextButton");
        UserInput.Click(p.x, p.y);
        Assert.Equal((Layer("SelectedLayer"), Layer("FemaleLayer")), (Part("000400").layer, Part("000300").layer));
        // The camera now renders MaleLayer and not FemaleLayer, and the light that is not the
        // selection light lights only MaleLayer and layer 0, the 1 bit.
        Assert.True(Main_VB.instance.CheckCullingMask("MaleLayer") && !Main_VB.instance.CheckCullingMask("FemaleLayer"));
        Light light = Main_VB.instance.mainCamera.GetComponentsInChildren<Light>().First(l => l.tag != "selectionLight");
        Assert.Equal((1 << Layer("MaleLayer")) | 1, light.cullingMask);
    }
}
