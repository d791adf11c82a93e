// The viewer: AssetViewerManager on the "Viewer" panel (UIAnimationCopySource) with one UIAnimationCopy per kind of
// item (anatomyViewer, landmarkViewer, imageViewer, movieViewer), the left bar (title, description, links), the image
// view, the slide strip, the movie screen, prev/next and the section-complete panel; then the UIAnimator wakes.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void BuildViewers()
    {
        GameObject viewer = Ui("Viewer", uiRoot.transform, typeof(CanvasGroup));
        var source = viewer.AddComponent<UIAnimationCopySource>();
        AnimatedBy(source, viewer, "", true, 1200, 0);
        source.leftBarFader = Ui("LeftBar", viewer.transform, 0, 0, 300, 600, typeof(CanvasGroup), typeof(LayoutElement)).GetComponent<CanvasGroup>();
        source.backgroundFader = Ui("Background", viewer.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        source.backgroundFader.gameObject.SetActive(false);
        source.refreshButton = Ui("RefreshButton", viewer.transform, typeof(Button)).GetComponent<Button>();
        source.notesButtons = new Selectable[0];
        var multi = Toggle("MultiSelectButton", viewer.transform);
        source.multiSelectButton = multi;
        foreach (string key in new[] { "anatomyViewer", "landmarkViewer", "imageViewer", "movieViewer" })
        {
            GameObject ui = Ui(char.ToUpper(key[0]) + key.Substring(1) + "UI", viewer.transform, typeof(CanvasGroup), typeof(UIAnimationEvent));
            var copy = ui.AddComponent<UIAnimationCopy>();
            Field(copy, "m_AnimatorKey", key);
            Field(copy, "animToCopy", source);
            Field(copy, "m_RefreshButtonStateWhenIn", key == "anatomyViewer");
        }

        Transform left = source.leftBarFader.transform;
        var avm = viewer.AddComponent<AssetViewerManager>();
        avm.multiSelectButton = multi;
        Field(avm, "title", Label("Title", left));
        ScrollRect desc = Ui("Description", left, typeof(ScrollRect)).GetComponent<ScrollRect>();
        desc.content = (RectTransform)Ui("Content", desc.transform).transform;
        Field(avm, "scrollRegion", desc);
        Field(avm, "content", Label("Text", desc.content));
        Field(avm, "linkBox", Ui("Links", left, typeof(ToggleGroupOverride)).GetComponent<ToggleGroupOverride>());
        GameObject link = Ui("Link", null, typeof(Text));
        link.AddComponent<ColorAndSpriteToggle>();
        Field(avm, "linkPrefab", link);
        Field(avm, "prevButton", Ui("PrevButton", viewer.transform, typeof(Button)).GetComponent<Button>());
        Field(avm, "nextButton", Ui("NextButton", viewer.transform, typeof(Button)).GetComponent<Button>());
        Field(avm, "leftBar", left.GetComponent<LayoutElement>());
        Field(avm, "rightBar", Ui("RightBar", viewer.transform, typeof(LayoutElement)).GetComponent<LayoutElement>());
        GameObject main = Ui("MainRegion", viewer.transform, 300, 0, 900, 600, typeof(LayoutElement));
        Field(avm, "mainRegion", main.GetComponent<LayoutElement>());
        Field(avm, "mainCanvasRectTransform", (RectTransform)uiRoot.transform.parent);

        // Illustration and slide images, labels toggle, fullscreen exit.
        GameObject image = Ui("ImageView", main.transform, 0, 0, 900, 600, typeof(LiveLabelImage));
        ToggleBase imageTap = image.AddComponent<ColorAndSpriteToggle>();
        imageTap.onValueChanged.AddPersistentListener(avm, "ToggleImageFullscreen");
        Field(avm, "m_ImageView", image.GetComponent<LiveLabelImage>());
        Field(avm, "m_SlideshowImage", Ui("SlideImage", main.transform, 900, 0, 900, 600, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
        ToggleBase labels = Toggle("LabelsToggle", viewer.transform);
        labels.onValueChanged.AddPersistentListener(avm, "ImageLabelsToggle");
        avm.imageLabelsToggle = labels;
        Button leave = Ui("LeaveFullscreen", viewer.transform, typeof(Button)).GetComponent<Button>();
        leave.gameObject.SetActive(false);
        Field(avm, "leaveImageFullscreenButton", leave);
        Field(avm, "inputBlockingPanel", Ui("InputBlocker", viewer.transform));

        // Slide strip: toggles per slide, made from the prefab.
        GameObject slides = Ui("SlideshowViewerUI", main.transform);
        avm.SlideshowViewerUI = slides;
        GameObject strip = Ui("SlideToggles", slides.transform, typeof(ToggleGroupOverride));
        avm.slideshowToggle = Toggle("SlideToggle", null);
        avm.slideshowToggleList = new System.Collections.Generic.List<ColorAndSpriteToggle>();
        var stgm = slides.AddComponent<SlideshowToggleGroupManager>();
        stgm.slideshowToggleLayout = strip;
        Field(stgm, "strip", Ui("Strip", slides.transform, typeof(ScrollRect)).GetComponent<ScrollRect>());
        Field(stgm, "viewRects", new[] { (RectTransform)image.transform });
        Field(stgm, "mainRegion", (RectTransform)main.transform);
        Field(stgm, "leftBar", (RectTransform)left);

        Button movie = Ui("MovieScreen", main.transform, typeof(UnityEngine.UI.Image), typeof(Button)).GetComponent<Button>();
        movie.targetGraphic = movie.GetComponent<UnityEngine.UI.Image>();
        Field(avm, "movieScreen", movie);

        // Section complete: to the quiz, to the checklist, to the next chapter.
        GameObject done = Ui("SectionComplete", viewer.transform);
        Field(avm, "sectionCompleteRegion", done);
        Field(avm, "toQuizButton", Ui("ToQuiz", done.transform, typeof(Button)).GetComponent<Button>());
        Field(avm, "toChecklistButton", Ui("ToChecklist", done.transform, typeof(Button)).GetComponent<Button>());
        Field(avm, "toNextChapterButton", Ui("ToNextChapter", done.transform, typeof(Button)).GetComponent<Button>());

        // Right bar: favourites, tools (their own panels belong to the tools).
        GameObject buttons = Ui("MainButtons", viewer.transform, typeof(CanvasGroup));
        Field(avm, "mainButtons", new[] { buttons.GetComponent<CanvasGroup>() });
        Field(avm, "mainButtonsAnims", new UIAnimationLinkReversible[0]);
        Button toolsBack = Ui("ToolsBack", Ui("ToolsBar", viewer.transform).transform, typeof(Button)).GetComponent<Button>();
        toolsBack.transform.parent.gameObject.SetActive(false);
        Field(avm, "toolsMenuBackBtn", toolsBack);
        Field(avm, "toolsMenuBackBtnText", Ui("Text", toolsBack.transform, typeof(LocalizedText)).GetComponent<LocalizedText>());
        Field(avm, "drawToggle", Toggle("DrawToggle", buttons.transform));
        Field(avm, "favoriteButton", Toggle("FavoriteButton", buttons.transform));
        Field(avm, "noteFavoriteButton", Toggle("NoteFavoriteButton", buttons.transform));
        Field(avm, "noteFavoriteNameField", Ui("NoteName", buttons.transform, typeof(InputField)).GetComponent<InputField>());

        uiRoot.SetActive(true);
        viewer.SetActive(false);
        hidden.ForEach(go => go.SetActive(false));
    }
}
