// Stand-in for the FingerGestures plug-in: swipe and drag events worked out from
// UnityEngine.Input (first finger or mouse) by the PointerGestures component placed in the scene.
using UnityEngine;

/// <summary>
/// A drag starts once the pointer has moved dragThreshold pixels from where it went down; on
/// release a move of at least minSwipeDistance pixels is a swipe along its main axis, with its
/// speed in pixels per second.
/// </summary>
public abstract class FingerGestures : MonoBehaviour
{
    public enum SwipeDirection { Right, Left, Up, Down }

    public delegate void SwipeEventHandler(Vector2 startPos, SwipeDirection direction, float velocity);
    public delegate void DragBeginEventHandler(Vector2 fingerPos, Vector2 startPos);
    public delegate void DragEndEventHandler(Vector2 fingerPos);

    public static event SwipeEventHandler OnSwipe;
    public static event DragBeginEventHandler OnDragBegin;
    public static event DragEndEventHandler OnDragEnd;

    public float dragThreshold = 5f;
    public float minSwipeDistance = 50f;

    private PointerTrack pointer = new PointerTrack();
    private bool dragging;

    private void Update()
    {
        PointerTrack.Change change = pointer.Update();
        Vector2 move = pointer.position - pointer.start;
        if(change == PointerTrack.Change.Held && !dragging && move.magnitude >= dragThreshold) {
            dragging = true;
            OnDragBegin?.Invoke(pointer.position, pointer.start);
        } else if(change == PointerTrack.Change.Released) {
            if(move.magnitude >= minSwipeDistance) {
                SwipeDirection direction = Mathf.Abs(move.x) >= Mathf.Abs(move.y)
                    ? (move.x > 0 ? SwipeDirection.Right : SwipeDirection.Left)
                    : (move.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
                OnSwipe?.Invoke(pointer.start, direction, move.magnitude / (Time.time - pointer.startTime));
            }
            if(dragging) {
                dragging = false;
                OnDragEnd?.Invoke(pointer.position);
            }
        }
    }
}

/// <summary>
/// The gesture component the scene holds.
/// </summary>
public class PointerGestures : FingerGestures
{
}
