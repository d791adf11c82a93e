/*
 * Checks UtilityFunctions helpers in isolation: the XML readers against a temporary file and a
 * string, ID extraction from object names, and the single-part euler, colour and percent helpers.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Rules of UtilityFunctions (XML reading, IDs, euler and colour helpers).</summary>
public class UtilityTests
{
    [Fact]
    public void XmlReadersVisitStartTagsAndEndTagsButSkipMissingFiles()
    {
        AppState.Restart();
        string dir = Directory.CreateTempSubdirectory("rules-xml").FullName;
        File.WriteAllText(Path.Combine(dir, "small.xml"), "<a><b x=\"1\"/><c>t</c></a>");
        // Pointing Resources.root at a fresh temp directory makes the name "small" load the file
        // written above.
        Resources.root = dir;

        var starts = new List<string>();
        var ends = new List<string>();
        // The first callback receives each start tag with its x attribute appended, empty when
        // absent; the second receives each end tag.
        UtilityFunctions.LoadXmlElementOnly("small", r => starts.Add(r.Name + r.GetAttribute("x")), r => ends.Add(r.Name));
        Assert.Equal(new[] { "a", "b1", "c" }, starts);
        Assert.Equal(new[] { "c", "a" }, ends); // a self-closing element has no end tag

        var fromText = new List<string>();
        UtilityFunctions.ReadXmlElementOnly("<x><y/></x>", r => fromText.Add(r.Name));
        Assert.Equal(new[] { "x", "y" }, fromText);

        bool called = false;
        // A missing resource or a source returning null makes both LoadXml overloads return
        // without calling back.
        UtilityFunctions.LoadXml("missing", r => called = true);
        UtilityFunctions.LoadXml(() => null, r => called = true);
        Assert.False(called);
    }

    [Fact]
    public void GetIdTakesTextAfterLastTildeAndCheckingTakesFirst()
    {
        // GetID keeps the text after the last tilde plus any @ found earlier in the name, and
        // returns the whole string when there is no tilde.
        Assert.Equal("000100", UtilityFunctions.GetID("Femur#bone~000100"));
        Assert.Equal("C", UtilityFunctions.GetID("A~B~C"));
        Assert.Equal("Plain", UtilityFunctions.GetID("Plain"));
        Assert.Equal("@123", UtilityFunctions.GetID("Name@x~123"));
        Assert.Equal("@12", UtilityFunctions.GetID("Name~@12"));

        // GetIDWithChecking cuts at the first tilde and returns empty when there is none.
        Assert.Equal("B~C", UtilityFunctions.GetIDWithChecking("A~B~C"));
        Assert.Equal(string.Empty, UtilityFunctions.GetIDWithChecking("Plain"));
        Assert.Equal("@123", UtilityFunctions.GetIDWithChecking("Name@x~123"));

        AppState.Restart();
        var go = new GameObject("Skull#bone~000007");
        Assert.Equal("000007", go.GetID());
        Object.Destroy(go);
        Host.RunFrame();
        // Once the object is destroyed and a frame has run, the extension returns empty instead of
        // reading the old name.
        Assert.Equal(string.Empty, go.GetID());
    }

    [Fact]
    public void SingleEulerAndColorHelpersChangeOnlyTheIndexedPart()
    {
        Quaternion q = UtilityFunctions.ModifySingleEuler(Quaternion.Euler(30, 0, 0), 2, 45);
        Assert.Equal(30, q.eulerAngles.x, 3);
        // y is wrapped into -180..180, so a result of 0 and one just under 360 both compare as 0.
        Assert.Equal(0, (q.eulerAngles.y + 180) % 360 - 180, 3);
        Assert.Equal(45, q.eulerAngles.z, 3);

        Color c = new Color(0.1f, 0.2f, 0.3f, 1f);
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.5f), UtilityFunctions.ModifySingleColor(c, 3, 0.5f));
        Assert.Equal(1f, c.a); // the passed colour is a copy

        Assert.Equal(33, UtilityFunctions.PercentToInt(1, 3)); // no integer division
    }
}
