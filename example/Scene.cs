// The main scene, as Unity's editor would hold it: the roots the scripts find by name, the managers with their
// inspector fields, the tags and layers, and the full_body scene content. Each part of the program adds its own
// objects in a Build<Part> method (in Scene.<Part>.cs); the scene wakes once it is whole.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "SelectedLayer", "FemaleLayer", "MaleLayer" };

    public static GameObject body, gui, guiCamera, mainCamera;
    /// <summary>The anatomy container under Body that the loaded structures go into.</summary>
    public static Transform anatomy;
    /// <summary>GUI objects that several parts fill: the asset viewer, the onboarding panel, the notecard overlay.</summary>
    public static GameObject viewer, onboarding, notecards;

    public static void Build()
    {
        BuildCore();
        BuildBody();
        BuildCameras();
        BuildGUI();
        BuildCameraTools();
        BuildVisibility();
        BuildHome();
        BuildViewers();
        BuildNotecards();
        BuildQuizzes();
        BuildDialogs();
        BuildSettings();
        // Main_VB wakes with the managers on the main camera and finds the body and the cameras; the GUI wakes last,
        // so its scripts find the managers.
        foreach (GameObject root in new[] { body, guiCamera, mainCamera, gui })
            root.SetActive(true);
    }

    static partial void BuildVisibility();
    static partial void BuildHome();
    static partial void BuildViewers();
    static partial void BuildNotecards();
    static partial void BuildQuizzes();
    static partial void BuildDialogs();
    static partial void BuildSettings();

    /// <summary>Tags and layers the scripts use, and the four roots (asleep until the scene is whole).</summary>
    static void BuildCore()
    {
        foreach (string tag in new[] { "selectionLight", "xmlObject", "secretObject", "solidObject", "transObject" })
            Host.RegisterTag(tag);
        for (int i = 8; i < layerNames.Length; i++)
            Host.RegisterLayer(layerNames[i], i);
        body = Root(new GameObject("Body"));
        guiCamera = Root(new GameObject("GUI Camera"));
        mainCamera = Root(new GameObject("Main Camera"));
        gui = Root(new GameObject("GUI", typeof(RectTransform)));
    }

    static GameObject Root(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>Body with its anatomy container; full_body is the scene content SystemLoader loads into it.</summary>
    static void BuildBody()
    {
        anatomy = SceneKit.Obj("Anatomy", body.transform).transform;
        Host.RegisterScene("full_body", BuildFullBody);
    }

    /// <summary>
    /// A small body facing the main camera: skull, hyoid, the ribs (a group of two), and a female-only and a male-only
    /// organ in the same place.
    /// </summary>
    static void BuildFullBody()
    {
        Material bone = Mat("Bone", new Color(0.9f, 0.85f, 0.7f)), organ = Mat("Organ", new Color(0.8f, 0.3f, 0.3f));
        Transform component = SceneKit.Obj("component").transform;
        Part("Skull#~000100", component, new Vector3(0, 2.5f, 0), Vector3.one, bone);
        Part("Hyoid bone#@~000500", component, new Vector3(0, 1.7f, 0), new Vector3(0.4f, 0.2f, 0.2f), bone);
        Transform ribs = SceneKit.Obj("Ribs#~000200", component).transform;
        Part("Left ribs#~000201", ribs, new Vector3(-0.75f, 0.6f, 0), new Vector3(0.6f, 1.2f, 0.6f), bone);
        Part("Right ribs#~000202", ribs, new Vector3(0.75f, 0.6f, 0), new Vector3(0.6f, 1.2f, 0.6f), bone);
        Part("Uterus#female~000300", component, new Vector3(0, -1, 0), new Vector3(0.8f, 0.8f, 0.8f), organ);
        Part("Prostate#male~000400", component, new Vector3(0, -1, 0), new Vector3(0.8f, 0.8f, 0.8f), organ);
    }

    static Material Mat(string name, Color color)
    {
        return new Material(Shader.Find("Standard")) { name = name, color = color };
    }

    static void Part(string name, Transform parent, Vector3 position, Vector3 size, Material material)
    {
        GameObject go = SceneKit.Obj(name, parent, position);
        go.transform.localScale = size;
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        go.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// The main camera with its lights, sound and orbit camera, and the body viewer's managers (on it, as the roots
    /// Main_VB keeps alive hold everything); the GUI camera.
    /// </summary>
    static void BuildCameras()
    {
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<AudioSource>();
        SceneKit.Obj<Light>("Light", mainCamera.transform);
        Light selectionLight = SceneKit.Obj<Light>("Selection Light", mainCamera.transform);
        selectionLight.tag = "selectionLight";
        selectionLight.cullingMask = 1 << 8;
        ObjectInspectionCamera orbit = mainCamera.AddComponent<ObjectInspectionCamera>();
        orbit.initDistance = orbit.distanceMax = 10;
        SceneKit.Set(mainCamera.AddComponent<Main_VB>(), "FPSScript", mainCamera.AddComponent<FPSCounter>());
        SystemLoader loader = mainCamera.AddComponent<SystemLoader>();
        SceneKit.Set(loader, "m_AnatomyContainer", anatomy);
        SceneKit.Set(loader, "m_ColorManager", new ColorManager { revealSecretShader = Shader.Find("Custom/Reveal Secret"), transSecretShader = Shader.Find("Custom/Transparent Secret") });
        mainCamera.AddComponent<SelectionFunctions>();
        mainCamera.AddComponent<CameraFunctions>();
        mainCamera.AddComponent<KeyboardMouseFunctions>();
        mainCamera.AddComponent<TimelineManagerFunctions>();
        mainCamera.AddComponent<MobileControlFunctions>();
        mainCamera.AddComponent<AnalyticsWrapper>();
        mainCamera.AddComponent<AppStart>();
        guiCamera.AddComponent<Camera>();
    }

    /// <summary>
    /// The canvas with its event system and animator, the home panel (shown from the start), and what the body
    /// viewer's input checks reach: the asset viewer, the onboarding panel and the notecard overlay.
    /// </summary>
    static void BuildGUI()
    {
        gui.AddComponent<Canvas>();
        gui.AddComponent<CanvasScaler>();
        gui.AddComponent<GUIMisc>();
        gui.AddComponent<UIAnimator>().GetComponent<Animation>().clip = new AnimationClip();
        BasicUIAnimation home = SceneKit.UI<BasicUIAnimation>("Home", gui.transform);
        SceneKit.Set(home, "m_AnimatorKey", "home");
        home.startEnabled = true;

        AssetViewerManager assets = SceneKit.UI<AssetViewerManager>("Viewer", gui.transform);
        viewer = assets.gameObject;
        SceneKit.Set(assets, "noteFavoriteButton", SceneKit.Toggle<ToggleBase>("Save Notecard", viewer.transform));
        LiveLabelImage image = SceneKit.UI<LiveLabelImage>("Image", viewer.transform);
        image.gameObject.AddComponent<ToggleBase>();
        SceneKit.Set(assets, "m_ImageView", image);
        SceneKit.Set(assets, "inputBlockingPanel", SceneKit.UI<Image>("Input Blocker", gui.transform).gameObject);

        OnboardingManager tips = SceneKit.UI<OnboardingManager>("Onboarding", gui.transform);
        onboarding = tips.gameObject;
        Image panel = SceneKit.UI<Image>("Panel", onboarding.transform);
        panel.gameObject.SetActive(false);
        SceneKit.Set(tips, "panel", panel.gameObject);
        SceneKit.Set(tips, "tipText", SceneKit.Text("Tip", panel.transform));
        SceneKit.Set(tips, "nextButton", SceneKit.Button("Next", panel.transform, "OK"));

        notecards = SceneKit.UI<NotecardManager>("Notecards", gui.transform).gameObject;
    }

    /// <summary>The viewer's camera buttons: preset moves and orbits (timed and instant) and the pan switch.</summary>
    static void BuildCameraTools()
    {
        Transform tools = SceneKit.UI<RectTransform>("Camera Tools", viewer.transform);
        CameraFunctions camera = mainCamera.GetComponent<CameraFunctions>();
        foreach ((string name, string method, string arg) in new[] { ("Front", "CameraMove", "0,0,10,1"), ("Back", "CameraMove", "180,0,10,0"),
            ("Turn Left", "CameraOrbit", "-45,0,1,1"), ("Zoom In", "CameraOrbit", "0,0,0.5,0") })
            SceneKit.Button(name, tools, name).onClick.AddPersistentListener(camera, method, arg);
        SceneKit.Toggle<ToggleBase>("Pan", tools, "Pan").onValueChanged.AddPersistentListener(mainCamera.GetComponent<Main_VB>(), "TogglePan");
    }
}
