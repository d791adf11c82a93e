using System.Reflection;
using UnityEngine;

/// <summary>A restart of the program: the engine is reset, and the program's statics that outlive a scene (the back
/// stack, the language and its listeners) are cleared as a new process would have them.</summary>
static class AppState
{
    public static void Restart()
    {
        Host.Reset();
        ClearStatics();
    }

    public static void ClearStatics()
    {
        typeof(GUIMisc).GetField("overrideBackButtonFunctionality", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string f in new[] { "m_CurrentLanguage", "m_Strings" })
            typeof(Localizer).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string f in new[] { "listeners", "listenersAfter" })
            ((System.Collections.IList)typeof(Localizer).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }
}
