// The viewer's visibility toolbar (fade, hide, fade others, hide others, multi-select, refresh) and the definition
// box (name, Latin term, sound button, definition, breadcrumb), with the pronunciation manager on the main camera.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Fills the viewer with the visibility toolbar and the definition box. Build runs it after
    /// BuildCameras and BuildGUI, whose main camera components and viewer object it uses, and
    /// before BuildViewers, which finds the "Refresh" button, the "Multi Select" toggle and the
    /// "Content Box Frame" here by name.
    /// </summary>
    static partial void BuildVisibility()
    {
        // Its soundHasFinished event is set up below to write "finished" into the box's sound
        // status text.
        PronunciationManager voice = mainCamera.AddComponent<PronunciationManager>();

        // The toolbar stays on and follows the selection itself (keepEnabled); its group keeps one tool on at most.
        VisibilityButtons bar = SceneKit.UI<VisibilityButtons>("Visibility Buttons", viewer.transform);
        SceneKit.Set(bar, "keepEnabled", true);
        SceneKit.Set(bar, "m_AllowSwitchOff", true);
        foreach ((string name, string method) in new[] { ("Fade", "ToggleTransparent"), ("Hide", "ToggleHidden"),
            ("Fade Others", "ToggleTransparentOthers"), ("Hide Others", "ToggleHideOthers") })
        {
            ToggleBase tool = SceneKit.Toggle<ToggleBase>(name, bar.transform, name);
            SceneKit.Set(tool, "m_Group", bar);
            tool.onValueChanged.AddPersistentListener(bar, method);
            // Only Fade and Hide get fields on the bar, named "fade" and "hide" by lower-casing;
            // the two Others tools are reached only through their listeners and the group.
            if (name == "Fade" || name == "Hide")
                SceneKit.Set(bar, name.ToLower(), tool);
        }
        // Multi Select stays out of the bar's group, so it can be on together with a tool; it
        // drives SelectionFunctions through the multiSelectOn property setter.
        ToggleBase multi = SceneKit.Toggle<ColorAndSpriteToggle>("Multi Select", bar.transform, "Multi Select");
        multi.onValueChanged.AddPersistentListener(mainCamera.GetComponent<SelectionFunctions>(), "set_multiSelectOn");
        SceneKit.Set(bar, "multiSelect", multi);
        // Parented to the viewer, not to the bar, because BuildViewers looks it up as the viewer's
        // child "Refresh".
        SceneKit.Button("Refresh", viewer.transform, "Refresh").onClick.AddPersistentListener(mainCamera.GetComponent<TimelineManagerFunctions>(), "ButtonRefresh");

        // The definition box inside its sliding frame; the Definition and Breadcrumb switches pick what it shows.
        ContentBoxAnimation frame = SceneKit.UI<ContentBoxAnimation>("Content Box Frame", viewer.transform);
        // BuildViewers moves this frame under the anatomy viewer's panel, so the definition box
        // appears only with that kind of item.
        SceneKit.Set(frame, "m_AnimatorKey", "contentBox");
        frame.startEnabled = true;
        ContentBoxManager box = SceneKit.UI<ContentBoxManager>("Content Box", frame.transform);
        box.startEnabled = true;
        SceneKit.Set(box, "m_AnimatorKey", "contentBoxContent");
        SceneKit.Set(box, "title", SceneKit.Text("Title", box.transform));
        SceneKit.Set(box, "latin", SceneKit.Text("Latin", box.transform));
        Button sound = SceneKit.Button("Sound", box.transform);
        Text status = SceneKit.Text("Sound Status", box.transform);
        // The status text reads "playing" on a click and "finished" once the pronunciation manager
        // reports the end.
        sound.onClick.AddPersistentListener(status, "set_text", "playing");
        // A fresh UnityEvent is assigned so the next line has an event to add its listener to.
        voice.soundHasFinished = new UnityEngine.Events.UnityEvent();
        voice.soundHasFinished.AddPersistentListener(status, "set_text", "finished");
        SceneKit.Set(box, "soundButton", sound);
        SceneKit.Set(box, "headerHeight", 60f);
        ScrollRect definition = SceneKit.UI<ScrollRect>("Definition Area", box.transform);
        definition.content = SceneKit.UI<RectTransform>("Content", definition.transform);
        SceneKit.Set(box, "definition", definition);
        SceneKit.Set(box, "definitionText", SceneKit.Text("Definition Text", definition.content));
        ScrollRect crumbs = SceneKit.UI<ScrollRect>("Breadcrumb Area", box.transform);
        crumbs.content = SceneKit.UI<VerticalLayoutGroup>("Crumbs", crumbs.transform).transform as RectTransform;
        // The breadcrumb starts hidden, matching the Definition switch that starts on.
        crumbs.gameObject.SetActive(false);
        SceneKit.Set(box, "breadcrumb", crumbs);
        SceneKit.Set(box, "breadcrumbDelta", 20f);
        Button crumb = SceneKit.Button("Crumb", null);
        crumb.gameObject.AddComponent<Text>();
        // The same crumb object is registered as the prefab under "ui/Crumb" and set on the box
        // below.
        Resources.RegisterPrefab("ui/Crumb", crumb.gameObject);
        SceneKit.Set(box, "breadcrumbPrefab", crumb.gameObject);

        // With switch-off allowed, both the Definition and Breadcrumb switches can be off at once.
        ToggleGroupOverride views = SceneKit.UI<ToggleGroupOverride>("Box Switches", box.transform);
        views.allowSwitchOff = true;
        ToggleBase showDefinition = SceneKit.Toggle<ToggleBase>("Definition", views.transform, "Definition");
        showDefinition.onValueChanged.AddPersistentListener(box, "SetDefinitionActive");
        ToggleBase showCrumbs = SceneKit.Toggle<ToggleBase>("Breadcrumb", views.transform, "Breadcrumb");
        showCrumbs.onValueChanged.AddPersistentListener(box, "SetBreadcrumbActive");
        SceneKit.Set(box, "breadcrumbToggle", showCrumbs);
        SceneKit.Set(box, "breadcrumbAnimation", showCrumbs.gameObject.AddComponent<UIAnimationRotationLink>());
        foreach (ToggleBase t in new[] { showDefinition, showCrumbs })
            SceneKit.Set(t, "m_Group", views);
        // Set straight on the field, so the box opens showing the definition.
        SceneKit.Set(showDefinition, "m_IsOn", true);
    }
}
