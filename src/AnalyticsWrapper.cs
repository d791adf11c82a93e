using UnityEngine;

/// <summary>
/// Usage analytics. The analytics service is outside the program, so each event is logged.
/// </summary>
public class AnalyticsWrapper : MonoBehaviourSingleton<AnalyticsWrapper>
{
    public static void SendEvent(string category, string action, string label = null, long value = -1)
    {
        // A null label or a value of -1 is left out, so -1 itself can never be logged as a value.
        // For example "Quiz / Start".
        Debug.Log("Analytics event: " + category + " / " + action + (label != null ? " / " + label : string.Empty) + (value != -1 ? " / " + value : string.Empty));
    }

    public static void SendAppScreenHit(string screen)
    {
        Debug.Log("Analytics screen: " + screen);
    }

    public static void SendToolUseEvent(string tool)
    {
        SendEvent("Tool use", tool);
    }

    public static void SendQuizEvent(string action, string label = null)
    {
        SendEvent("Quiz", action, label);
    }

    public static void SendChecklistEvent(int previousCount, int newCount)
    {
        // Counts 3 and 5 give the label "3 -> 5".
        SendEvent("Checklist", "Checked items", previousCount + " -> " + newCount);
    }

    public static void SendAssectSelectEvent(AssetList.Chapter chapter)
    {
        // The action is the chapter's runtime type name.
        SendEvent("Asset select", chapter.GetType().Name, chapter.id);
    }
}
