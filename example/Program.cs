// The host's part: plays Unity's player for the scripts. It builds the scene, runs the frame loop and takes typed
// commands for the user's input; what the program logs prints as it runs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the scene from standard input. Main builds it and lets it run three frames. It then reads
/// one command per line until quit, the end of input, or a quit request from the application.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed once at start, on help, and again after every unknown or badly formed command.
    /// </summary>
    const string Help = "Commands: press|move|release X Y, click X Y, dblclick X Y, rdrag X1 Y1 X2 Y2, wheel D, touch on|off, "
        + "ui NAME|TEXT, drag DX DY NAME, lang CODE, key KEY, type NAME TEXT, select ID|off ID|parent, frames N, size W H, split on|off, rect NAME, show, state, help, quit. "
        + "Start with W H DPI to run on another screen (e.g. 1334 750 326 for a phone)";

    public static void Main(string[] args)
    {
        // Exactly three arguments set the screen width, height and DPI before the scene is built;
        // any other count keeps the default screen. The DPI is parsed with the invariant culture,
        // so 326.5 reads the same under any locale.
        if (args.Length == 3)
        {
            Screen.SetSize(int.Parse(args[0]), int.Parse(args[1]));
            Screen.dpi = float.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture);
        }
        Scene.Build();
        // The scene runs its first three frames before the first command is read.
        Host.RunFrames(3);
        Console.WriteLine(Help);
        string line;
        // ReadLine returns null at the end of input, which ends the loop just as a quit request
        // from the application does.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces are dropped, so "click  10   20" gives three words. A blank line
            // gives none and is skipped below.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length > 0 && w[0] == "quit")
                break;
            try
            {
                // Run returns false only when the first word matches no command.
                if (w.Length > 0 && !Run(w))
                    Console.WriteLine("unknown command. " + Help);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // Bad numbers, missing words (w[1] on a one-word line) and unknown key names from
                // Enum.Parse land here. Any other exception leaves Main.
                Console.WriteLine("bad arguments. " + Help);
            }
        }
    }

    static bool Run(string[] w)
    {
        // Reads word i as a float in the invariant culture. An index past the line throws
        // IndexOutOfRangeException, which Main reports as bad arguments.
        float F(int i) => float.Parse(w[i], System.Globalization.CultureInfo.InvariantCulture);
        // Joins the words from index words onward, so names may hold spaces: "drag 5 0 Play
        // Button" gives rest(3) = "Play Button".
        string rest(int words) => string.Join(" ", w.Skip(words));
        switch (w[0])
        {
            case "press": UserInput.Press(F(1), F(2)); break;
            case "move": UserInput.Move(F(1), F(2)); break;
            case "release": UserInput.Release(F(1), F(2)); break;
            case "click": UserInput.Click(F(1), F(2)); break;
            case "dblclick": UserInput.DoubleClick(F(1), F(2)); break;
            case "rdrag": UserInput.RightDrag(F(1), F(2), F(3), F(4)); break;
            case "wheel": UserInput.Wheel(F(1)); break;
            // Any word other than "on" turns touch off.
            case "touch": UserInput.touch = w[1] == "on"; break;
            case "key": UserInput.Key(Enum.Parse<KeyCode>(w[1], true)); break;
            case "frames": Host.RunFrames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
            // Two frames follow a resize so the layout can respond before the next command.
            case "size": Screen.SetSize(int.Parse(w[1]), int.Parse(w[2])); Host.RunFrames(2); break;
            case "split": ScreenAspectManager.instance.splitScreenToggled.Invoke(w[1] == "on"); Host.RunFrames(2); break;
            case "rect":
                // The cast yields null for an object that has a plain Transform, which reports it
                // as not found.
                RectTransform r = FindActive(rest(1))?.transform as RectTransform;
                Console.WriteLine(r == null ? "no active object named " + rest(1) : $"{rest(1)}: position {r.anchoredPosition} size {r.rect.size}; canvas {ScaleFactor.canvasSize} scale {ScaleFactor.scale}");
                break;
            case "show": Show(); break;
            case "state": State(); break;
            case "help": Console.WriteLine(Help); break;
            case "ui":
                if (!EventSystem.HostClick(FindActive(rest(1))))
                    Console.WriteLine("no active object named " + rest(1));
                // The 40 frames run whether or not the click found its object.
                Host.RunFrames(40);
                break;
            case "lang": Localizer.SetLanguage(w[1]); Host.RunFrames(5); break;
            case "drag":
                if (!EventSystem.HostDrag(FindActive(rest(3)), new Vector2(F(1), F(2))))
                    Console.WriteLine("no active object named " + rest(3));
                Host.RunFrames(10);
                break;
            case "type":
                // Here the field name is the single word w[1] and the typed text is everything
                // after it.
                InputField field = FindActive(w[1])?.GetComponent<InputField>();
                if (field == null || !field.HostType(rest(2)))
                    Console.WriteLine("no active input field named " + w[1]);
                Host.RunFrames(2);
                break;
            case "select":
                SelectionFunctions s = SelectionFunctions.instance;
                // "parent" needs a last-selected object whose parent's ID is an active structure.
                // Every other form checks the last word: "select off Bone~1" and "select Bone~1"
                // both test Bone~1. The ! on a UnityEngine.Object is true when it is null or
                // destroyed.
                if (w[1] == "parent" ? !s.lastSelectedObject || !SystemLoader.instance.activeStructures.ContainsKey(s.lastSelectedObject.transform.parent.gameObject.GetID()) : !SystemLoader.instance.activeStructures.ContainsKey(w[w.Length - 1]))
                    Console.WriteLine("nothing selected, or no structure with that ID");
                else if (w[1] == "parent")
                    s.SelectParent(s.lastSelectedObject.transform.parent, true);
                else if (w[1] == "off")
                    s.DeselectObjectByID(w[2], true);
                else
                    s.SelectObjectByID(w[1], true);
                Host.RunFrames(2);
                break;
            default: return false;
        }
        return true;
    }

    static GameObject FindActive(string name)
    {
        // Searches only active objects, because GetComponentsInChildren skips inactive ones. It
        // matches the object name, or a Text whose text equals the name once spaces and commas are
        // trimmed. The first match in root order wins.
        return Host.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).FirstOrDefault(t => t.name == name || t.GetComponent<Text>()?.text.Trim(' ', ',') == name)?.gameObject;
    }

    /// <summary>The active UI under GUI: texts, input fields, toggles (on/off) and buttons (greyed when not interactable).</summary>
    static void Show()
    {
        foreach (Transform t in Scene.gui.GetComponentsInChildren<Transform>())
        {
            // The order of the checks matters. A panel wins over anything else on the same object.
            // A Text inside an input field is skipped because the field already prints its text in
            // brackets. Objects that match none print nothing.
            string what = t.GetComponent<UIAnimation>() is UIAnimation a ? "(panel " + a.animatorKey + ")"
                : t.GetComponent<InputField>() is InputField f ? "[" + f.text + "]"
                : t.GetComponent<Text>() is Text x && x.GetComponentInParent<InputField>() == null ? "\"" + x.text + "\""
                : t.GetComponent<ToggleBase>() is ToggleBase g ? (g.isOn ? "(on)" : "(off)") + (g.interactable ? "" : " greyed")
                : t.GetComponent<Button>() is Button b ? "(button)" + (b.interactable ? "" : " greyed") : null;
            if (what != null)
                Console.WriteLine(t.name + " " + what);
        }
    }

    /// <summary>The body viewer: selection, camera, body, input and culling, and each structure's layer, renderer and material.</summary>
    static void State()
    {
        SelectionFunctions selection = SelectionFunctions.instance;
        ObjectInspectionCamera cam = ObjectInspectionCamera.instance;
        Console.WriteLine("selected: [" + string.Join(", ", selection.selectedObjects.Select(o => o.name)) + "] last: " + (selection.lastSelectedObject ? selection.lastSelectedObject.name : "none"));
        Console.WriteLine($"camera: x={cam.x:0.##} y={cam.y:0.##} distance={cam.distance:0.##} pivot={cam.pivotPosition} animating={CameraFunctions.instance.animating} body={Main_VB.instance.fullBody.transform.position}");
        // Bit i of the mask set means layer i is drawn. A mask of 5 (bits 0 and 2) lists
        // layerNames[0] and layerNames[2]. Only layers below layerNames.Length are tested.
        int mask = Main_VB.instance.mainCamera.cullingMask;
        // Input counts as on only when the buttons are displayed and the timeline manager is
        // initialized.
        Console.WriteLine("input: " + (Main_VB.instance.displayButtons && TimelineManagerFunctions.instance.initialized ? "on" : "off") + "  camera draws: "
            + string.Join(",", Enumerable.Range(0, Scene.layerNames.Length).Where(i => (mask & (1 << i)) != 0).Select(i => Scene.layerNames[i])));
        // Includes inactive objects, and keeps only those whose name contains "~".
        foreach (Transform t in Scene.anatomy.GetComponentsInChildren<Transform>(true).Where(t => t.name.Contains("~")))
        {
            Renderer r = t.GetComponent<Renderer>();
            // An object without a Renderer prints as a group. Otherwise it prints shown or hidden,
            // the shared material's name and the tag.
            Console.WriteLine("  " + t.name + " " + Scene.layerNames[t.gameObject.layer] + (r == null ? " group" : (r.enabled ? " shown " : " hidden ") + r.sharedMaterial.name + " " + t.tag));
        }
    }
}
