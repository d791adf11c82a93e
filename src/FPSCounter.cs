using UnityEngine;

/// <summary>
/// Measures the frame rate over half-second windows.
/// </summary>
public class FPSCounter : MonoBehaviour
{
    const float interval = 0.5f;
    float fps;
    float elapsed;
    int frames;

    void Update()
    {
        elapsed += Time.deltaTime;
        frames++;
        // The first frame gives an estimate until the first window is complete.
        if (elapsed >= interval || fps == 0 && elapsed > 0)
        {
            fps = frames / elapsed;
            elapsed = 0;
            frames = 0;
        }
    }

    public float GetFPS()
    {
        return fps;
    }
}
