using UnityEngine;

/// <summary>
/// In split screen the home screen's side bar and its sections bar lie over the asset list; once a
/// choice is made there they are closed. In full screen nothing is done.
/// </summary>
public class SplitScreenManager : MonoBehaviourSingleton<SplitScreenManager>
{
    [SerializeField] private BasicUIAnimation homeScreenBar;
    [SerializeField] private BasicUIAnimation sectionBar;

    public static void CloseSectionBar()
    {
        Close(instance.sectionBar);
    }

    public static void CloseHomeScreenBar()
    {
        Close(instance.homeScreenBar);
    }

    private static void Close(BasicUIAnimation bar)
    {
        if (ScreenAspectManager.IsSplitScreenMode() && bar.gameObject.activeInHierarchy)
            bar.Animate(false);
    }
}
