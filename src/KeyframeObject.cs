using System.Collections.Generic;

/// <summary>
/// One timeline keyframe: its start time, its actions, the controls code (0 or 2 locks input) and
/// its camera move, with the previous frame's move as fallback.
/// </summary>
public class KeyframeObject
{
    public float startTime;
    public List<ActionObject> actions;
    public int controls;
    public CameraAniObject cameraData;
    public CameraAniObject prevCameraData;
    public bool pauseTimeline;

    public KeyframeObject(float t, List<ActionObject> actions, int controls, CameraAniObject cameraData, CameraAniObject prevCameraData, bool pauseTimeline)
    {
        startTime = t;
        this.actions = actions;
        this.controls = controls;
        this.cameraData = cameraData;
        this.prevCameraData = prevCameraData;
        this.pauseTimeline = pauseTimeline;
    }
}
