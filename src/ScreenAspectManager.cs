/*
 * Singleton that checks the screen size in each LateUpdate and fires screenSizeChanged when it
 * changes. The split-screen helpers report a plain full-screen layout whatever they are passed.
 */
using UnityEngine;
using UnityEngine.Events;//For UnityEvent

public class ScreenAspectManager : MonoBehaviourSingleton<ScreenAspectManager>
{
    [System.Serializable]
    public class ScreenSizeDidChangeEvent : UnityEvent<float> { }
    public ScreenSizeDidChangeEvent screenSizeChanged;
    [System.Serializable]
    public class SplitScreenToggledEvent : UnityEvent<bool> { }
    public SplitScreenToggledEvent splitScreenToggled;
    float lastWidth;
    float lastHeight;

    protected override void Awake()
    {
        base.Awake();
        // -1 never matches a real width, so on non-phone builds the first LateUpdate fires the
        // event.
        lastWidth = -1;
    }

    void LateUpdate()
    {
        // On phones only a height change counts. The listener receives the previous width, which
        // is -1 on the first call.
        if (((!DeviceManager.isPhoneVersion) && Screen.width != lastWidth) || Screen.height != lastHeight)
        {
            screenSizeChanged.Invoke(lastWidth);
            lastWidth = Screen.width;
            lastHeight = Screen.height;
        }
    }

    public static bool IsSplitScreenMode(float width = -1)
    {
        return false;
    }
    public static bool IsSplitScreenThird(float width = -1)
    {
        return false;
    }
    public static bool IsFullScreen()
    {
        return true;
    }

    public static bool IsToFromThird(float lastWidth, out bool toThird)
    {
        toThird = false;
        return false;
    }
}
