using System.Reflection;
using UnityEngine;

/// <summary>A restart of the program: the engine is reset, and the program's statics that outlive a scene (the back
/// stack, the language and its listeners) are cleared as a new process would have them. The program's data folder is
/// the given one (kept over a restart) or a new empty one.</summary>
static class AppState
{
    public static void Restart(string dataFolder = null)
    {
        Host.Reset();
        ClearStatics();
        Application.persistentDataPath = dataFolder ?? System.IO.Directory.CreateTempSubdirectory("anatomy").FullName;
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
