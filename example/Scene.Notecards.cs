// The notecard tools: the viewer's tool buttons (favourite, save as notecard with its name field, text box, draw, done,
// email, screenshot), the notes layer with its text box template and the drawing layer, the "view saved" banner and
// the notecard viewer. Its tool buttons go into the right bar the viewers' part builds.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    static partial void BuildNotecards()
    {
        AssetViewerManager avm = viewer.GetComponent<AssetViewerManager>();
        if (gui.GetComponentInChildren<EventSystem>(true) == null)
            gui.AddComponent<EventSystem>();

        // The right bar: the main buttons (favourite, tools) and the tools set they switch to (text box, draw, done,
        // email, screenshot); the save toggle opens the name field and Save button.
        Transform bar = Fill(avm, "rightBar", () => SceneKit.UI<LayoutElement>("Right Bar", viewer.transform)).transform;
        SceneKit.Set(bar.GetComponent<LayoutElement>(), "m_MinWidth", 200f);
        Transform main = Panel("Main Buttons", bar, "mainButtons", true), tools = Panel("Tool Buttons", bar, "buttonSet1", false);
        SceneKit.Set(avm, "mainButtons", new[] { main.gameObject.AddComponent<CanvasGroup>() });
        SceneKit.Set(avm, "mainButtonsAnims", new UIAnimationLinkReversible[0]);
        Fill(avm, "favoriteButton", () => SceneKit.Toggle<ToggleBase>("Favorite", main, "Favorite")).onValueChanged.AddPersistentListener(avm, "ToggleFavorites");
        SceneKit.Button("Tools", main, "Tools").onClick.AddPersistentListener(avm, "TransitionToButtonSet", "buttonSet1");
        ToggleBase save = Fill(avm, "noteFavoriteButton", () => SceneKit.Toggle<ToggleBase>("Save Notecard", tools));
        save.gameObject.SetActive(false); // shown in notes mode
        GameObject savePanel = SceneKit.UI<RectTransform>("Save Panel", bar).gameObject;
        savePanel.SetActive(false);
        save.onValueChanged.AddPersistentListener(savePanel, "SetActive");
        Fill(avm, "noteFavoriteNameField", () => Field("NoteName", savePanel.transform));
        SceneKit.Button("Save", savePanel.transform, "Save").onClick.AddPersistentListener(avm, "SaveNotecard");
        SceneKit.Button("Text Box", tools, "T").onClick.AddPersistentListener(avm, "AddTextbox");
        Fill(avm, "drawToggle", () => SceneKit.Toggle<ToggleBase>("Draw", tools, "Draw")).onValueChanged.AddPersistentListener(avm, "ToggleDrawMode");
        Button back = Fill(avm, "toolsMenuBackBtn", () => SceneKit.Button("Tools Back", tools));
        back.onClick.AddPersistentListener(avm, "ToolsBackFunctionality");
        Fill(avm, "toolsMenuBackBtnText", () => SceneKit.UI<LocalizedText>("Label", back.transform)).text = "back";
        SceneKit.Button("Email", tools, "Email").onClick.AddPersistentListener(avm, "EmailButton");
        SceneKit.Button("Screenshot", tools, "Save to Photos").onClick.AddPersistentListener(avm, "SaveButton");

        // Notes layer: text boxes are copies of an inactive template, and the drawing layer.
        NotecardManager notes = notecards.GetComponent<NotecardManager>();
        InputField box = Field("Note", notecards.transform);
        box.gameObject.SetActive(false);
        SceneKit.Set(notes, "textboxTemplate", box);
        TelestraterManager drawing = SceneKit.UI<TelestraterManager>("Drawing", notecards.transform);
        SceneKit.Set(drawing, "drawer", drawing.gameObject.AddComponent<LineDrawer>());
        SceneKit.Set(notes, "telestrater", drawing);

        // The banner slides in by its width, holds, and slides back.
        GameObject banner = SceneKit.UI<RectTransform>("Banner", gui.transform).gameObject;
        banner.AddComponent<Animation>().clip = new AnimationClip();
        ((RectTransform)banner.transform).sizeDelta = new Vector2(300, 40);
        SceneKit.Text("Message", banner.transform);
        BannerMessageAnimator bannerAnim = banner.AddComponent<BannerMessageAnimator>();
        SceneKit.Set(bannerAnim, "animationTime", 0.3f);
        SceneKit.Set(bannerAnim, "waitTime", 1f);

        // The favourites tab and the edit button of the home list.
        AssetsScroll list = gui.GetComponentInChildren<AssetsScroll>(true);
        ToggleBase edit = Fill<ToggleBase>(list, "favoriteEditButton", null);
        edit.onValueChanged.AddPersistentListener(list, "ToggleFavoritesEditMode");
        SceneKit.UI<LocalizedText>("Edit Label", edit.transform).text = "edit";

        // The notecard viewer wakes outside its panel (the animator hides panels before they wake).
        NotecardViewer cardViewer = SceneKit.UI<NotecardViewer>("Notecard Viewer", gui.transform);
        BasicUIAnimation cardPanel = SceneKit.UI<BasicUIAnimation>("Notecard Panel", cardViewer.transform);
        SceneKit.Set(cardPanel, "m_AnimatorKey", "notecardViewer");
        SceneKit.Set(cardViewer, "title", SceneKit.Text("Notecard Title", cardPanel.transform));
        SceneKit.Set(cardViewer, "picture", SceneKit.UI<Image>("Picture", cardPanel.transform));
    }

    static Transform Panel(string name, Transform parent, string key, bool shown)
    {
        BasicUIAnimation panel = SceneKit.UI<BasicUIAnimation>(name, parent);
        SceneKit.Set(panel, "m_AnimatorKey", key);
        panel.startEnabled = shown;
        return panel.transform;
    }

    static InputField Field(string name, Transform parent)
    {
        InputField f = SceneKit.UI<InputField>(name, parent);
        f.textComponent = SceneKit.Text("Text", f.transform);
        return f;
    }

    /// <summary>The inspector field's value; when it is unset, make() builds it and the field is set.</summary>
    static T Fill<T>(object target, string field, Func<T> make) where T : class
    {
        FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        object value = f.GetValue(target);
        if (value != null && !(value is UnityEngine.Object o && o == null))
            return (T)value;
        T made = make();
        f.SetValue(target, made);
        return made;
    }
}
