// The viewer: AssetViewerManager on the "Viewer" panel (UIAnimationCopySource) with one UIAnimationCopy per kind of
// item (anatomyViewer, landmarkViewer, imageViewer, movieViewer), the left bar (title, description, links), the image
// view, the slide strip, the movie screen, prev/next, the section-complete panel, the landmark box and the right bar
// (filled by the notecard tools). The visibility toolbar and the definition box (Scene.Visibility.cs) join it here.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    static partial void BuildViewers()
    {
        // The viewer wakes with the scene, then hides until an item opens; each kind of item shows its own copy panel.
        viewer.AddComponent<CanvasGroup>();
        var source = viewer.AddComponent<UIAnimationCopySource>();
        AnimatedBy(source, viewer, "", true, 1200, 0);
        var area = (RectTransform)viewer.transform;
        area.anchorMin = Vector2.zero;
        area.anchorMax = Vector2.one;
        area.sizeDelta = Vector2.zero;
        area.anchoredPosition = new Vector2(1200, 0);
        source.leftBarFader = Ui("Left Bar", viewer.transform, 0, 0, 300, 600, typeof(CanvasGroup), typeof(LayoutElement)).GetComponent<CanvasGroup>();
        source.backgroundFader = Ui("Background", viewer.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        source.backgroundFader.gameObject.SetActive(false);
        // the visibility toolbar's refresh button and multi-select switch
        source.refreshButton = viewer.transform.Find("Refresh").GetComponent<Button>();
        source.notesButtons = new Selectable[0];
        var multi = viewer.GetComponentInChildren<VisibilityButtons>(true).transform.Find("Multi Select").GetComponent<ColorAndSpriteToggle>();
        source.multiSelectButton = multi;
        foreach (string key in new[] { "anatomyViewer", "landmarkViewer", "imageViewer", "movieViewer" })
        {
            GameObject ui = Ui(char.ToUpper(key[0]) + key.Substring(1) + "UI", viewer.transform, typeof(CanvasGroup), typeof(UIAnimationEvent));
            var copy = ui.AddComponent<UIAnimationCopy>();
            SceneKit.Set(copy, "m_AnimatorKey", key);
            SceneKit.Set(copy, "animToCopy", source);
            copy.startEnabled = true; // awake from the start, so each has its UIAnimationEvent when first shown, then hidden
            ui.AddComponent<HiddenAfterWake>();
            SceneKit.Set(copy, "m_RefreshButtonStateWhenIn", key == "anatomyViewer");
            SceneKit.Set(copy, "m_MultiSelectButtonStateWhenIn", key == "anatomyViewer");
        }

        Transform left = source.leftBarFader.transform;
        var leftSlide = left.gameObject.AddComponent<UIAnimationLinkBase>();
        SceneKit.Set(leftSlide, "targetComponentName", "RectTransform");
        SceneKit.Set(leftSlide, "attribute", "m_AnchoredPosition.x");
        SceneKit.Set(leftSlide, "inValue", new UIAnimationLink.ValueData());
        SceneKit.Set(leftSlide, "outValue", new UIAnimationLink.ValueData { value = -300 });
        var resizer = left.gameObject.AddComponent<LeftBarResizer>();
        SceneKit.Set(resizer, "leftBarToggle", Toggle("Left Bar Caret", viewer.transform));
        SceneKit.Set(resizer, "leftBarLink", leftSlide);
        var avm = viewer.GetComponent<AssetViewerManager>();
        avm.multiSelectButton = multi;
        SceneKit.Set(avm, "title", Label("Title", left));
        ScrollRect desc = Ui("Description", left, typeof(ScrollRect)).GetComponent<ScrollRect>();
        desc.viewport = (RectTransform)desc.transform;
        desc.content = (RectTransform)Ui("Content", desc.transform).transform;
        SceneKit.Set(avm, "scrollRegion", desc);
        SceneKit.Set(avm, "content", Label("Text", desc.content));
        var links = Ui("Links", left, typeof(ToggleGroupOverride)).GetComponent<ToggleGroupOverride>();
        links.allowSwitchOff = true;
        SceneKit.Set(avm, "linkBox", links);
        GameObject link = Ui("Link", null, typeof(Text));
        link.AddComponent<ColorAndSpriteToggle>();
        SceneKit.Set(avm, "linkPrefab", link);
        foreach ((string name, string field, string method) in new[] { ("PrevButton", "prevButton", "GoToPreviousAsset"), ("NextButton", "nextButton", "GoToNextAsset") })
        {
            Button b = Ui(name, viewer.transform, typeof(Button)).GetComponent<Button>();
            b.onClick.AddPersistentListener(avm, method);
            SceneKit.Set(avm, field, b);
        }
        // swipes worked out from Input: FingerGestures (next and previous item) and the slides' own
        viewer.AddComponent<PointerGestures>();
        viewer.AddComponent<QuabeVo.EventSystem.Controls.Controls>();
        SceneKit.Set(avm, "leftBar", left.GetComponent<LayoutElement>());
        GameObject main = Ui("MainRegion", viewer.transform, 300, 0, 900, 600, typeof(LayoutElement));
        SceneKit.Set(avm, "mainRegion", main.GetComponent<LayoutElement>());
        SceneKit.Set(avm, "mainCanvasRectTransform", (RectTransform)gui.transform);

        // Illustration and slide images, labels toggle, fullscreen exit.
        // The picture, in the image viewer's panel, lies over the main region, anchored at the canvas's top-left corner
        // as its fullscreen link needs.
        GameObject image = viewer.transform.Find("Image").gameObject;
        var picture = (RectTransform)image.transform;
        picture.SetParent(viewer.transform.Find("ImageViewerUI"), false);
        picture.anchorMin = picture.anchorMax = new Vector2(0, 1);
        picture.anchoredPosition = new Vector2(750, -300);
        picture.sizeDelta = new Vector2(900, 600);
        image.GetComponent<ToggleBase>().onValueChanged.AddPersistentListener(avm, "ToggleImageFullscreen");
        // "image": fullscreen (in) spreads the picture over the canvas; out puts it back where it was.
        var full = image.AddComponent<BasicUIAnimation>();
        SceneKit.Set(full, "m_AnimatorKey", "image");
        full.startEnabled = true;
        SceneKit.Set(full, "m_KeepActive", true);
        SceneKit.Set(full, "links", new System.Collections.Generic.List<UIAnimationLink> { image.AddComponent<UIAnimationLinkFullscreen>() });
        SceneKit.Set(avm, "m_SlideshowImage", Ui("SlideImage", main.transform, 900, 0, 900, 600, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
        ToggleBase labels = Toggle("LabelsToggle", viewer.transform);
        labels.onValueChanged.AddPersistentListener(avm, "ImageLabelsToggle");
        labels.gameObject.SetActive(false); // the slideshow shows it for a slide with toggleable labels
        avm.imageLabelsToggle = labels;
        Button leave = Ui("LeaveFullscreen", viewer.transform, typeof(Button)).GetComponent<Button>();
        leave.onClick.AddPersistentListener(avm, "ResetImage");
        leave.gameObject.SetActive(false);
        SceneKit.Set(avm, "leaveImageFullscreenButton", leave);

        // Slide strip: toggles per slide, made from the prefab.
        GameObject slides = Ui("SlideshowViewerUI", main.transform);
        slides.AddComponent<HiddenAfterWake>(); // shown for a show of several slides
        avm.SlideshowViewerUI = slides;
        ScrollRect stripScroll = Ui("Strip", slides.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        stripScroll.viewport = (RectTransform)stripScroll.transform;
        GameObject strip = Ui("SlideToggles", stripScroll.transform, typeof(ToggleGroupOverride));
        stripScroll.content = (RectTransform)strip.transform;
        foreach ((string name, string method) in new[] { ("PrevSlide", "TransitionToPreviousSlide"), ("NextSlide", "TransitionToNextSlide") })
            Ui(name, slides.transform, typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(avm, method);
        avm.slideshowToggle = Toggle("SlideToggle", null);
        avm.slideshowToggleList = new System.Collections.Generic.List<ColorAndSpriteToggle>();
        var stgm = slides.AddComponent<SlideshowToggleGroupManager>();
        stgm.slideshowToggleLayout = strip;
        SceneKit.Set(stgm, "strip", stripScroll);
        SceneKit.Set(stgm, "viewRects", new[] { (RectTransform)image.transform });
        SceneKit.Set(stgm, "mainRegion", (RectTransform)main.transform);
        SceneKit.Set(stgm, "leftBar", (RectTransform)left);

        Button movie = Ui("MovieScreen", viewer.transform.Find("MovieViewerUI"), 300, 0, 900, 600, typeof(UnityEngine.UI.Image), typeof(Button)).GetComponent<Button>();
        movie.targetGraphic = movie.GetComponent<UnityEngine.UI.Image>();
        SceneKit.Set(avm, "movieScreen", movie);
        SceneKit.UI<MoviePlayer>("MoviePlayer", viewer.transform);

        // The definition box follows selections in the 3D viewer; the landmark box (name of the picked landmark) in
        // the bone views' landmark viewer. The femur's scene: a bone split into its shaft and an empty pivot, as models come.
        viewer.transform.Find("Content Box Frame").SetParent(viewer.transform.Find("AnatomyViewerUI"), false);
        var frame = Ui("Landmark Box", viewer.transform.Find("LandmarkViewerUI"), 900, 0, 300, 200).AddComponent<ContentBoxAnimation>();
        AnimatedBy(frame, frame.gameObject, "landmarkContentBox", true, 0, -200);
        var marks = Ui("Landmark Box Content", frame.transform, typeof(LandmarkBoxManager)).GetComponent<LandmarkBoxManager>();
        SceneKit.Set(marks, "m_AnimatorKey", "landmarkBoxContent");
        marks.startEnabled = true;
        SceneKit.Set(marks, "title", Label("Title", marks.transform));
        SceneKit.Set(marks, "latin", Label("Latin", marks.transform));
        SceneKit.Set(marks, "soundButton", Ui("Sound", marks.transform, typeof(Button)).GetComponent<Button>());
        ScrollRect def = Ui("Definition", marks.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        def.viewport = (RectTransform)def.transform;
        def.content = (RectTransform)Ui("Content", def.transform).transform;
        SceneKit.Set(marks, "definition", def);
        SceneKit.Set(marks, "definitionText", Label("Text", def.content));
        SceneKit.Set(viewer.AddComponent<ViewerAnimator>(), "landmarkContentBox", frame);
        Host.RegisterScene("femur", () =>
        {
            Transform root = SceneKit.Obj("femur_scene").transform;
            Transform femur = SceneKit.Obj("Femur#~femur", root).transform;
            Part("Femur shaft#~femur_shaft", femur, new Vector3(0, 0.8f, 0), new Vector3(0.3f, 1.6f, 0.3f), Mat("Leg Bones", Color.white));
            SceneKit.Obj("Femur pivot", femur);
        });

        // Section complete: to the quiz, to the checklist, to the next chapter.
        GameObject done = Ui("SectionComplete", viewer.transform);
        SceneKit.Set(avm, "sectionCompleteRegion", done);
        SceneKit.Set(avm, "toQuizButton", Ui("ToQuiz", done.transform, typeof(Button)).GetComponent<Button>());
        SceneKit.Set(avm, "toChecklistButton", Ui("ToChecklist", done.transform, typeof(Button)).GetComponent<Button>());
        SceneKit.Set(avm, "toNextChapterButton", Ui("ToNextChapter", done.transform, typeof(Button)).GetComponent<Button>());

        // Right bar: the notecard tools fill it (Scene.Notecards.cs).
        SceneKit.Set(avm, "rightBar", Ui("Right Bar", viewer.transform, typeof(LayoutElement)).GetComponent<LayoutElement>());
        // hidden after its copies, which hide themselves first
        viewer.AddComponent<HiddenAfterWake>();
    }
}

/// <summary>
/// Hides its object after the first frame's Start calls. The viewer and its copy panels wait hidden until an item opens,
/// yet their scripts must wake with the scene (the viewer manager's instance, its language and swipe listeners, each
/// copy's animation event listeners); a panel that Unity saves hidden never wakes, so they are saved shown and hide here.
/// </summary>
public class HiddenAfterWake : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
