/*
 * Drives the example scene through the host's simulated frames, clicks and keys, and asserts on
 * the GUI hierarchy for the back key, dialogs, settings, help, onboarding, rating prompts and
 * layout. Each test starts from the constructor's Start, which resets app state, subscribes the
 * shared log and builds the scene. Dispose unsubscribes, clears statics and fails the test if any
 * logged line began with "Exception" or "Dialog Error". Lookups go by GameObject name through
 * Find, Shown, Text and Rect. Click and Escape run frames after acting, so the next assertion sees
 * the settled UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The back key and dialogs, settings, help, onboarding and prompts, and the screen layout, in the example's scene.</summary>
public class SettingsTests : IDisposable
{
    /// <summary>
    /// Collects every line the host logs during one test; Dispose scans it, and the help,
    /// onboarding and rating tests look for specific lines in it.
    /// </summary>
    readonly List<string> log = new List<string>();

    public SettingsTests()
    {
        // The default device is 1024x768 at 160 dpi with the intro already seen, so no welcome tip
        // covers the home screen; the canvas-scale theory calls Start again with its own size.
        Start(1024, 768, 160, introShown: true);
    }

    /// <summary>A fresh start: no saved prefs (but the intro, when given), English, an empty back stack, the screen size.</summary>
    void Start(int w, int h, float dpi, bool introShown)
    {
        AppState.Restart();
        // Removing before adding keeps exactly one subscription when Start runs twice in one test,
        // so no line is logged twice.
        Host.log -= log.Add;
        Host.log += log.Add;
        if (introShown)
            PlayerPrefs.SetInt("_onboarding_shown_intro", 1);
        Screen.SetSize(w, h);
        Screen.dpi = dpi;
        Scene.Build();
        Host.RunFrames(3);
    }

    public void Dispose()
    {
        Host.log -= log.Add;
        AppState.ClearStatics();
        // Fails any test whose log recorded an exception or a dialog error, even when its own
        // assertions passed.
        Assert.DoesNotContain(log, l => l.StartsWith("Exception") || l.StartsWith("Dialog Error"));
    }


    /// <summary>The active object named name, or "parent/name".</summary>
    static GameObject Find(string name)
    {
        // Only the last segment is matched by name, and the optional first segment must equal the
        // immediate parent's name; First throws when nothing matches, and inactive objects are
        // skipped by default.
        string[] p = name.Split('/');
        return Scene.gui.GetComponentsInChildren<Transform>().First(t => t.name == p[^1] && (p.Length == 1 || t.parent.name == p[0])).gameObject;
    }
    /// <summary>
    /// Like Find it sees only active objects, but it returns false instead of throwing.
    /// </summary>
    static bool Shown(string name) => Scene.gui.GetComponentsInChildren<Transform>().Any(t => t.name == name);
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    static RectTransform Rect(string name) => (RectTransform)Find(name).transform;

    /// <summary>The home list's row showing the item.</summary>
    static void Open(string item) => Click(Scene.gui.GetComponentsInChildren<AssetsScrollElement>().First(e => e.transform.Find("Name").GetComponent<Text>().text == item).name);

    static void Click(string name)
    {
        // HostClick must report that the object took the click; the 30 frames that follow let
        // animations and deferred handlers finish.
        Assert.True(EventSystem.HostClick(Find(name)));
        Host.RunFrames(30);
    }

    static void Escape()
    {
        // The key is held for exactly one frame, so back handling sees a single press, then
        // released before two more frames settle the UI.
        Input.SetKey(KeyCode.Escape, true);
        Host.RunFrame();
        Input.SetKey(KeyCode.Escape, false);
        Host.RunFrames(2);
    }

    [Fact]
    public void BackRunsTheTopHandlerThenAsksToExitAndYesQuits()
    {
        int backs = 0;
        // The handler clears the back stack itself; backs reaching only 1 shows that one Escape
        // runs one handler, and the second Escape finding nothing falls through to the exit
        // prompt.
        Action handler = () => { backs++; GUIMisc.ClearBackFunction(); };
        GUIMisc.RegisterBackFunction(handler);
        GUIMisc.RegisterBackFunction(handler);
        Escape();
        Assert.Equal(1, backs);
        Assert.False(Shown("Dialog"));
        Escape();
        // With no handler left, back opens a two-button exit dialog whose button 0 is Yes and
        // button 1 is No.
        Assert.Equal(("Exit", "Do you want to quit?", "Yes", "No"), (Text("Dialog Title"), Text("Dialog Message"), Text("button 0/Text"), Find("button 1").GetComponentInChildren<Text>().text));
        Assert.False(Shown("button 2") || Shown("Input Row") || Shown("Link Row"));
        // No only closes the dialog; quit is requested only after another Escape and Yes.
        Click("button 1");
        Assert.False(Shown("Dialog") || Application.quitRequested);
        Escape();
        Click("button 0");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TheDialogBuilderShowsTheInputLinkHighlightAndErrorAndReportsTheClick()
    {
        var results = new List<DialogManager.DialogResult>();
        string[] buttons = { "cancel", "ok" };
        DialogManager.instance.ConfigureDialog(new DialogManager.DialogConfiguration.Builder("rename_notecard", "enter_new_name", buttons, results.Add)
            .AddInputField("Heart", "default_notecard_name").AddHyperlink("delete").HightlightButton().Localize().Build());
        Host.RunFrame();
        // Localize rewrites the caller's buttons array in place, turning the keys into English
        // labels.
        Assert.Equal(new[] { "Cancel", "OK" }, buttons);
        Assert.Equal(("Rename notecard", "My notecard", "Delete", "Heart"), (Text("Dialog Title"), Text("DialogInput/Placeholder"), Text("Dialog Link"), Find("DialogInput").GetComponent<InputField>().text));
        Color Of(string button, bool text) => text ? Find(button).GetComponentInChildren<Text>().color : Find(button).GetComponent<Image>().color;
        // HightlightButton colours button 1, the last one, green with white text, while button 0
        // keeps a white background and black text.
        Assert.Equal((new Color(0.2f, 0.6f, 0.3f), Color.white, Color.white, Color.black), (Of("button 1", false), Of("button 1", true), Of("button 0", false), Of("button 0", true)));
        // The link reports a result carrying the link's label and the current input, yet the
        // dialog stays open.
        Click("Dialog Link");
        Assert.True(Shown("Dialog"));
        DialogManager.instance.AddErrorToDialog("register_invalid_email");
        Assert.Equal("Please enter a valid email address.", Text("Dialog Error"));
        Assert.True(Find("DialogInput").GetComponent<InputField>().HostType("Lungs"));
        Click("button 1");
        Assert.False(Shown("Dialog"));
        Assert.Equal(new[] { ("Delete", "Heart"), ("OK", "Lungs") }, results.Select(r => (r.buttonName, r.inputFieldText)));
        // A builder given only title, message and one button, with no callback, shows no error,
        // input or link row and no second button.
        DialogManager.instance.ConfigureDialog(new DialogManager.DialogConfiguration.Builder("t", "m", new[] { "a" }).Build());
        Assert.Equal(("t", "a"), (Text("Dialog Title"), Text("button 0/Text")));
        Assert.False(Shown("Error Row") || Shown("Input Row") || Shown("Link Row") || Shown("button 1"));
    }

    [Fact]
    public void SettingsListsTheLanguagesAndPickingOneRelabelsTheUIAndSetsSubtitles()
    {
        Click("Settings Button");
        Assert.Equal(("English", "Language", false), (Text("Current Language"), Text("Language/Label"), Find("Subtitles").GetComponent<ToggleBase>().isOn));
        Click("Language");
        // The language list holds one child per language, named by its code, in this order.
        Assert.Equal(new[] { "en", "de" }, Find("Languages").transform.Cast<Transform>().Select(t => t.name));
        Assert.True(Find("en").GetComponent<ToggleBase>().isOn);
        Click("de");
        // Choosing German switches the localizer and turns subtitles on in the same step.
        Assert.Equal(("de", true), (Localizer.currentLanguage, SelrafenMoviePlayerBinding.useSubtitles));
        Escape();
        Assert.True(Find("Subtitles").GetComponent<ToggleBase>().isOn);
        Assert.Equal(("Deutsch", "Sprache", "Untertitel", "Einstellungen"), (Text("Current Language"), Text("Language/Label"), Text("Subtitles/Label"), Text("Settings Title")));
        Click("Subtitles");
        Assert.False(SelrafenMoviePlayerBinding.useSubtitles);
        // The controls view replaces the options and shows a back caret; Escape returns to the
        // options.
        Click("Controls");
        Assert.True(Shown("Back Caret") && !Shown("Options") && Shown("Controls View"));
        Escape();
        Assert.True(Shown("Options") && !Shown("Back Caret"));
    }

    [Fact]
    public void ClosingSettingsKeepsTheBackHandlerUnderneath()
    {
        int backs = 0;
        GUIMisc.RegisterBackFunction(() => backs++);
        // null closes from the main settings view; the other entries open a subview first.
        foreach (string view in new[] { null, "Language", "Controls" })
        {
            Click("Settings Button");
            if (view != null)
                Click(view);
            Click("Close");
            // Closing must also untoggle the Settings Button, not just hide the panel.
            Assert.False(Shown("Settings") || Find("Settings Button").GetComponent<ToggleBase>().isOn);
        }
        Click("Settings Button");
        // The first Escape closes settings without touching the handler below; only the second
        // reaches it, so backs ends at 1.
        Escape();
        Assert.False(Shown("Settings"));
        Escape();
        Assert.Equal(1, backs);
    }

    [Fact]
    public void HelpShowsTheActiveGroupsBubblesAndBackRestoresTheScreensHandler()
    {
        Click("Settings Button");
        Click("Help Button");
        // Help shows one caption bubble per active group, here the settings group and the help
        // button's group.
        Text[] captions = Scene.gui.GetComponentsInChildren<Text>().Where(t => t.name == "Caption").ToArray();
        Assert.Equal(new[] { "Change the language and subtitles here.", "Tap ? again whenever you are lost." }, captions.Select(t => t.text));
        RectTransform first = (RectTransform)captions[0].transform.parent, line = (RectTransform)first.GetChild(0);
        // The bubble is parented to the Settings Button it points at, and its first child, the
        // connecting line, is 50 by 1 and placed 100 to the right.
        Assert.Equal((Rect("Settings Button"), new Vector2(50, 1), new Vector2(100, 0)), (first.parent, line.sizeDelta, line.anchoredPosition));
        Assert.Equal(new Vector2(-70, -70), first.anchoredPosition);
        Assert.Equal(new Vector3(0, 0, 126.87f), line.rotation.eulerAngles, new Vector3Comparer());
        Click("Help Link");
        Assert.Contains("OpenURL: http://help.example/anatomy-physiology-4-android-customer-page", log);
        // Escape closes help and returns to settings; the next Escape closes settings without
        // raising the exit dialog, showing that the settings handler was back on top.
        Escape();
        Assert.False(Shown("Caption") || Shown("Help Region"));
        Assert.True(Shown("Settings"));
        Escape();
        Assert.False(Shown("Settings") || Shown("Dialog"));
    }

    /// <summary>
    /// Equates vectors within a distance of 0.01; the hash is constant so every comparison goes
    /// through Equals, since a distance tolerance cannot be matched by a per-value hash.
    /// </summary>
    class Vector3Comparer : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;
        public int GetHashCode(Vector3 v) => 0;
    }

    [Fact]
    public void EachScreensTipShowsOnceAndTheIntroEndsInTheNewsletterDialog()
    {
        // Opening an item shows its screen's tip; the first Escape dismisses the tip and the
        // second leaves the screen.
        Open("Skull");
        Assert.Equal("Tap a structure to select it. Drag to rotate, pinch to zoom.", Text("Tip"));
        Escape();
        Assert.False(Shown("Panel"));
        Escape();
        // Reopening the same item shows no tip, since each screen's tip is shown once.
        Open("Skull");
        Assert.False(Shown("Panel"));
        OnboardingManager.instance.doReactiveOnboarding("ob_favorites");
        Assert.Equal("Saved views and notecards are kept in Favourites.", Text("Tip"));

        // A restart without the intro flag shows the welcome tip, and Next leads into the
        // newsletter dialog.
        Start(1024, 768, 160, introShown: false);
        Assert.Equal("Welcome! Pick a course item to start.", Text("Tip"));
        Click("Next");
        Assert.Equal(("Newsletter", "Email address", "Sign up"), (Text("Dialog Title"), Text("DialogInput/Placeholder"), Find("button 1").GetComponentInChildren<Text>().text));
        Find("DialogInput").GetComponent<InputField>().HostType("me@example");
        Click("button 1");
        // This address is rejected with the error row while the dialog stays open for another try.
        Assert.Equal("Please enter a valid email address.", Text("Dialog Error"));
        Find("DialogInput").GetComponent<InputField>().HostType("me@example.org");
        Click("button 1");
        // A valid address is logged as signed up, and both the dialog and the tip panel close.
        Assert.Contains("Newsletter sign-up for me@example.org", log);
        Assert.False(Shown("Dialog") || Shown("Panel"));
    }

    [Fact]
    public void TheRateCounterAsksEveryTenthItemUntilTheUserAgrees()
    {
        for (int i = 1; i <= 20; i++)
        {
            // Each pass adds one to the rate counter; at i == 10 this happens by opening an item
            // rather than by calling the increment.
            if (i == 10)
                Open("Skull");
            else
                RateRegisterDialogBox.IncrementRateCounter();
            Host.RunFrame();
            Assert.Equal(i % 10 == 0, Shown("Dialog"));
            if (i % 10 == 0)
                Click(i == 10 ? "button 0" : "button 1");
        }
        Assert.Contains("Rating requested: the store page would open here", log);
        for (int i = 0; i < 10; i++)
            RateRegisterDialogBox.IncrementRateCounter();
        Assert.False(Shown("Dialog"));
    }

    [Fact]
    public void AScreenSizeChangeResizesAndTheTopBarDropsItsTitleWhenNarrow()
    {
        Assert.Equal(768, Rect("Side Panel").rect.height);
        Assert.True(Shown("Wide Title"));
        Screen.SetSize(800, 600);
        Host.RunFrames(2);
        Assert.Equal(600, Rect("Side Panel").rect.height);
        // At 800 wide the title is dropped; at 1280 wide with the same 600 height it returns, so
        // the width decides.
        Assert.False(Shown("Wide Title"));
        Screen.SetSize(1280, 600);
        Host.RunFrames(2);
        Assert.True(Shown("Wide Title"));
    }

    [Theory]
    [InlineData(2048, 1536, 160, 2f)]
    [InlineData(1024, 768, 160, 1f)]
    [InlineData(1334, 750, 326, 1.5f)]
    [InlineData(2436, 1125, 458, 2.5f)]
    public void TheCanvasScaleFollowsTheDevice(int w, int h, float dpi, float scale)
    {
        Start(w, h, dpi, introShown: true);
        Assert.Equal((scale, scale), (ScaleFactor.scale, Scene.gui.GetComponent<CanvasScaler>().scaleFactor));
        // The canvas size is the pixel size divided by the scale; for example 2436x1125 at 2.5
        // gives 974.4x450.
        Assert.Equal(new Vector2(w, h) / scale, ScaleFactor.canvasSize);
        // On phones the viewer's right bar takes the canvas height at its Start, when the viewer first opens.
        Open("Skull");
        // Above 200 dpi the right bar height equals the canvas height, 450 in the 458 dpi case;
        // otherwise it is 400.
        Assert.Equal(dpi > 200 ? ScaleFactor.canvasSize.y : 400, Rect("Right Bar").sizeDelta.y);
    }

    [Fact]
    public void TheCaretCollapsesAndExpandsTheLeftBarAndSplitScreenMovesTheBoxes()
    {
        Open("Skull");
        Click("Left Bar Caret");
        // The first caret click slides the left bar to x -300 and sets ExpandedView; the second
        // click restores x 0.
        Assert.Equal((-300f, true), (Rect("Left Bar").anchoredPosition.x, SlideshowToggleGroupManager.instance.ExpandedView));
        Click("Left Bar Caret");
        Assert.Equal((0f, false), (Rect("Left Bar").anchoredPosition.x, SlideshowToggleGroupManager.instance.ExpandedView));
        UserInput.Click(512, 384);
        ViewerAnimator va = Scene.viewer.GetComponent<ViewerAnimator>();
        // The split-screen event is invoked directly: on moves both content boxes to y -400 and
        // hides the landmark box and visibility buttons, and off restores them.
        ScreenAspectManager.instance.splitScreenToggled.Invoke(true);
        Assert.Equal((-400f, -400f, false, false), (Rect("Content Box Frame").anchoredPosition.y, ((RectTransform)va.landmarkContentBox.transform).anchoredPosition.y, va.landmarkContentBox.active, Shown("Visibility Buttons")));
        ScreenAspectManager.instance.splitScreenToggled.Invoke(false);
        Assert.Equal((0f, 0f, true, true), (Rect("Content Box Frame").anchoredPosition.y, ((RectTransform)va.landmarkContentBox.transform).anchoredPosition.y, va.landmarkContentBox.active, Shown("Visibility Buttons")));
    }
}
