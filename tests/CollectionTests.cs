/*
 * Checks three layered collections on their own, with no scene built. Split pushes a new top
 * layer. Dictionary lookups read the top layer first and fall back to the ones below, while list
 * enumeration shows only the top layer and ForAll walks every layer. Clear drops the top layer and
 * leaves the base layer in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Split/Clear layering of ReplacementDict, ReplacementList and ExceptionCollection.</summary>
public class CollectionTests
{
    [Fact]
    public void DictLooksUpTopLayerFirstAndClearRestoresTheLayerBelow()
    {
        var d = new ReplacementDict<string, int>();
        d.Add("a", 1);
        d.Add("b", 2);
        // Entries added after Split go into a new layer that shadows the one below.
        d.Split();
        d.Add("a", 10);
        d.Add("c", 3);
        Assert.Equal(10, d["a"]);
        Assert.Equal(2, d["b"]);
        Assert.True(d.ContainsKey("c"));

        // Clear discards the top layer, so a shadowed key shows its old value again and keys that
        // lived only in that layer are gone.
        d.Clear();
        Assert.Equal(1, d["a"]);
        Assert.False(d.ContainsKey("c"));
        Assert.Throws<KeyNotFoundException>(() => d["c"]);
        Assert.False(d.TryGetValue("c", out int none));

        d.Clear(); // the base layer stays
        Assert.Equal(1, d["a"]);
    }

    [Fact]
    public void ListEnumeratesTopLayerButForAllVisitsEveryLayer()
    {
        var l = new ReplacementList<int>();
        l.AddRange(new[] { 1, 2 });
        l.Split();
        l.AddRange(new[] { 3 });
        Assert.Equal(new[] { 3 }, l.ToArray());
        var all = new List<int>();
        // ForAll visits the lower layer's items first, then the top layer's.
        l.ForAll(all.Add);
        Assert.Equal(new[] { 1, 2, 3 }, all);

        l.Clear();
        Assert.Equal(new[] { 1, 2 }, l.ToArray());
        l.Clear();
        Assert.Equal(new[] { 1, 2 }, l.ToArray());
    }

    [Fact]
    public void ExceptionGroupsHoldTheSubtreeOrTheNamedObjectsAcrossLayers()
    {
        // Restart gives a fresh engine, so the objects made below are the only ones to be found by
        // name.
        AppState.Restart();
        var root = new GameObject("Heart~1");
        var child = new GameObject("Atrium~2");
        child.transform.SetParent(root.transform);
        var hidden = new GameObject("Valve~3");
        hidden.transform.SetParent(child.transform);
        hidden.SetActive(false);
        var a = new GameObject("Aorta~4");
        var v = new GameObject("Vein~5");

        var ex = new ExceptionCollection();
        ex.AddGroup("Heart~1");
        ex.AddGroup("Nothing~9"); // not found: logged, no group
        // A group holds the named object and its whole subtree, the inactive Valve included, in
        // hierarchy order.
        Assert.Equal(new[] { root, child, hidden }, ex.Single());

        ex.Split();
        // AddList forms one group of the names that were found, in list order, skipping the
        // missing one; it sits in the new layer as the second group.
        ex.AddList(new List<string> { "Aorta~4", "Missing~8", "Vein~5" });
        Assert.Equal(2, ex.Count());
        Assert.Equal(new[] { a, v }, ex.Last());

        ex.Clear();
        ex.Clear();
        Assert.Equal(new[] { root, child, hidden }, ex.Single());
    }
}
