// The modal dialog, for the notecard jobs until the dialogs' part (issue 10, BuildDialogs) is merged: drop this file
// then. Title, message, input row, error row, hyperlink row and a button template cloned per button.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    static partial void BuildDialogs()
    {
        DialogManager d = SceneKit.UI<DialogManager>("Dialog", gui.transform);
        d.gameObject.AddComponent<CanvasGroup>();
        SceneKit.Set(d, "header", SceneKit.UI<Image>("Header", d.transform));
        SceneKit.Set(d, "headerText", SceneKit.Text("Title", d.transform));
        SceneKit.Set(d, "messageText", SceneKit.Text("Message", d.transform));
        InputField field = Field("Input", SceneKit.UI<RectTransform>("Input Row", d.transform));
        SceneKit.Set(d, "inputField", field);
        SceneKit.Set(d, "inputFieldObject", field.gameObject);
        SceneKit.Set(d, "inputFieldPlaceholderText", SceneKit.Text("Placeholder", field.transform));
        SceneKit.Set(d, "errorTextObject", SceneKit.Text("Error", SceneKit.UI<RectTransform>("Error Row", d.transform)));
        Text link = SceneKit.Text("Link", SceneKit.UI<RectTransform>("Link Row", d.transform));
        link.gameObject.AddComponent<Button>().targetGraphic = link;
        SceneKit.Set(d, "hyperlinkButton", link.gameObject);
        Button template = SceneKit.Button("Button", SceneKit.UI<RectTransform>("Buttons", d.transform), "");
        SceneKit.UI<Image>("Outline", template.transform);
        SceneKit.Set(d, "button", template.gameObject);
        SceneKit.Set(d, "maxButtons", 3);
    }
}
