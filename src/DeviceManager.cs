using UnityEngine;

/// <summary>
/// Tells phones from tablets by the screen's diagonal: under 7 inches is a phone.
/// </summary>
public static class DeviceManager
{
    private const float maxPhoneDiagonalInches = 7f;

    public static bool isPhoneVersion
    {
        get
        {
            float diagonalPixels = Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height);
            return Screen.dpi > 0 && diagonalPixels / Screen.dpi < maxPhoneDiagonalInches;
        }
    }
}
