/*
 * Exercises the body viewer after SceneTest's OpenBody: the visibility toolbar, Hide and Fade
 * Others snapshots, selection, link timelines and their parser, the definition box with
 * breadcrumbs, definition lookup and pronunciation audio. Parts are reached by ID through
 * SystemLoader's active structures and clicked on screen at their renderer's bounds centre. UI is
 * found by name, including inactive objects, and each UI click runs 40 frames before asserting.
 * Visibility is read from renderer enabled state and material, the GameObject tag and the timeline
 * manager's per-ID visibility hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The visibility toolbar, timelines, the definition box with its breadcrumb, and pronunciation.</summary>
public class VisibilityTests : SceneTest
{
    static SelectionFunctions Sel => SelectionFunctions.instance;
    static GameObject Part(string id) => (GameObject)SystemLoader.instance.activeStructures[id];
    static Renderer R(string id) => Part(id).GetComponent<Renderer>();
    static BodyStructureWithRenderer S(string id) => SystemLoader.instance.ActiveStructuresR(id);
    static int Hash(string id) => TimelineManagerFunctions.instance.visibilityHash[id];
    /// <summary>
    /// Includes inactive objects, so hidden UI is found; First throws when no object has the name.
    /// </summary>
    static GameObject UI(string name) => Scene.gui.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    static void Click(string name) { Assert.True(EventSystem.HostClick(UI(name))); Host.RunFrames(40); }
    static void ClickPart(string id)
    {
        // Projects the renderer's bounds centre through the main camera and clicks at that pixel.
        Vector3 p = Main_VB.instance.mainCamera.WorldToScreenPoint(R(id).bounds.center);
        UserInput.Click(p.x, p.y);
    }
    static string Text(string name) => UI(name).GetComponent<Text>().text;
    /// <summary>
    /// Reads a direct child of the content box by name, even while the box is inactive.
    /// </summary>
    static string Box(string name) => Scene.gui.GetComponentInChildren<ContentBoxManager>(true).transform.Find(name).GetComponent<Text>().text;

    [Fact]
    public void TheToolbarFadesHidesAndShowsTheSelection()
    {
        OpenBody();
        ClickPart("000100");
        Click("Fade");
        // Fade keeps the part drawn but with its transparent material, tag transObject and hash 1.
        Assert.Equal((true, S("000100").transparent, "transObject", 1), (R("000100").enabled, R("000100").sharedMaterial, Part("000100").tag, Hash("000100")));
        Click("Hide");
        // Hide disables the renderer, sets hash 2 and untoggles Fade; hiding again restores the
        // base material, the solid tag and hash 0.
        Assert.Equal((false, "solidObject", 2, false), (R("000100").enabled, Part("000100").tag, Hash("000100"), UI("Fade").GetComponent<ToggleBase>().isOn));
        Click("Hide");
        Assert.Equal((true, S("000100").baseMaterial, "solidObject", 0), (R("000100").enabled, R("000100").sharedMaterial, Part("000100").tag, Hash("000100")));
    }

    [Fact]
    public void HideOthersTwiceRestoresTheSnapshotAndFadeOthersOffMakesThemSolid()
    {
        OpenBody();
        ClickPart("000201");
        Click("Hide Others");
        // Hide Others runs as a timeline and leaves only the selection drawn.
        Assert.True(GUIFunctions.hasTimeline);
        Assert.Equal(new[] { false, false, true, false, false }, new[] { "000100", "@000500", "000201", "000202", "000300" }.Select(id => R(id).enabled));
        Click("Hide Others");
        Assert.False(GUIFunctions.hasTimeline);
        Assert.True(new[] { "000100", "@000500", "000201", "000202", "000300" }.All(id => R(id).enabled));
        // The second press restores the earlier tags and layers as well, so @000500 keeps
        // transObject and the selection stays on SelectedLayer.
        Assert.Equal(("transObject", Scene.layerNames.ToList().IndexOf("SelectedLayer")), (Part("@000500").tag, Part("000201").layer));
        Click("Fade Others");
        // Fade Others gives unselected parts their transparent material while the selection keeps
        // its base; the second press makes them solid with hash 0.
        Assert.Equal((S("000100").transparent, "transObject", S("000201").baseMaterial), (R("000100").sharedMaterial, Part("000202").tag, R("000201").sharedMaterial));
        Click("Fade Others");
        Assert.Equal((S("000100").baseMaterial, "solidObject", 0), (R("000100").sharedMaterial, Part("000202").tag, Hash("000202")));
    }

    [Fact]
    public void MultiSelectKeepsTheSelectionAndIDAndParentSelectionWork()
    {
        OpenBody();
        Click("Multi Select");
        Assert.True(Sel.multiSelectOn);
        ClickPart("000100");
        ClickPart("000201");
        // Clicking an already selected part in multi-select removes it, leaving only 000201.
        ClickPart("000100");
        Assert.Equal(new[] { Part("000201") }, Sel.selectedObjects);
        Click("Multi Select");
        Sel.SelectObjectByID("@000500", true);
        Sel.DeselectObjectByID("000201", true);
        Assert.Equal((Part("@000500"), Part("@000500")), (Sel.selectedObjects.Single(), Sel.lastSelectedObject));
        Sel.SelectParent(Part("000202").transform.parent, true);
        // Selecting the parent selects it first and then its children in order.
        Assert.Equal(new[] { Part("000200"), Part("000201"), Part("000202") }, Sel.selectedObjects);
        Assert.True(SelectionFunctions.CheckSelected(R("000202")) && !SelectionFunctions.CheckSelected(R("@000500")));
    }

    [Fact]
    public void ALinksTimelineSetsTheViewAtTimeZeroAndRefreshReplaysIt()
    {
        OpenBody();
        // Cleared here so that the link's timeline can be seen turning the buttons back on.
        Main_VB.instance.displayButtons = false;
        Click("Link(Clone)");
        Assert.Equal((true, false, true, "transObject", false), (R("000100").enabled, R("000201").enabled, R("000202").enabled, Part("000202").tag, R("@000500").enabled));
        // At time zero the link hides 000201 and @000500, fades 000202, selects it, and sets the
        // camera's x, y and distance.
        Assert.Equal((Part("000202"), 30f, 10f, 8 * 0.9821896f), (Sel.lastSelectedObject, ObjectInspectionCamera.instance.x, ObjectInspectionCamera.instance.y, ObjectInspectionCamera.instance.distance));
        Assert.True(Main_VB.instance.displayButtons && TimelineManagerFunctions.instance.initialized);
        ClickPart("000100");
        Click("Hide");
        // Refresh replays the timeline, undoing the manual hide of 000100.
        Click("Refresh");
        Assert.Equal((true, "transObject", Part("000202")), (R("000100").enabled, Part("000202").tag, Sel.lastSelectedObject));
    }

    [Fact]
    public void TheParserGroupsEntriesIntoKeyframesByTimeWithVisibilityCodes()
    {
        TimelineManagerFunctions tmf = TimelineManagerFunctions.instance;
        tmf.PrepTimeline("{0|0|d|~000100}{2|0|e|~000100}{0|0|t|~000201}{2|0|s|~000202}{2|0|enableControls}");
        // Entries with the same first field share one keyframe, and keyframes are ordered by that
        // time.
        Assert.Equal(new[] { 0f, 2f }, tmf.keyframes.Select(k => k.startTime));
        Assert.Equal(new[] { (3, 0), (1, 0) }, tmf.keyframes[0].actions.Select(a => (a.visibility, a.selected)));
        // At time 2, e gives visibility 4 and s gives -1 with selected 1, while enableControls
        // adds no action; at time 0, d gives 3 and t gives 1.
        Assert.Equal(new[] { (4, 0), (-1, 1) }, tmf.keyframes[1].actions.Select(a => (a.visibility, a.selected)));
        // Only the d entry's target is listed as disabled at keyframe 0.
        Assert.Equal((1, "000100"), (tmf.disabledObjects[0].Count, tmf.disabledObjects[0].Keys.Single()));
    }

    [Fact]
    public void SelectingFillsTheDefinitionBoxAndACrumbSelectsTheParent()
    {
        OpenBody();
        ClickPart("000201");
        Assert.Equal(("Left ribs", "Costae", "One of the twelve pairs of ribs."), (Box("Title"), Text("Latin"), Text("Definition Text")));
        Click("Breadcrumb");
        // The trail lists the ancestor first; clicking the crumb selects the parent and shortens
        // the trail to it.
        Assert.Equal(new[] { "Ribs", "Left ribs" }, UI("Crumbs").GetComponentsInChildren<Text>().Select(t => t.text));
        Click("Crumb(Clone)");
        Assert.Equal(("Ribs", "Ribs"), (Box("Title"), UI("Crumbs").GetComponentsInChildren<Text>().Single().text));
        Localizer.SetLanguage("de");
        ClickPart("000100");
        // After the language switch the German definition keeps its line break.
        Assert.Equal("Der Schädel schützt das Gehirn.\nEr besteht aus 22 Knochen.", Text("Definition Text"));
    }

    [Fact]
    public void DefinitionsFollowRedirectsDropTheAtMarkAndFallBack()
    {
        // 000202 yields the same text as 000201, the @ form reads its own definition, and an
        // unknown ID gets the fallback text.
        Assert.Equal("One of the twelve pairs of ribs.", SystemLoader.ReadDefinition("000202"));
        Assert.Equal("The hyoid bone holds up the tongue.", SystemLoader.ReadDefinition("@000500"));
        Assert.Equal("No definition yet.", SystemLoader.ReadDefinition("999999"));
    }

    [Fact]
    public void TheSoundButtonPlaysTheVoiceOverAndReportsTheEnd()
    {
        OpenBody();
        int finished = 0;
        PronunciationManager.instance.soundHasFinished.AddListener(() => finished++);
        ClickPart("000300");
        // A part without a voice-over leaves the Sound button inactive.
        Assert.False(UI("Content Box").transform.Find("Sound").gameObject.activeSelf);
        ClickPart("@000500");
        Assert.True(EventSystem.HostClick(UI("Sound")));
        Host.RunFrame();
        AudioSource source = Scene.mainCamera.GetComponent<AudioSource>();
        // One frame after the click the clip plays and the finished event has not fired; after 40
        // more frames it has stopped, fired once and set the status.
        Assert.Equal((true, "os_hyoideum", 0), (source.isPlaying, source.clip.name, finished));
        Host.RunFrames(40);
        Assert.Equal((false, 1, "finished"), (source.isPlaying, finished, Text("Sound Status")));
    }
}
