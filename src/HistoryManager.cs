using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Snapshots the current view as a timeline text ("{t|dur|cmd|arg}" entries) that
/// TimelineManagerFunctions replays: it starts from all hidden, so the snapshot lists the visible
/// parts ("e" solid, "t" faded), then the selection ("s") and, when asked, the camera ("c").
/// </summary>
public static class HistoryManager
{
    public static string GenerateTimeline(bool withCamera)
    {
        return Generate(withCamera, false);
    }

    /// <summary>
    /// The same snapshot with every visible unselected part faded and the selected parts shown.
    /// </summary>
    public static string GenerateTransTimeline(bool withCamera)
    {
        return Generate(withCamera, true);
    }

    static string Generate(bool withCamera, bool fadeOthers)
    {
        StringBuilder timeline = new StringBuilder();
        if (withCamera)
        {
            // The timeline replays a "c" entry by passing CameraMove a pivot 1.5 lower, and CameraMove
            // rescales preset distances for the screen aspect, so both are undone here.
            ObjectInspectionCamera cam = ObjectInspectionCamera.instance;
            float aspectBalance = Screen.height > Screen.width ? 1.0870588f : 0.9821896f;
            timeline.Append("{0|0|c|" + cam.pivotPosition.x.ToString(CultureInfo.InvariantCulture) + "|" + (cam.pivotPosition.y + 1.5f).ToString(CultureInfo.InvariantCulture)
                            + "|" + cam.pivotPosition.z.ToString(CultureInfo.InvariantCulture) + "|" + cam.x.ToString(CultureInfo.InvariantCulture)
                            + "|" + cam.y.ToString(CultureInfo.InvariantCulture) + "|" + (cam.distance / aspectBalance).ToString(CultureInfo.InvariantCulture) + "}");
        }

        SystemLoader.instance.RunOnAllRenderers(delegate(Renderer r)
        {
            if (r.name.IndexOf("~") == -1)
                return;
            bool selected = SelectionFunctions.CheckSelected(r);
            if (fadeOthers && selected)
                Add(timeline, "e", r.gameObject);
            else if (r.enabled)
                Add(timeline, fadeOthers || r.tag == "transObject" ? "t" : "e", r.gameObject);
        });

        // Only the top-most selected objects: selecting a group brings its parts back with it.
        List<GameObject> selection = SelectionFunctions.instance.selectedObjects;
        HashSet<GameObject> done = new HashSet<GameObject>();
        foreach (GameObject obj in selection)
        {
            if (obj == null || obj.name.IndexOf("~") == -1 || !done.Add(obj))
                continue;
            bool inSelectedGroup = false;
            for (Transform t = obj.transform.parent; t != null && !inSelectedGroup; t = t.parent)
                inSelectedGroup = selection.Contains(t.gameObject);
            if (!inSelectedGroup)
                Add(timeline, "s", obj);
        }
        return timeline.ToString();
    }

    static void Add(StringBuilder timeline, string command, GameObject obj)
    {
        timeline.Append("{0|0|" + command + "|" + obj.name + "}");
    }
}
