// The home screen: the units bar (SystemsPopulator), the sections bar, the search field and the course list
// (AssetsScroll, a recycled list of rows with headers), under the UIAnimator so its panels animate.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The root is created on the first parentless Ui call and reused afterwards. Being inactive,
    /// its children do not wake, and the active-only searches never reach them.
    /// </summary>
    static GameObject prefabs;

    /// <summary>A RectTransform object stretched over its parent, with the given components.</summary>
    static GameObject Ui(string name, Transform parent, params Type[] comps)
    {
        // The RectTransform is given at construction. The stretch below (anchors 0..1, sizeDelta
        // zero) makes the object fill its parent. Components are added only after parenting, so an
        // Awake that runs on AddComponent already sees the final parent; under the inactive prefab
        // root, Awake waits.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent == null)
        {
            // a prefab: kept under an inactive root, as a prefab asset is outside the scene
            prefabs = prefabs != null ? prefabs : new GameObject("Prefabs", typeof(RectTransform));
            prefabs.SetActive(false);
            parent = prefabs.transform;
        }
        // worldPositionStays false keeps the local values instead of converting them to world
        // space.
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        foreach (Type t in comps)
            go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Places a box by its top-left corner, with y measured downward from the parent's top.
    /// Ui("ListKinds", home, 300, 0, 600, 60) gives anchoredPosition (300, 0) and size 600×60. A y
    /// of 60 becomes anchoredPosition y -60.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] comps)
    {
        GameObject go = Ui(name, parent, comps);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
        rt.pivot = new Vector2(0, 1);
        rt.anchoredPosition = new Vector2(x, -y);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A ColorAndSpriteToggle with an Image and a Text child, in the group when one is given.</summary>
    static ColorAndSpriteToggle Toggle(string name, Transform parent, ToggleGroupOverride group = null)
    {
        // With no parent the toggle becomes a template under the prefab root. Its label reads the
        // toggle's name, and its own Image is the target graphic.
        GameObject go = Ui(name, parent, typeof(UnityEngine.UI.Image));
        Ui("Icon", go.transform, typeof(UnityEngine.UI.Image));
        Ui("Text", go.transform, typeof(TextAdjustLocalized)).GetComponent<Text>().text = name;
        var tog = go.AddComponent<ColorAndSpriteToggle>();
        tog.targetGraphic = go.GetComponent<UnityEngine.UI.Image>();
        if (group != null)
            tog.group = group;
        return tog;
    }

    static GameObject Panel(string name, Transform parent, string key, bool startEnabled, float outX = 0, float outY = 0)
    {
        // The CanvasGroup sits beside the animation on the same object.
        GameObject go = Ui(name, parent, typeof(CanvasGroup));
        AnimatedBy(go.AddComponent<BasicUIAnimation>(), go, key, startEnabled, outX, outY);
        return go;
    }

    /// <summary>A panel moves between anchored 0 (in) and outX/outY (out): one link on its own object.</summary>
    static void AnimatedBy(BasicUIAnimation anim, GameObject go, string key, bool startEnabled, float outX, float outY)
    {
        // A nonzero outY animates y; otherwise x is animated, so one panel never slides on both
        // axes. The links list is replaced with a list that holds only this link, so earlier links
        // are dropped.
        SceneKit.Set(anim, "m_AnimatorKey", key);
        anim.startEnabled = startEnabled;
        var link = go.AddComponent<UIAnimationLinkBase>();
        SceneKit.Set(link, "targetComponentName", "RectTransform");
        SceneKit.Set(link, "attribute", outY != 0 ? "m_AnchoredPosition.y" : "m_AnchoredPosition.x");
        SceneKit.Set(link, "inValue", new UIAnimationLink.ValueData());
        SceneKit.Set(link, "outValue", new UIAnimationLink.ValueData { value = outY != 0 ? outY : outX });
        SceneKit.Set(anim, "links", new System.Collections.Generic.List<UIAnimationLink> { link });
    }

    static partial void BuildHome()
    {
        // Home is found under gui by name, and its existing BasicUIAnimation is reused; out means
        // x -1200.
        Transform home = gui.transform.Find("Home");
        AnimatedBy(home.GetComponent<BasicUIAnimation>(), home.gameObject, "home", true, -1200, 0);
        home.gameObject.AddComponent<CanvasGroup>();

        // Units bar: one toggle per unit from DataLoader, with its sprite by unit id.
        ScrollRect units = Ui("UnitsBar", home, 0, 60, 300, 540, typeof(ScrollRect)).GetComponent<ScrollRect>();
        GameObject unitsContent = Ui("UnitsContent", units.transform, 0, 0, 300, 540, typeof(ToggleGroupOverride));
        units.content = (RectTransform)unitsContent.transform;
        GameObject unitPrefab = Toggle("UnitToggle", null).gameObject;
        var pop = unitsContent.AddComponent<SystemsPopulator>();
        // Gives two unit ids, skeletal and cardiovascular, one sprite each, cut from a blank 1×1
        // texture.
        pop.toggleSprites = Array.ConvertAll(new[] { "skeletal", "cardiovascular" }, id => new SystemsPopulator.SpriteSet { id = id, sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) });
        SceneKit.Set(pop, "togglePrefab", unitPrefab);
        SceneKit.Set(pop, "toggleHeight", 80f);

        // Sections bar, animated in when a unit is picked.
        // It stays active (keepActive), parked out of view, so it can be filled before it slides in.
        const float parkedX = -300;
        // The out value and the starting anchored x are both parkedX, so the bar starts where its
        // animation sends it when out.
        GameObject sections = Panel("SectionsBar", gui.transform, "sectionsBar", true, parkedX);
        SceneKit.Set(sections.GetComponent<BasicUIAnimation>(), "m_KeepActive", true);
        // Taking Home's index puts the bar just before Home among the siblings, so Home draws over
        // it.
        sections.transform.SetSiblingIndex(home.GetSiblingIndex());
        ((RectTransform)sections.transform).anchoredPosition = new Vector2(parkedX, 0);
        // A 60-high header sits above 480 units of content, together filling 540.
        GameObject header = Ui("SectionsHeader", sections.transform, 0, 0, 300, 60, typeof(UnityEngine.UI.Image), typeof(Button));
        Ui("Icon", header.transform, typeof(UnityEngine.UI.Image));
        Label("Text", header.transform);
        GameObject secContent = Ui("SectionsContent", sections.transform, 0, 60, 300, 480);
        sections.AddComponent<ToggleGroupOverride>();
        var secs = sections.AddComponent<SectionsPopulator>();
        secs.initPositionX = parkedX;
        SceneKit.Set(secs, "headerBtn", header.GetComponent<Button>());
        GameObject secToggle = Ui("SectionToggle", null, typeof(UnityEngine.UI.Image));
        ToggleBoldText bold = Ui("Text", secToggle.transform, typeof(ToggleBoldText)).GetComponent<ToggleBoldText>();
        // The section template's toggle is wired to ToggleBold on its text, and each copy made
        // from the template carries that wiring.
        secToggle.AddComponent<ColorAndSpriteToggle>().onValueChanged.AddPersistentListener(bold, "ToggleBold");
        SceneKit.Set(secs, "togglePrefab", secToggle);
        SceneKit.Set(secs, "toggleHeight", 60f);
        SceneKit.Set(secs, "content", (RectTransform)secContent.transform);

        // Top bar: list kinds, search.
        var listKinds = Ui("ListKinds", home, 300, 0, 600, 60, typeof(ToggleGroupOverride)).GetComponent<ToggleGroupOverride>();
        ToggleBase unitsTog = Toggle("Units", listKinds.transform, listKinds);
        ToggleBase quizTog = Toggle("Quizzes", listKinds.transform, listKinds);
        ToggleBase checkTog = Toggle("Checklist", listKinds.transform, listKinds);
        ToggleBase favTog = Toggle("Favorites", listKinds.transform, listKinds);
        // Units is switched on only after all four kinds have joined the group.
        unitsTog.isOn = true;
        ToggleBase searchTog = Toggle("SearchButton", listKinds.transform, listKinds);
        InputField search = Ui("SearchField", home, 900, 0, 300, 60, typeof(UnityEngine.UI.Image), typeof(InputField)).GetComponent<InputField>();
        search.textComponent = Label("Text", search.transform);
        search.placeholder = Label("Placeholder", search.transform, "Search");
        Button clear = Ui("SearchClear", home, 1200, 0, 60, 60, typeof(UnityEngine.UI.Image), typeof(Button)).GetComponent<Button>();
        // The clear button, the no-results label and the edit toggle all start hidden.
        clear.gameObject.SetActive(false);
        GameObject noResults = Label("NoResults", home, "No results").gameObject;
        noResults.SetActive(false);
        ToggleBase favEdit = Toggle("FavoritesEdit", home);
        favEdit.gameObject.SetActive(false);

        // The course list: a scroll whose content is the recycled list; headers and spare rows wait beside it.
        GameObject listArea = Ui("AssetListArea", home, 300, 60, 900, 540, typeof(CanvasGroup));
        ScrollRect scroll = Ui("AssetList", listArea.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        scroll.horizontal = false;
        GameObject viewport = Ui("Viewport", scroll.transform);
        scroll.viewport = (RectTransform)viewport.transform;
        GameObject content = Ui("AssetsContent", viewport.transform);
        // Anchored across the top with a top pivot, the content grows downward as the fitter sets
        // its preferred height.
        content.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        var crt = (RectTransform)content.transform;
        crt.anchorMin = new Vector2(0, 1);
        crt.pivot = new Vector2(0.5f, 1);
        scroll.content = crt;
        GameObject headers = Ui("Headers", listArea.transform);
        GameObject spares = Ui("SpareRows", listArea.transform);
        // The header and spare-row containers are inactive, so parked items are not drawn.
        headers.SetActive(false);
        spares.SetActive(false);
        GameObject headerPrefab = Ui("HeaderRow", null, typeof(HeaderScrollRectElement), typeof(VerticalLayoutGroup));
        headerPrefab.GetComponent<VerticalLayoutGroup>().padding = new RectOffset(0, 0, 20, 19); // the 39 the list adds to a header's text
        SceneKit.Set(headerPrefab.GetComponent<HeaderScrollRectElement>(), "target", Label("Text", headerPrefab.transform));
        // Seven rows go into the content before AssetsScroll is added at the next step, because
        // the list fills its rows in its own Awake.
        for (int i = 0; i < 7; i++)
            Row("Row" + i, content.transform);

        var list = content.AddComponent<AssetsScroll>();
        SceneKit.Set(list, "headerContainer", headers.transform);
        SceneKit.Set(list, "extraChildContainer", spares.transform);
        SceneKit.Set(list, "favoriteEditButton", favEdit);
        SceneKit.Set(list, "headerPrefab", headerPrefab);
        SceneKit.Set(list, "systemsToggleScroll", units);
        SceneKit.Set(list, "systemsToggleGroup", listKinds);
        SceneKit.Set(list, "searchToggle", searchTog);
        SceneKit.Set(list, "searchField", search);
        SceneKit.Set(list, "searchClearBtn", clear);
        // Six corner icon slots, all left null.
        var rowParams = new AssetScrollParameters { cornerIcons = new Sprite[6] };
        SceneKit.Set(list, "childParams", rowParams);
        SceneKit.Set(list, "unitsToggle", unitsTog);
        SceneKit.Set(list, "quizToggle", quizTog);
        SceneKit.Set(list, "noSearchResultsObject", noResults);
        var target = content.AddComponent<SetAssetScrollTarget>();
        SceneKit.Set(target, "m_UnitsToggle", unitsTog);
        SceneKit.Set(target, "m_ChecklistToggle", checkTog);
        SceneKit.Set(target, "m_QuizToggle", quizTog);
        SceneKit.Set(target, "m_FavoriteToggle", favTog);

        // The search field reports both each edit and the end of editing.
        search.onEndEdit.AddPersistentListener(list, "SeachOnEndEdit");
        search.onValueChanged.AddPersistentListener(list, "Search");
        searchTog.onValueChanged.AddPersistentListener(list, "ToggleSearch");
        clear.onClick.AddPersistentListener(list, "ClearSearchAndExit");
        unitsTog.onValueChanged.AddPersistentListener(list, "ResetElementsWithCourse");
        quizTog.onValueChanged.AddPersistentListener(list, "ResetElementsWithQuiz");
        favTog.onValueChanged.AddPersistentListener(list, "ResetElementsWithFavorite");
        // The checklist toggle gets only this listener here; the other kinds also have their reset
        // listeners above.
        foreach (ToggleBase kind in new[] { unitsTog, quizTog, checkTog, favTog })
            kind.onValueChanged.AddPersistentListener(list, "TrackLastToggle");

        var split = gui.AddComponent<SplitScreenManager>();
        SceneKit.Set(split, "homeScreenBar", home.GetComponent<BasicUIAnimation>());
        SceneKit.Set(split, "sectionBar", sections.GetComponent<BasicUIAnimation>());
        // The course list region: the checklist (Scene.Quiz.cs) slides in in its place.
        var chapters = listArea.AddComponent<BasicUIAnimation>();
        // AnimatedBy gives a fresh in value, and the next line replaces it with -60, the list
        // area's y from its placement 60 below the top. Out is y -1200.
        AnimatedBy(chapters, listArea, "", true, 0, -1200);
        SceneKit.Set(listArea.GetComponent<UIAnimationLinkBase>(), "inValue", new UIAnimationLink.ValueData { value = -60 });
        var hsa = home.gameObject.AddComponent<HomeScreenAnimator>();
        SceneKit.Set(hsa, "chapters", chapters);
        SceneKit.Set(hsa, "assetList", listArea.GetComponent<CanvasGroup>());
    }

    /// <summary>
    /// A course row: click area, thumbnail, corner icon, side tab, name, quiz score, delete button. Made awake (in an
    /// active root) before it joins the list, as the list fills its rows in its own Awake.
    /// </summary>
    static void Row(string name, Transform parent)
    {
        // A new GameObject is active at the scene root. Components added under it wake at once, so
        // the row is already awake when it joins the list.
        GameObject awake = new GameObject("Awake", typeof(RectTransform));
        GameObject row = Ui(name, awake.transform, typeof(UnityEngine.UI.Image), typeof(Button));
        var e = row.AddComponent<AssetsScrollElement>();
        SceneKit.Set(e, "thumbnail", Ui("Thumb", row.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
        SceneKit.Set(e, "icon", Ui("Icon", row.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
        SceneKit.Set(e, "sideTab", Ui("Tab", row.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
        SceneKit.Set(e, "target", Label("Name", row.transform));
        SceneKit.Set(e, "quizCompletionText", Label("Score", row.transform));
        GameObject del = Ui("Delete", row.transform, typeof(UnityEngine.UI.Image), typeof(Button));
        del.SetActive(false);
        SceneKit.Set(e, "deleteButton", del.GetComponent<Button>());
        // The row is moved out before Destroy, which takes the temporary root and its children at
        // the end of the frame. Left inside, the row would go with it.
        row.transform.SetParent(parent, false);
        UnityEngine.Object.Destroy(awake);
    }
}
