using UnityEngine;

/// <summary>
/// One timeline action on an object. visibility: -1 none, 0 show, 1 fade, 2 hide, 3 hide and
/// record, 4 show and clear, 5 fade and clear. selected: -1 none, 0 deselect, 1 select.
/// </summary>
public class ActionObject
{
    public GameObject obj;
    public int visibility;
    public int selected;
    public float startTime;

    public ActionObject(GameObject obj, int visibility, int selected, float startTime)
    {
        this.obj = obj;
        this.visibility = visibility;
        this.selected = selected;
        this.startTime = startTime;
    }
}
