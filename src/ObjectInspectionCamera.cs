using UnityEngine;

/// <summary>
/// Orbit camera on the main camera object: it looks at pivotPosition from yaw x and pitch y (in
/// degrees) at the given distance. A left drag or one finger orbits, the wheel or a two-finger
/// pinch zooms. initX is the front view (180 the back, +-90 the sides).
/// </summary>
public class ObjectInspectionCamera : MonoBehaviourSingleton<ObjectInspectionCamera>
{
    public float initX = 0f;
    public float initY = 0f;
    public float initDistance = 30f;
    public float distanceMin = 1f;
    public float distanceMax = 30f;
    public float yMin = -85f;
    public float yMax = 85f;
    /// <summary>
    /// Degrees turned per pixel of drag.
    /// </summary>
    public float rotateSpeed = 0.3f;
    /// <summary>
    /// Share of the distance zoomed per unit of wheel.
    /// </summary>
    public float zoomSpeed = 1f;

    [System.NonSerialized] public float x;
    [System.NonSerialized] public float y;
    [System.NonSerialized] public float distance;
    [System.NonSerialized] public Vector3 pivotPosition;
    /// <summary>
    /// Degrees turned since the press (Main_VB zeroes them then); up to 0.1 is still a click.
    /// </summary>
    [System.NonSerialized] public float xRotationTotal;
    [System.NonSerialized] public float yRotationTotal;

    private bool dragging;
    private Vector3 lastMousePosition;

    protected override void Awake()
    {
        base.Awake();
        x = initX;
        y = initY;
        distance = initDistance;
        UpdateCamera(0);
    }

    /// <summary>
    /// Called from Main_VB.LateUpdate. Input turns the camera only while navigation is on, no
    /// scripted move runs, no pan is held and the press did not start on the GUI; the camera is
    /// then placed every frame, so scripted changes of x, y, distance and pivot show.
    /// </summary>
    public void MyUpdate()
    {
        Main_VB main = Main_VB.instance;
        bool free = main.navigation && !CameraFunctions.instance.animating && !main.middleMouseDown;
        bool held = false;
        if (free && Input.touchCount == 1 && !main.mouseClickOverGUI)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
                Rotate(touch.deltaPosition);
        }
        else if (free && Input.touchCount == 2)
        {
            Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
            float gap = Vector2.Distance(a.position, b.position);
            float lastGap = Vector2.Distance(a.position - a.deltaPosition, b.position - b.deltaPosition);
            if (gap > 0)
                distance = Mathf.Clamp(distance * lastGap / gap, distanceMin, distanceMax);
        }
        else if (free && Input.touchCount == 0)
        {
            held = Input.GetMouseButton(0) && !main.mouseClickOverGUI;
            if (held && dragging)
                Rotate(Input.mousePosition - lastMousePosition);
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (wheel != 0 && !GUIMisc.CheckTouch())
                distance = Mathf.Clamp(distance * (1f - wheel * zoomSpeed), distanceMin, distanceMax);
        }
        dragging = held;
        lastMousePosition = Input.mousePosition;
        UpdateCamera(0);
    }

    void Rotate(Vector2 pixels)
    {
        float dx = pixels.x * rotateSpeed;
        float dy = pixels.y * rotateSpeed;
        x += dx;
        // y is brought into -180..180 first, so a scripted 360 counts as 0 and is not clamped away.
        y = Mathf.Clamp(((y - dy) % 360f + 540f) % 360f - 180f, yMin, yMax);
        xRotationTotal += Mathf.Abs(dx);
        yRotationTotal += Mathf.Abs(dy);
    }

    /// <summary>
    /// Places the camera from x, y, distance and pivot: at once for 0, otherwise eased towards the
    /// place with that smoothing time in seconds.
    /// </summary>
    public void UpdateCamera(float smoothTime)
    {
        Quaternion rotation = Quaternion.Euler(y, x, 0);
        Vector3 position = pivotPosition + rotation * new Vector3(0, 0, -distance);
        float step = smoothTime > 0 ? Mathf.Clamp01(Time.deltaTime / smoothTime) : 1f;
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, step);
        transform.position = Vector3.Lerp(transform.position, position, step);
    }
}
