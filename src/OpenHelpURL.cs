/*
 * Opens a fixed help web page when OpenURL is invoked.
 */
using UnityEngine;

public class OpenHelpURL : MonoBehaviour
{
    public void OpenURL()
    {
        Application.OpenURL("http://help.example/anatomy-physiology-4-android-customer-page");
    }
}
