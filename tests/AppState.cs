using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>A restart of the program: the engine is reset, and the program's statics that outlive a scene (the back
/// stack, the favourites edit mode, the checklist totals, the language and its listeners, the course's names and
/// search index) are as a new process would have them. The data folder is the given one or a new empty one.</summary>
static class AppState
{
    public static void Restart(string dataFolder = null)
    {
        Host.Reset();
        ClearStatics();
        Application.persistentDataPath = dataFolder ?? System.IO.Directory.CreateTempSubdirectory("anatomy").FullName;
        // the course's names, made once per process, in the language of this start; the search index made anew
        typeof(DataLoader).GetMethod("OnLanguageChange", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(DataLoader.instance, null);
        typeof(IndexAndSearchFunctions).GetField("index", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(IndexAndSearchFunctions.instance, null);
        IndexAndSearchFunctions.instance.currentSearchQuery = string.Empty;
    }

    public static void ClearStatics()
    {
        typeof(GUIMisc).GetField("overrideBackButtonFunctionality", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        AssetsScrollElement.editModeEnabled = false;
        foreach (string f in new[] { "m_totalChecklistItems", "m_totalCheckedItems" })
            typeof(ChecklistContent).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        foreach (string f in new[] { "m_CurrentLanguage", "m_Strings" })
            typeof(Localizer).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var listeners = (System.Collections.Generic.List<UnityEngine.Events.UnityAction>)typeof(Localizer).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        listeners.Clear();
        ((System.Collections.IList)typeof(Localizer).GetField("listenersAfter", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // The course (a plain singleton made once per process) keeps the listener it added when it was made.
        var course = (UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), DataLoader.instance, "OnLanguageChange");
        if (!listeners.Contains(course))
            listeners.Insert(0, course);
    }
}

/// <summary>A test in the example's scene: the program restarted, the scene built and started; by the end nothing has
/// logged an exception or an error.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly List<string> log = new List<string>();

    protected SceneTest()
    {
        AppState.Restart();
        Host.log += log.Add;
        Scene.Build();
        Host.RunFrames(3);
    }

    /// <summary>Opens the female (or male) body from the home list as the user does: the unit, the section, the row;
    /// then closes the first-time tip.</summary>
    protected static void OpenBody(bool male = false)
    {
        Tap(t => t.GetComponent<Text>()?.text == "2. Cardiovascular System");
        Tap(t => t.GetComponent<Text>()?.text == "Whole body");
        Tap(t => t.GetComponent<AssetsScrollElement>() && t.Find("Name").GetComponent<Text>().text == (male ? "Male body" : "Female body"));
        if (Scene.onboarding.transform.Find("Panel").gameObject.activeSelf)
            Tap(t => t.name == "Next");
    }

    /// <summary>Clicks the first active GUI object that fits, then lets the screen settle.</summary>
    protected static void Tap(Func<Transform, bool> what)
    {
        Assert.True(EventSystem.HostClick(Scene.gui.GetComponentsInChildren<Transform>().First(what).gameObject));
        Host.RunFrames(40);
    }

    public virtual void Dispose()
    {
        Host.log -= log.Add;
        Assert.DoesNotContain(log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }
}
