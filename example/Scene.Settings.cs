// The dialog, the settings window, the help bubbles, the intro tips and the screen layout pieces (ScaleFactor, the
// aspect manager, resizers, the top bar that drops items when narrow, and the viewer's left bar and boxes).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>The modal dialog: title, message, input row, error row, hyperlink row and a button template cloned per button.</summary>
    static partial void BuildDialogs()
    {
        DialogManager d = SceneKit.UI<DialogManager>("Dialog", gui.transform);
        d.gameObject.AddComponent<CanvasGroup>();
        SceneKit.Set(d, "header", SceneKit.UI<Image>("Header", d.transform));
        SceneKit.Set(d, "headerText", SceneKit.Text("Dialog Title", d.transform));
        SceneKit.Set(d, "messageText", SceneKit.Text("Dialog Message", d.transform));
        InputField field = SceneKit.UI<InputField>("DialogInput", SceneKit.UI<RectTransform>("Input Row", d.transform));
        field.textComponent = SceneKit.Text("Text", field.transform);
        SceneKit.Set(d, "inputField", field);
        SceneKit.Set(d, "inputFieldObject", field.gameObject);
        SceneKit.Set(d, "inputFieldPlaceholderText", SceneKit.Text("Placeholder", field.transform));
        SceneKit.Set(d, "errorTextObject", SceneKit.Text("Dialog Error", SceneKit.UI<RectTransform>("Error Row", d.transform)));
        Text link = SceneKit.Text("Dialog Link", SceneKit.UI<RectTransform>("Link Row", d.transform));
        link.gameObject.AddComponent<Button>().targetGraphic = link;
        SceneKit.Set(d, "hyperlinkButton", link.gameObject);
        Button template = SceneKit.Button("Button", SceneKit.UI<RectTransform>("Buttons", d.transform), "");
        SceneKit.UI<Image>("Outline", template.transform);
        SceneKit.Set(d, "button", template.gameObject);
        SceneKit.Set(d, "maxButtons", 3);
        SceneKit.Set(d, "headerColor", new Color(0.2f, 0.4f, 0.7f));
        SceneKit.Set(d, "headerTextColor", Color.white);
        SceneKit.Set(d, "confirmColor", new Color(0.2f, 0.6f, 0.3f));
        SceneKit.Set(d, "textColor", Color.black);
    }

    static partial void BuildSettings()
    {
        gui.AddComponent<ScaleFactor>();
        SceneKit.Set(gui.GetComponent<ScaleFactor>(), "phoneScaleFactor", 1.5f);
        SceneKit.Set(gui.GetComponent<ScaleFactor>(), "iPhoneXScaleFactor", 2.5f);
        SceneKit.Set(dialogManager, "phoneScaleFactor", 1.5f);
        SceneKit.Set(dialogManager, "iPhoneXScaleFactor", 2.5f);
        SceneKit.Set(onboarding.GetComponent<OnboardingManager>(), "introSlides", new[] { "ob_welcome", "newsletter_popup" });

        // The top bar: settings and help buttons, and a title it drops below 900 units of width.
        HorizontalLayoutGroupWithDisabling bar = SceneKit.UI<HorizontalLayoutGroupWithDisabling>("Top Bar", gui.transform);
        Stretch(bar.transform, 0, 1, 0, 60);
        ToggleBase settingsButton = SceneKit.Toggle<ToggleBase>("Settings Button", bar.transform, "Settings");
        Button helpButton = SceneKit.Button("Help Button", bar.transform, "?");
        Text wideTitle = SceneKit.Text("Wide Title", bar.transform, "Anatomy");
        SceneKit.Set(bar, "m_Cutoffs", new[] { new HorizontalLayoutGroupWithDisabling.CutoffElement { cutoffSize = 900, objsToRemove = new[] { wideTitle.gameObject } } });

        BuildSettingsWindow(settingsButton);
        BuildHelp(helpButton, settingsButton.transform as RectTransform);
        BuildLayout();
    }

    static DialogManager dialogManager { get { return gui.GetComponentInChildren<DialogManager>(true); } }

    /// <summary>Anchors t across its parent's width (xMin..xMax) at the top, height h, or at the full height when top is 0.</summary>
    static RectTransform Stretch(Transform t, float xMin, float xMax, float top, float h)
    {
        RectTransform r = (RectTransform)t;
        r.anchorMin = new Vector2(xMin, h == 0 ? 0 : 1);
        r.anchorMax = new Vector2(xMax, 1);
        r.pivot = new Vector2(0, 1);
        r.sizeDelta = new Vector2(0, h);
        r.anchoredPosition = new Vector2(0, -top);
        return r;
    }

    /// <summary>
    /// The settings window: the option rows (language, subtitles, controls), the language list the menu fills from
    /// Localizer, the controls view behind the rows (shown when they hide), the back caret and the close button.
    /// </summary>
    static void BuildSettingsWindow(ToggleBase settingsButton)
    {
        SettingsMenu menu = SceneKit.UI<SettingsMenu>("Settings", gui.transform);
        LocalizedText title = SceneKit.UI<LocalizedText>("Settings Title", menu.transform);
        title.text = "settings";
        LocalizedText controls = SceneKit.UI<LocalizedText>("Controls View", menu.transform);
        controls.text = "controls_help";
        RectTransform core = SceneKit.UI<RectTransform>("Options", menu.transform);
        Button language = SceneKit.Button("Language", core);
        SceneKit.UI<LocalizedText>("Label", language.transform).text = "language";
        Text langDisplay = SceneKit.Text("Current Language", language.transform);
        ToggleBase subtitles = SceneKit.Toggle<ToggleBase>("Subtitles", core);
        SceneKit.UI<LocalizedText>("Label", subtitles.transform).text = "subtitles";
        Button controlsRow = SceneKit.Button("Controls", core);
        SceneKit.UI<LocalizedText>("Label", controlsRow.transform).text = "controls";
        ToggleGroupOverride languages = SceneKit.UI<ToggleGroupOverride>("Languages", menu.transform);
        languages.gameObject.SetActive(false);
        Button caret = SceneKit.Button("Back Caret", menu.transform, "<");
        caret.gameObject.SetActive(false);
        Button close = SceneKit.Button("Close", menu.transform, "X");

        ToggleBase option = SceneKit.Toggle<ToggleBase>("Language Option", null, "");
        Resources.RegisterPrefab("settings/language_option", option.gameObject);

        SceneKit.Set(menu, "window", menu.transform as RectTransform);
        SceneKit.Set(menu, "coreRegion", core);
        SceneKit.Set(menu, "languageRegion", languages);
        SceneKit.Set(menu, "backCarat", caret.gameObject);
        SceneKit.Set(menu, "langDisplay", langDisplay);
        SceneKit.Set(menu, "subtitlesOption", subtitles);
        SceneKit.Set(menu, "optionPrefab", option.gameObject);
        SceneKit.Set(menu, "optionHeight", 50f);
        SceneKit.Set(menu, "bgColors", new[] { Color.white, new Color(0.9f, 0.9f, 0.9f) });

        settingsButton.onValueChanged.AddPersistentListener(menu, "Open", settingsButton);
        language.onClick.AddPersistentListener(menu, "SetLanguageActive", true);
        controlsRow.onClick.AddPersistentListener(menu, "SetControlsActive", true);
        caret.onClick.AddPersistentListener(menu, "SetLanguageActive", false);
        close.onClick.AddPersistentListener(menu, "Close");
        menu.gameObject.SetActive(false);
    }

    /// <summary>
    /// The help overlay: the region the bubbles without a target go into (with the help link and a close button), the
    /// bubble prefab (a caption and its pointer line), and two groups: the top bar's (on) and the viewer's (off).
    /// </summary>
    static void BuildHelp(Button helpButton, RectTransform settingsButton)
    {
        HelpBubbleManager help = SceneKit.UI<HelpBubbleManager>("Help", gui.transform);
        RectTransform region = SceneKit.UI<RectTransform>("Help Region", help.transform);
        Button link = SceneKit.Button("Help Link", region, "Online help");
        link.onClick.AddPersistentListener(link.gameObject.AddComponent<OpenHelpURL>(), "OpenURL");
        SceneKit.Button("Close Help", region, "X").onClick.AddPersistentListener(help, "DeleteHelpBubbles");
        region.gameObject.SetActive(false);

        RectTransform bubble = SceneKit.UI<RectTransform>("Help Bubble", null);
        SceneKit.UI<Image>("Line", bubble);
        SceneKit.Text("Caption", bubble).rectTransform.sizeDelta = new Vector2(200, 40);
        Resources.RegisterPrefab("help/bubble", bubble.gameObject);

        HelpBubbleGroup topBarGroup = Group(help, "topBar", true, Bubble("Change the language and subtitles here.", settingsButton, new Vector2(0, -30), new Vector2(30, -40)),
            Bubble("Tap ? again whenever you are lost.", null, new Vector2(300, -200), new Vector2(-60, 0)));
        HelpBubbleGroup viewerGroup = Group(help, "viewer", false, Bubble("Collapse the left bar for more room.", null, new Vector2(100, -300), new Vector2(40, 30)));
        SceneKit.Set(help, "helpBubbleGroups", new[] { topBarGroup, viewerGroup });
        SceneKit.Set(help, "helpRegion", region);
        SceneKit.Set(help, "defaultHelpBubblePrefab", bubble.gameObject);
        SceneKit.Set(help, "helpButton", helpButton);
        helpButton.onClick.AddPersistentListener(help, "ActivateHelpBubbles");
    }

    static HelpBubbleGroup Group(HelpBubbleManager help, string id, bool on, params HelpBubbleData[] bubbles)
    {
        HelpBubbleGroup g = SceneKit.Obj<HelpBubbleGroup>(id + " Help", help.transform);
        g.id = id;
        SceneKit.Set(g, "m_IsGroupActive", on);
        SceneKit.Set(g, "bubblesData", bubbles);
        SceneKit.Set(g, "extraData", new ExtraBubbleData[0]);
        return g;
    }

    static HelpBubbleData Bubble(string caption, RectTransform target, Vector2 delta, Vector2 line)
    {
        HelpBubbleData b = new HelpBubbleData { linkedObject = target, delta = delta, lineVector = line };
        SceneKit.Set(b, "m_Caption", caption);
        return b;
    }

    /// <summary>
    /// The screen layout: the aspect manager (its size event resizes the side panel to the canvas height), the viewer's
    /// right bar stretched on phones, and the viewer's ViewerAnimator joined to its left bar and caret, the definition
    /// box, the landmark box and the visibility toolbar.
    /// </summary>
    static void BuildLayout()
    {
        ScreenAspectManager aspect = SceneKit.UI<ScreenAspectManager>("Screen Aspect", gui.transform);
        aspect.screenSizeChanged = new ScreenAspectManager.ScreenSizeDidChangeEvent();
        aspect.splitScreenToggled = new ScreenAspectManager.SplitScreenToggledEvent();
        RectTransform side = Stretch(SceneKit.UI<ScreenHeightResizer>("Side Panel", gui.transform).transform, 1, 1, 0, 300);
        side.sizeDelta = new Vector2(250, 300);
        aspect.screenSizeChanged.AddPersistentListener(side.GetComponent<ScreenHeightResizer>(), "OnResize");

        RectTransform rightBar = (RectTransform)viewer.transform.Find("Right Bar");
        rightBar.sizeDelta = new Vector2(200, 400);
        RightBarResizer right = rightBar.gameObject.AddComponent<RightBarResizer>();
        SceneKit.Set(right, "rects", new[] { rightBar });
        SceneKit.Set(right, "animLinks", new UIAnimationLinkBase[0]);

        ViewerAnimator va = viewer.GetComponent<ViewerAnimator>();
        Transform left = viewer.transform.Find("Left Bar");
        BasicUIAnimation leftBar = left.gameObject.AddComponent<BasicUIAnimation>();
        leftBar.startEnabled = true;
        SceneKit.Set(leftBar, "m_KeepActive", true);
        SceneKit.Set(leftBar, "links", new List<UIAnimationLink> { left.GetComponent<UIAnimationLinkBase>() });
        SceneKit.Set(va, "leftBar", leftBar);
        ContentBoxAnimation contentBox = gui.GetComponentsInChildren<ContentBoxAnimation>(true).First(a => a.animatorKey == "contentBox");
        SceneKit.Set(va, "contentBox", Slide(contentBox, "m_AnchoredPosition.y", 0, -400));
        Slide(va.landmarkContentBox, "m_AnchoredPosition.y", 0, -400);
        GameObject toolbar = viewer.GetComponentInChildren<VisibilityButtons>(true).gameObject;
        SceneKit.Set(va, "visibilityButtons", Link(toolbar, "m_AnchoredPosition.y", 0, -200));
        ToggleBase caret = viewer.transform.Find("Left Bar Caret").GetComponent<ToggleBase>();
        caret.isOn = true;
        caret.onValueChanged.AddPersistentListener(va, "AnimateLeftBar");
        aspect.splitScreenToggled.AddPersistentListener(va, "OnToggleSplit");
    }

    /// <summary>A panel (kept active, shown from the start) that slides its own rect's attribute from outValue to inValue.</summary>
    static T Slide<T>(T panel, string attribute, float inValue, float outValue) where T : BasicUIAnimation
    {
        panel.startEnabled = true;
        SceneKit.Set(panel, "m_KeepActive", true);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(300, 400);
        SceneKit.Set(panel, "links", new List<UIAnimationLink> { Link(panel.gameObject, attribute, inValue, outValue) });
        return panel;
    }

    /// <summary>go's link (its own, or a new one) slides its rect's attribute from outValue to inValue.</summary>
    static UIAnimationLinkBase Link(GameObject go, string attribute, float inValue, float outValue)
    {
        UIAnimationLinkBase link = go.GetComponent<UIAnimationLinkBase>() ?? go.AddComponent<UIAnimationLinkBase>();
        SceneKit.Set(link, "targetComponentName", "RectTransform");
        SceneKit.Set(link, "attribute", attribute);
        SceneKit.Set(link, "inValue", new UIAnimationLink.ValueData { value = inValue });
        SceneKit.Set(link, "outValue", new UIAnimationLink.ValueData { value = outValue });
        return link;
    }
}
