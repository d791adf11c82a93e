/*
 * Tests for the project's layout groups, fitters and toggle group. Each test builds its own
 * RectTransform tree in code under a new Canvas, sets properties on a layout component, and then
 * either runs frames through Host or reads sizes right away. It then checks sizes and edges
 * through Left and Top, which measure from the parent's top-left corner with y growing downward.
 * Each test calls AppState.Restart first, so state left by an earlier test does not carry over.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Layout rules of the project's own layout classes, run through the frame's layout pass, and ToggleBase in a
/// ToggleGroupOverride.</summary>
public class LayoutTests
{
    /// <summary>The least a LargeListScrollRect needs: ten values, no headers.</summary>
    public class Rows : LargeListScrollRect
    {
        /// <summary>
        /// Ten values and no headers. SetElement writes "v" plus the index, so AssertSlots can
        /// parse the index back out of a row's text.
        /// </summary>
        protected override int valuesCount { get { return 10; } }
        protected override void SetElement(LargeListScrollRectElement e, int index, bool justText) { e.text = "v" + index; }
        /// <summary>
        /// The same child is handed back, and ShouldIndexBeHeader is always false, so every index
        /// is shown as a plain row and no row object is ever swapped.
        /// </summary>
        protected override RectTransform GetCorrectChild(bool isHeader, RectTransform currChild) { return currChild; }
        protected override bool ShouldIndexBeHeader(int index) { return false; }
        /// <summary>
        /// Exposes the protected JumpToIndex to the test, always passing false as its second
        /// argument.
        /// </summary>
        public void Jump(int index) { JumpToIndex(index, false); }
    }

    static RectTransform Canvas()
    {
        // Each call makes a new root, so no test shares a parent with another.
        return (RectTransform)new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
    }

    static RectTransform Rect(string name, Transform parent, float w, float h)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        // worldPositionStays is false, so the local position is kept, and the sizeDelta set next
        // is read in the parent's space.
        rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static RectTransform Child(Transform parent, float prefW, float prefH, int priority = 1)
    {
        // Every child starts 77 by 10, so a width still at 77 after a layout pass shows that the
        // group left that axis alone.
        RectTransform rt = Rect("child", parent, 77, 10);
        // A preferred size of -1 is a negative value, which LayoutElement treats as not set.
        // layoutPriority is the key HorizontalLayoutGroupCustomOrdering sorts by.
        var e = rt.gameObject.AddComponent<LayoutElement>();
        e.preferredWidth = prefW;
        e.preferredHeight = prefH;
        e.layoutPriority = priority;
        return rt;
    }

    // Edges of a child placed from its parent's top-left corner.
    static float Left(RectTransform r) { return r.anchoredPosition.x - r.rect.width * r.pivot.x; }
    /// <summary>
    /// Measured downward from the parent's top. For example, a height of 40, a pivot y of 0.5 and
    /// an anchoredPosition.y of -20 give 20 - 20 = 0.
    /// </summary>
    static float Top(RectTransform r) { return -r.anchoredPosition.y - r.rect.height * (1 - r.pivot.y); }

    static void SetField(object o, string name, object value)
    {
        // GetField returns null for a misspelt or public name, and SetValue then throws, so the
        // names given must match private instance fields exactly.
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }

    [Fact]
    public void FlexibleLayoutTypesExpandFollowOrLeaveAnAxis()
    {
        AppState.Restart();
        RectTransform g = Rect("group", Canvas(), 200, 300);
        RectTransform a = Child(g, -1, 40), b = Child(g, -1, 60);
        var group = g.gameObject.AddComponent<FlexibleVerticalLayoutGroup>();
        group.childHeightLayoutBehavior = FlexibleLayoutGroup.LayoutType.ForceExpand;
        group.childWidthLayoutBehavior = FlexibleLayoutGroup.LayoutType.Fixed;
        Host.RunFrame();
        // The group is 300 tall and the children prefer 40 + 60 = 100, so each gets 100 of the 200
        // spare. There is no spacing, so b starts at a's height of 140.
        Assert.Equal(new[] { 140f, 160f }, new[] { a.rect.height, b.rect.height }); // 200 spare shared equally
        Assert.Equal(new[] { 0f, 140f }, new[] { Top(a), Top(b) });
        Assert.Equal(77, a.rect.width); // Fixed leaves the width alone

        // UseLayout puts the heights back to 40 and 60, so b now starts at 40, while ForceExpand
        // stretches the width to the group's 200.
        group.childHeightLayoutBehavior = FlexibleLayoutGroup.LayoutType.UseLayout;
        group.childWidthLayoutBehavior = FlexibleLayoutGroup.LayoutType.ForceExpand;
        Host.RunFrame();
        Assert.Equal(new[] { 40f, 60f }, new[] { a.rect.height, b.rect.height });
        Assert.Equal(40, Top(b));
        Assert.Equal(200, a.rect.width);
    }

    [Fact]
    public void ChecklistSpacingOverridesApplyOnlyInChildOrder()
    {
        AppState.Restart();
        RectTransform g = Rect("group", Canvas(), 200, 600);
        RectTransform a = Child(g, -1, 40), b = Child(g, -1, 40), c = Child(g, -1, 40);
        var group = g.gameObject.AddComponent<ChecklistVerticalLayoutGroup>();
        group.spacing = 10;
        group.spacingOverrideObjects = new List<ChecklistVerticalLayoutGroup.SpacingOverrideObject>
        {
            new ChecklistVerticalLayoutGroup.SpacingOverrideObject { obj = b, value = 30 },
            new ChecklistVerticalLayoutGroup.SpacingOverrideObject { obj = a, value = 99 }, // before b in the children: never used
        };
        Host.RunFrames(2);
        // a sits at 0 and its 40 plus the default 10 puts b at 50. b's 40 plus its override of 30
        // puts c at 90 + 30 = 120.
        Assert.Equal(new[] { 0f, 50f, 120f }, new[] { Top(a), Top(b), Top(c) });
        // Axis 1 is vertical, and 160 is c's top of 120 plus its 40.
        Assert.Equal(160, LayoutUtility.GetPreferredSize(g, 1));
    }

    [Fact]
    public void LargeListKeepsEachValueAtItsRowSlotWhileRecyclingRows()
    {
        AppState.Restart();
        // The view is 200 tall with four rows of 50 and spacing of 10, which is 240. Four row
        // objects are therefore enough to cover the visible part of content.
        RectTransform view = Rect("view", Canvas(), 300, 200);
        view.gameObject.AddComponent<ScrollRect>();
        RectTransform content = Rect("content", view, 300, 1000);
        var rows = new List<RectTransform>();
        for (int i = 0; i < 4; i++)
        {
            RectTransform row = Child(content, -1, 50);
            Rect("label", row, 10, 10).gameObject.AddComponent<Text>();
            row.gameObject.AddComponent<LargeListScrollRectElement>();
            rows.Add(row);
        }
        var list = content.gameObject.AddComponent<Rows>();
        list.spacing = 10;
        list.childHeightLayoutBehavior = FlexibleLayoutGroup.LayoutType.UseLayout;
        list.ResetElements(true);
        Host.RunFrame();

        // Value n's row sits at n * (50 + 10), whichever row object shows it.
        void AssertSlots(params string[] shown)
        {
            // Sorting by Top gives the rows in on-screen order, so the expected strings run top to
            // bottom whichever row object shows which value.
            var texts = rows.OrderBy(Top).Select(r => r.GetComponent<LargeListScrollRectElement>().text).ToArray();
            Assert.Equal(shown, texts);
            // Emptied rows have no value and so no slot to check.
            foreach (RectTransform r in rows.Where(r => r.GetComponent<LargeListScrollRectElement>().text != string.Empty))
            {
                // For example, "v7" parses to 7 and must sit at 7 * 60 = 420.
                Assert.Equal(60 * int.Parse(r.GetComponent<LargeListScrollRectElement>().text.Substring(1)), Top(r));
                Assert.Equal(300, r.rect.width);
            }
        }
        AssertSlots("v0", "v1", "v2", "v3");
        // 230 is 4 * 50 + 3 * 10, the four filled rows and the three gaps between them.
        Assert.Equal(230, LayoutUtility.GetPreferredSize(content, 1));

        // 70 is more than the 60 one row and its gap take up, so v0 scrolls out and its row is
        // reused for v4 at 240. The preferred size becomes 240 + 50 = 290.
        content.anchoredPosition = new Vector2(0, 70); // past the first row and its spacing
        list.PosnChange();
        Host.RunFrame();
        AssertSlots("v1", "v2", "v3", "v4");
        Assert.Equal(290, LayoutUtility.GetPreferredSize(content, 1));

        // 30 is less than 60, so v0 is back in view and v4 drops out.
        content.anchoredPosition = new Vector2(0, 30); // above the first shown row
        list.PosnChange();
        Host.RunFrame();
        AssertSlots("v0", "v1", "v2", "v3");

        list.Jump(8); // rows past the ten values are emptied, and only filled rows count for the size
        Host.RunFrame();
        AssertSlots("v8", "v9", "", "");
        // The expected 510 is the earlier offset of 30 plus v8's slot of 8 * 60 = 480.
        Assert.Equal(30 + 480, content.anchoredPosition.y);
        // 590 is all ten values and the nine gaps between them, not just the two filled rows.
        Assert.Equal(10 * 50 + 9 * 10, LayoutUtility.GetPreferredSize(content, 1));
    }

    [Fact]
    public void CustomOrderingPlacesChildrenByAscendingPriority()
    {
        AppState.Restart();
        RectTransform g = Rect("bar", Canvas(), 600, 40);
        // The priorities are a 3, b 1, c 2 and d 1. b and d share priority 1 and are in that child
        // order.
        RectTransform a = Child(g, 100, 10, 3), b = Child(g, 50, 10, 1), c = Child(g, 70, 10, 2), d = Child(g, 30, 10, 1);
        var group = g.gameObject.AddComponent<HorizontalLayoutGroupCustomOrdering>();
        group.spacing = 10;
        group.childForceExpandWidth = false;
        Host.RunFrame();
        // b spans 0 to 50 and d starts at 50 + 10 = 60. c starts at 90 + 10 = 100, and a starts at
        // 170 + 10 = 180.
        Assert.Equal(new[] { 0f, 60f, 100f, 180f }, new[] { Left(b), Left(d), Left(c), Left(a) }); // equal priority keeps order
        Assert.Equal(new[] { 50f, 30f, 70f, 100f }, new[] { b.rect.width, d.rect.width, c.rect.width, a.rect.width });
        // childForceExpandHeight is still on at this point, so every child is stretched to the
        // bar's 40.
        Assert.All(new[] { a, b, c, d }, r => Assert.Equal(40, r.rect.height));
        group.childForceExpandHeight = false; // each child then keeps its height, aligned at the row's top
        Host.RunFrame();
        Assert.All(new[] { a, b, c, d }, r => Assert.Equal((10f, 0f), (r.rect.height, Top(r))));
    }

    [Fact]
    public void WithDisablingTogglesGroupsOnTheFrameAfterACutoffIsCrossed()
    {
        AppState.Restart();
        RectTransform g = Rect("bar", Canvas(), 500, 40);
        var a = new GameObject("a");
        var b = new GameObject("b");
        var group = g.gameObject.AddComponent<HorizontalLayoutGroupWithDisabling>();
        // The padding of 10 on each side makes the width the cutoffs are compared with equal to
        // sizeDelta.x minus 20.
        group.padding = new RectOffset(10, 10, 0, 0);
        // The cutoffs are set in a private field by reflection, with the larger size first.
        SetField(group, "m_Cutoffs", new[]
        {
            new HorizontalLayoutGroupWithDisabling.CutoffElement { cutoffSize = 300, objsToRemove = new[] { a } },
            new HorizontalLayoutGroupWithDisabling.CutoffElement { cutoffSize = 100, objsToRemove = new[] { b } },
        });

        g.sizeDelta = new Vector2(320, 40); // inner 300: at the cutoff counts as below
        // Nothing has changed before the layout pass runs.
        Assert.True(a.activeSelf);
        Host.RunFrame();
        Assert.False(a.activeSelf);
        Assert.True(b.activeSelf);

        // The inner width of 310 is above 300, so a is turned back on.
        g.sizeDelta = new Vector2(330, 40);
        Host.RunFrame();
        Assert.True(a.activeSelf);

        // The inner width of 40 is below both cutoffs, so a and b are both off after one frame.
        g.sizeDelta = new Vector2(60, 40);
        Host.RunFrame();
        Assert.False(a.activeSelf);
        Assert.False(b.activeSelf);
    }

    [Fact]
    public void ConstantAreaFitterKeepsTheBaseAreaScaledAndFloored()
    {
        AppState.Restart();
        // The fitter acts at once, with no frame run. The base area is 200 * 100 = 20000, so a
        // height of 50 gives a width of 400.
        RectTransform r = Rect("box", Canvas(), 10, 50);
        var fit = r.gameObject.AddComponent<ConstantAreaFitter>();
        fit.baseWidth = 200;
        fit.baseHeight = 100;
        fit.areaMode = ConstantAreaFitter.AreaMode.HeightControlsWidth;
        Assert.Equal(400, r.rect.width);
        fit.scaleFactor = 0.5f;
        // With a scale of 0.5 the width goes halfway, 200 + (400 - 200) * 0.5 = 300.
        Assert.Equal(300, r.rect.width); // halfway from the base width
        r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 25);
        // A height of 25 gives the full area width of 800, and halfway from 200 that is 500.
        Assert.Equal(500, r.rect.width);
        fit.minSize = 600;
        // minSize raises the result to 600 even though the area rule gives 500.
        Assert.Equal(600, r.rect.width);

        fit.minSize = 0;
        fit.scaleFactor = 1;
        fit.areaMode = ConstantAreaFitter.AreaMode.WidthControlsHeight;
        r.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 400);
        // A width of 400 with an area of 20000 gives a height of 50.
        Assert.Equal(50, r.rect.height);

        Screen.dpi = 400; // a phone
        SetField(fit, "updateForPhone", false);
        fit.baseHeight = 80;
        // The expected 80 is the base height itself, not the 40 that an area of 200 * 80 would
        // give for a width of 400.
        Assert.Equal(80, r.rect.height);
    }

    [Fact]
    public void FitInParentKeepsTheAspectWithinParentAndMaxSize()
    {
        AppState.Restart();
        RectTransform parent = Rect("frame", Canvas(), 1000, 500);
        RectTransform r = Rect("picture", parent, 10, 10);
        var fit = r.gameObject.AddComponent<FitInParentMaxSize>();
        fit.maxSize = new Vector2(400, 200);
        // The 1000 by 500 parent is larger than maxSize, so maxSize wins. A size is read back
        // right after being set, with no frame run.
        Assert.Equal(new Vector2(400, 200), r.rect.size);
        Assert.Equal(Vector3.zero, r.localPosition); // centred

        parent.sizeDelta = new Vector2(300, 500);
        // The width is limited to 300, and the 2:1 aspect of maxSize gives a height of 150.
        Assert.Equal(new Vector2(300, 150), r.rect.size);
        parent.sizeDelta = new Vector2(1000, 120);
        // The height is limited to 120 this time, so the width is 240.
        Assert.Equal(new Vector2(240, 120), r.rect.size);
    }

    [Fact]
    public void ToggleGroupKeepsOneOnUnlessSwitchOffIsAllowed()
    {
        AppState.Restart();
        var group = new GameObject("group").AddComponent<ToggleGroupOverride>();
        var events = new List<string>();
        ToggleBase Make(string name)
        {
            var t = new GameObject(name).AddComponent<ToggleBase>();
            t.group = group;
            t.onValueChanged.AddListener(v => events.Add(name + ":" + v));
            return t;
        }
        ToggleBase t1 = Make("t1"), t2 = Make("t2");

        t1.isOn = true;
        t2.isOn = true;
        Assert.False(t1.isOn);
        // t1 reports that it turned off before t2 reports that it turned on.
        Assert.Equal(new[] { "t1:True", "t1:False", "t2:True" }, events);

        // allowSwitchOff is still false here, so the toggle that is on cannot turn itself off.
        t2.isOn = false; // the last one on stays on
        Assert.True(t2.isOn);

        events.Clear();
        // SetNoCallback changes t1 without an event from t1, but the group still turns t2 off with
        // its event.
        t1.SetNoCallback(true);
        Assert.True(t1.isOn);
        Assert.False(t2.isOn);
        Assert.Equal(new[] { "t2:False" }, events); // only the toggle the group switched off reports

        var click = new PointerEventData(null) { button = PointerEventData.InputButton.Left };
        t2.interactable = false;
        // The click is ignored while the toggle is not interactable.
        t2.OnPointerClick(click);
        Assert.False(t2.isOn);
        t2.interactable = true;
        t2.OnPointerClick(click);
        Assert.True(t2.isOn);
        Assert.False(t1.isOn);

        group.allowSwitchOff = true;
        t2.isOn = false;
        // Once switch-off is allowed, turning off the last toggle that is on leaves the group with
        // none on.
        Assert.False(group.AnyTogglesOn());

        var t3 = new GameObject("t3").AddComponent<ToggleBase>();
        t3.isOn = true;
        t1.isOn = true;
        t3.group = group; // joining while on turns the others off
        Assert.False(t1.isOn);
        Assert.Equal(new[] { t3 }, group.ActiveToggles());
    }
}
