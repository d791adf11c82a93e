/*
 * Base for canvas scalers. SetScale picks CanvasScaler.scaleFactor from serialized per-device
 * values, the screen's long side and the Android display density, and returns it clamped to at
 * least 0.0001.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Scaler : MonoBehaviour
{
    [SerializeField]
    protected float phoneScaleFactor;
    [SerializeField]
    protected float iPhoneXScaleFactor;
    [SerializeField]
    protected float largePhoneScaleFactor;
    [SerializeField]
    protected float smallPhoneScaleFactor;

    protected float SetScale(CanvasScaler scaler, float customScale = 0)
    {
        // A nonzero customScale overrides every device rule.
        if (customScale != 0)
        {
            scaler.scaleFactor = customScale;
            return Mathf.Max(scaler.scaleFactor, 0.0001f);
        }
        float longSide = Mathf.Max(Screen.width, Screen.height);
        if (DeviceManager.isPhoneVersion)
        {
            if (longSide <= 1334)
            {
                scaler.scaleFactor = phoneScaleFactor;
            }
            else
            {
                // Grows with the long side: at 2436 pixels the factor equals iPhoneXScaleFactor,
                // and at 1500 it is phoneScaleFactor plus about 62% of the difference.
                scaler.scaleFactor = phoneScaleFactor + ((iPhoneXScaleFactor - phoneScaleFactor) * (longSide / 2436));
            }
            if(GetDPI() > 458)
            {
                // A density above 458 scales the factor up in proportion; 550 dpi multiplies it by
                // about 1.2.
                scaler.scaleFactor *= (GetDPI() / 458);
            }
        }
        else if (Screen.width > 1024 && Screen.height > 1024)
        {
            // Non-phone screens larger than 1024 on both sides get 2; smaller ones keep the
            // scaler's current factor.
            scaler.scaleFactor = 2f;
        }
        return Mathf.Max(scaler.scaleFactor, 0.0001f);
    }

    /// <summary>
    /// Averages the x and y dpi from Android's DisplayMetrics through JNI; each Java handle is
    /// disposed when the method ends.
    /// </summary>
    protected static float GetDPI()
    {
        using AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
        using AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager");
        using AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay");
        display.Call("getMetrics", metrics);
        float x_density = metrics.Get<float>("xdpi");
        float y_density = metrics.Get<float>("ydpi");
        return (x_density + y_density) * 0.5f;
    }
}
