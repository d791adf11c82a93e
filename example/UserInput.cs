// The user's input as the host feeds it to the engine, frame by frame: the pointer (left mouse button, or one finger
// when touch is on), a right-button drag, the wheel and keys.
using UnityEngine;

public static class UserInput
{
    public static bool touch;
    static Vector2 pointer;
    static int taps;
    static float lastTap = -1;

    /// <summary>Goes down and stays down for some frames (by default longer than the body viewer holds the camera
    /// back after a press, so a following move turns it).</summary>
    public static void Press(float x, float y, int frames = 10)
    {
        Pointer(TouchPhase.Began, new Vector2(x, y));
        Host.RunFrames(frames);
    }

    /// <summary>Moves the held pointer to x, y in even steps, one a frame.</summary>
    public static void Move(float x, float y, int steps = 10)
    {
        Vector2 from = pointer;
        for (int i = 1; i <= steps; i++)
        {
            Pointer(TouchPhase.Moved, Vector2.Lerp(from, new Vector2(x, y), (float)i / steps));
            Host.RunFrame();
        }
    }

    public static void Release(float x, float y, int frames = 2)
    {
        Pointer(TouchPhase.Ended, new Vector2(x, y));
        Host.RunFrames(frames);
    }

    /// <summary>A click, then time for the double-click window to pass.</summary>
    public static void Click(float x, float y)
    {
        Press(x, y, 1);
        Release(x, y, 30);
    }

    /// <summary>Two quick clicks, then time for the camera to finish its move.</summary>
    public static void DoubleClick(float x, float y)
    {
        Press(x, y, 1);
        Release(x, y, 2);
        Press(x, y, 1);
        Release(x, y, 45);
    }

    public static void RightDrag(float x1, float y1, float x2, float y2)
    {
        Input.SetMousePosition(new Vector3(x1, y1));
        Input.SetMouseButton(1, true);
        Host.RunFrame();
        for (int i = 1; i <= 10; i++)
        {
            Input.SetMousePosition(Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), i / 10f));
            Host.RunFrame();
        }
        Input.SetMouseButton(1, false);
        Host.RunFrames(2);
    }

    public static void Wheel(float delta)
    {
        Input.SetMouseScroll(delta);
        Host.RunFrames(3);
    }

    public static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.RunFrame();
        Input.SetKey(key, false);
        Host.RunFrames(2);
    }

    static void Pointer(TouchPhase phase, Vector2 p)
    {
        if (touch)
        {
            // A tap soon after the last one counts on, as the device reports it.
            if (phase == TouchPhase.Began)
                taps = Time.time - lastTap < 0.5f ? taps + 1 : 1;
            if (phase == TouchPhase.Ended)
                lastTap = Time.time;
            Input.SetTouches(new Touch { position = p, deltaPosition = phase == TouchPhase.Moved ? p - pointer : Vector2.zero, phase = phase, tapCount = taps });
        }
        else
        {
            Input.SetMousePosition(p);
            if (phase != TouchPhase.Moved)
                Input.SetMouseButton(0, phase == TouchPhase.Began);
        }
        pointer = p;
    }
}
