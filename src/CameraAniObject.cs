using UnityEngine;

/// <summary>
/// A timeline camera move: from and to angles, distance and pivot, its start time and duration,
/// and the camera function that plays it ("cameraOrbit" or "cameraMove").
/// </summary>
public class CameraAniObject
{
    public float startTime;
    public float fromX, fromY, fromD;
    public float toX, toY, toD;
    public Vector3 fromPivot, toPivot;
    public float duration;
    public string fn;

    public CameraAniObject(float startTime, float fromX, float fromY, float fromD, float toX, float toY, float toD, Vector3 fromPivot, Vector3 toPivot, float duration, string fn)
    {
        this.startTime = startTime;
        this.fromX = fromX;
        this.fromY = fromY;
        this.fromD = fromD;
        this.toX = toX;
        this.toY = toY;
        this.toD = toD;
        this.fromPivot = fromPivot;
        this.toPivot = toPivot;
        this.duration = duration;
        this.fn = fn;
    }
}
