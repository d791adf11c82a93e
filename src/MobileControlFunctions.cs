using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Touch gestures besides the camera's: counts the fingers of the current gesture (totalTouches,
/// the most fingers down since the first touched, 0 once all are lifted) and turns a quick
/// two-finger tap into tap-to-fade, which steps the selected parts from solid to faded to hidden
/// and back to solid and raises onTapToFade with the new state (true solid, false faded, null
/// hidden).
/// </summary>
public class MobileControlFunctions : MonoBehaviourSingleton<MobileControlFunctions>
{
    [System.Serializable]
    public class TapToFadeEvent : UnityEvent<bool?> { }

    public TapToFadeEvent onTapToFade = new TapToFadeEvent();
    public int totalTouches { get; private set; }
    /// <summary>
    /// Longest press, in seconds, that still counts as a tap.
    /// </summary>
    public float tapTime = 0.4f;

    private float gestureStart;
    private bool gestureMoved;

    void Update()
    {
        if (Input.touchCount == 0)
        {
            if (totalTouches == 2 && !gestureMoved && Time.time - gestureStart <= tapTime)
                TapToFade();
            totalTouches = 0;
            return;
        }
        if (totalTouches == 0)
        {
            gestureStart = Time.time;
            gestureMoved = false;
        }
        totalTouches = Mathf.Max(totalTouches, Input.touchCount);
        for (int i = 0; i < Input.touchCount; i++)
            gestureMoved |= Input.GetTouch(i).phase == TouchPhase.Moved;
    }

    void TapToFade()
    {
        GameObject part = SelectionFunctions.instance.selectedObjects.Find(o => o != null && o.GetComponent<Renderer>() != null);
        if (part == null || !Main_VB.instance.displayButtons || !VisibilityButtons.CurrentSceneAllowsHiding())
            return;
        bool? state;
        if (!part.GetComponent<Renderer>().enabled)
        {
            state = true;
            GUIFunctions.SolidSelectedObjects();
            GUIFunctions.ShowSelectedObjects();
        }
        else if (part.tag == "transObject")
        {
            state = null;
            GUIFunctions.HideSelectedObjects();
        }
        else
        {
            state = false;
            GUIFunctions.ShowSelectedObjects();
            GUIFunctions.TransparentSelectedObjects();
        }
        onTapToFade.Invoke(state);
    }
}
