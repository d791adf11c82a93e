// Stand-in for the QuabeVo.EventSystem input library: the Controls component in the scene works
// out swipes from UnityEngine.Input (first finger or mouse) and raises Controls.OnSwipe.
using UnityEngine;
using QuabeVo.EventSystem.Data;
using QuabeVo.EventSystem.Events;

namespace QuabeVo.EventSystem.Data
{
    public enum SwipeDirection { Left, Right, Up, Down }

    public class InputEventData
    {
        public SwipeDirection SwipeDirection { get; private set; }
        public Vector2 StartPosition { get; private set; }
        public Vector2 EndPosition { get; private set; }

        public InputEventData(SwipeDirection direction, Vector2 start, Vector2 end)
        {
            SwipeDirection = direction;
            StartPosition = start;
            EndPosition = end;
        }
    }
}

namespace QuabeVo.EventSystem.Events
{
    public delegate void InputEvent(InputEventData eventData);
}

namespace QuabeVo.EventSystem.Controls
{
    /// <summary>
    /// A release at least minSwipeDistance pixels from the press, within maxSwipeTime seconds, is
    /// a swipe along the move's main axis.
    /// </summary>
    public class Controls : MonoBehaviour
    {
        public static event InputEvent OnSwipe;

        public float minSwipeDistance = 50f;
        public float maxSwipeTime = 0.5f;

        private PointerTrack pointer = new PointerTrack();

        private void Update()
        {
            if(pointer.Update() != PointerTrack.Change.Released) {
                return;
            }
            Vector2 move = pointer.position - pointer.start;
            if(move.magnitude >= minSwipeDistance && Time.time - pointer.startTime <= maxSwipeTime && OnSwipe != null) {
                SwipeDirection direction = Mathf.Abs(move.x) >= Mathf.Abs(move.y)
                    ? (move.x > 0 ? SwipeDirection.Right : SwipeDirection.Left)
                    : (move.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
                OnSwipe(new InputEventData(direction, pointer.start, pointer.position));
            }
        }
    }
}
