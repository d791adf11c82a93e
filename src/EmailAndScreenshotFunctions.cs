using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Mail and screenshot tools. The device mail composer is stood in for: the mail it is asked to
/// show is logged. Screenshots go to PNG files under
/// persistentDataPath/Screenshots.
/// </summary>
public static class EmailAndScreenshotFunctions
{
    /// <summary>
    /// The keys are localised; link is appended to the link text when not empty.
    /// </summary>
    public static void ShowEmailComposerWithLink(string subjectKey, string bodyKey, string linkKey, string link, bool attachScreenshot)
    {
        string body = Localizer.Get(bodyKey) + "\n\n" + Localizer.Get(linkKey) + (link == string.Empty ? string.Empty : " " + link);
        Debug.Log("Mail composer: \"" + Localizer.Get(subjectKey) + "\"\n" + body + (attachScreenshot ? "\nattached: " + SaveScreenshotToDevice() : string.Empty));
    }

    public static string SaveScreenshotToDevice()
    {
        string folder = Path.Combine(Application.persistentDataPath, "Screenshots");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, "Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
        ScreenCapture.CaptureScreenshot(path);
        Debug.Log("Screenshot saved to " + path);
        return path;
    }
}
