/*
 * Canvas scaler that publishes the canvas object, its size and the chosen scale factor as statics
 * in Awake. In Start it raises the EventSystem drag threshold by screen density. The statics are
 * unset until Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasScaler)), 
 RequireComponent(typeof(Canvas))]
public class ScaleFactor : Scaler
{
    public static GameObject canvasObject { get; private set; }
    public static float androidDPI { get { return GetDPI(); } }
    public static float scale { get; private set; }
    public static Vector2 canvasSize { get { return canvasRect.sizeDelta; } }
    private static RectTransform canvasRect;
    public static bool retina { get { return true; } }

    protected virtual void Awake()
    {
        canvasRect = transform as RectTransform;
        scale = SetScale();
        canvasObject = gameObject;
    }

    void Start()
    {
        int baseThreshold = EventSystem.current.pixelDragThreshold;
        // 160 dpi is Android's baseline density, so a 480 dpi screen triples the threshold; Max
        // keeps it at or above the default.
        EventSystem.current.pixelDragThreshold = Mathf.Max(baseThreshold, (int)(baseThreshold * androidDPI / 160));
        Debug.Log("Try new dragThreshold: " + (int)(baseThreshold * androidDPI / 160));
        Debug.Log("dragThreshold: " + EventSystem.current.pixelDragThreshold);
    }

    protected float SetScale()
    {
        return SetScale(GetComponent<CanvasScaler>());
    }
}
