using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Freehand drawing for the telestrator. While the pointer is held and input is allowed, its
/// screen positions extend the current stroke; each step shows as a thin rotated Image between two
/// points on an overlay canvas named "VectorCanvas". Deactivate wipes the drawing.
/// </summary>
public class LineDrawer : MonoBehaviour
{
    [SerializeField] private Color lineColor = Color.red;
    [SerializeField] private float lineWidth = 4f;
    [SerializeField] private float minSegmentLength = 3f;

    // the stroke's last point; null while no stroke is being drawn
    private Vector2? lastPoint;
    private RectTransform canvas;

    /// <summary>
    /// Returns true when the drawing changed this frame.
    /// </summary>
    public bool UpdateLine(bool inputAllowed)
    {
        if(!inputAllowed || !Input.GetMouseButton(0)) {
            lastPoint = null;
            return false;
        }

        Vector2 point = Input.mousePosition;
        if(lastPoint == null) {
            AddSegment(point, point);
        } else {
            if((point - lastPoint.Value).magnitude < minSegmentLength) {
                return false;
            }
            AddSegment(lastPoint.Value, point);
        }
        lastPoint = point;
        return true;
    }

    public void Deactivate()
    {
        lastPoint = null;
        if(canvas != null) {
            Destroy(canvas.gameObject);
            canvas = null;
        }
    }

    private void AddSegment(Vector2 from, Vector2 to)
    {
        if(canvas == null) {
            canvas = new GameObject("VectorCanvas", typeof(RectTransform)).GetComponent<RectTransform>();
            canvas.gameObject.AddComponent<Canvas>();
        }

        // A segment is as long as the step plus one line width, so that joints have no gaps.
        Image segment = new GameObject("Segment", typeof(RectTransform)).AddComponent<Image>();
        segment.color = lineColor;
        RectTransform rt = segment.rectTransform;
        rt.SetParent(canvas, false);
        Vector2 step = to - from;
        rt.sizeDelta = new Vector2(step.magnitude + lineWidth, lineWidth);
        rt.position = (from + to) / 2;
        rt.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(step.y, step.x) * Mathf.Rad2Deg);
    }
}
