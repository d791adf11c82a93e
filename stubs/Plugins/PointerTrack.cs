// Stand-in helper for the gesture plug-ins (FingerGestures, QuabeVo.EventSystem): follows the
// first finger, or the left mouse button when no finger is down, from UnityEngine.Input.
using UnityEngine;

internal class PointerTrack
{
    public enum Change { None, Pressed, Held, Released }

    public bool down { get; private set; }
    public Vector2 start { get; private set; }
    public Vector2 position { get; private set; }
    public float startTime { get; private set; }

    /// <summary>
    /// Call once a frame; tells what happened to the pointer since the last call.
    /// </summary>
    public Change Update()
    {
        bool pressed;
        if(Input.touchCount > 0) {
            Touch touch = Input.GetTouch(0);
            pressed = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
            position = touch.position;
        } else {
            pressed = Input.GetMouseButton(0);
            if(pressed || !down) {
                position = Input.mousePosition;
            }
        }

        if(pressed && !down) {
            down = true;
            start = position;
            startTime = Time.time;
            return Change.Pressed;
        }
        if(!pressed && down) {
            down = false;
            return Change.Released;
        }
        return down ? Change.Held : Change.None;
    }
}
