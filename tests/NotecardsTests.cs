/*
 * End-to-end tests of notecards, favourites and the viewer's tools, driven through the example
 * scene with simulated clicks, keys, typing and mouse drags. Each test instance gets its own
 * temporary data folder and captures Host.log. The constructor starts the app, and Dispose deletes
 * the folder and fails the test on any logged Exception or Error line. Find, Click, Open and Drag
 * wrap the input calls and run enough frames afterward for UI animations and loading to finish
 * before the next assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetList;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Notecards, favourites and the viewer tools, in the example's scene, driven by the user's input.</summary>
public class NotecardsTests : IDisposable
{
    readonly List<string> log = new List<string>();
    /// <summary>
    /// A new folder per instance, so files saved by one test never show up in another.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "notecards-" + Guid.NewGuid().ToString("N"));

    public NotecardsTests()
    {
        // Subscribed before Start, so lines logged while the scene is built are checked too.
        Host.log += log.Add;
        Start();
    }

    public void Dispose()
    {
        Host.log -= log.Add;
        // The folder is deleted before the log check, so it is removed even when that assertion
        // fails.
        Directory.Delete(data, true);
        Assert.DoesNotContain(log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }

    /// <summary>Starts the example (the home list loads the favourites when it wakes).</summary>
    void Start()
    {
        // Restarting with the same data folder is what lets a test reload saved favourites by
        // calling Start again.
        AppState.Restart(data);
        Localizer.SetLanguage("en");
        Scene.Build();
        Host.RunFrames(3);
    }

    /// <summary>
    /// First throws when no object has the name, so a missing object fails the test right there.
    /// </summary>
    static GameObject Find(string name) => Scene.gui.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;
    /// <summary>
    /// Checks that the click reached something, then runs 40 frames so that transitions finish.
    /// </summary>
    static void Click(string name) { Assert.True(EventSystem.HostClick(Find(name))); Host.RunFrames(40); }
    /// <summary>A chapter found by search and opened from the home list, and its tools shown unless only the main buttons are wanted.</summary>
    static void Open(string id, bool tools = true)
    {
        // The id is turned into the chapter's display name, because the search field and the list
        // match on name.
        string name = DataLoader.instance.GetAssetByID<Chapter>(DataLoader.Orderings.Course, id).name;
        // home first: the back key (the first one closes the first-time tip when it shows)
        while (Scene.viewer.activeSelf)
        {
            // The key is held for one frame and then released, so each loop sends a single back
            // press.
            Input.SetKey(KeyCode.Escape, true);
            Host.RunFrame();
            Input.SetKey(KeyCode.Escape, false);
            Host.RunFrames(40);
        }
        Find("SearchField").GetComponent<InputField>().HostType(name);
        Host.RunFrames(40);
        // Picks the list element whose Name text equals the chapter name exactly.
        Click(Scene.gui.GetComponentsInChildren<AssetsScrollElement>().First(e => e.transform.Find("Name").GetComponent<Text>().text == name).name);
        if (tools)
            Click("Tools");
    }
    static NotecardManager Notes => NotecardManager.instance;
    /// <summary>The drawn line's segments on the drawing overlay.</summary>
    static int Segments => GameObject.Find("VectorCanvas")?.GetComponentsInChildren<UnityEngine.UI.Image>().Length ?? 0;

    static void Drag(float x1, float x2, float y)
    {
        Input.SetMousePosition(new Vector3(x1, y));
        Input.SetMouseButton(0, true);
        // There are 11 positions, from i = 0 to 10, one frame each with the button held. For a
        // drag from 100 to 400 they are 30 apart.
        for (int i = 0; i <= 10; i++)
        {
            Input.SetMousePosition(new Vector3(x1 + (x2 - x1) * i / 10, y));
            Host.RunFrame();
        }
        Input.SetMouseButton(0, false);
        Host.RunFrames(2);
    }

    [Fact]
    public void SavedViewIsWrittenSlidesTheBannerAndIsListedAndOpenedAfterARestart()
    {
        Open("skull");
        Click("Text Box");
        Click("Save Notecard");
        Assert.True(Find("NoteName").GetComponent<InputField>().HostType("Front"));
        EventSystem.HostClick(Find("Save"));
        // After 6 frames the banner is still sliding in from the left, and after 60 more it has
        // stopped at 0.
        Host.RunFrames(6);
        RectTransform banner = (RectTransform)Find("Banner").transform;
        Assert.True(banner.anchoredPosition.x < 0);
        Host.RunFrames(60);
        Assert.Equal(0, banner.anchoredPosition.x);
        Assert.Equal("View saved to favourites", Find("Message").GetComponent<Text>().text);
        Notecard saved = FavoritesManager.instance.entries.OfType<Notecard>().Single();
        Assert.True(File.Exists(saved.saveLocation) && File.Exists(saved.targetImgPath) && File.Exists(saved.thumbFilePath));

        // This runs in the same data folder, so the favourites are read back from the saved files.
        Start();
        Notecard card = FavoritesManager.instance.entries.OfType<Notecard>().Single();
        // The listed name gains a "1.1 " prefix while the title stays "Front".
        Assert.Equal((saved.fileID, saved.fileWidth, saved.fileHeight, "1.1 Front"), (card.fileID, card.fileWidth, card.fileHeight, card.name));
        Click("Favorites");
        Click(Scene.gui.GetComponentsInChildren<AssetsScrollElement>().First(e => e.transform.Find("Name").GetComponent<Text>().text == "1.1 Front").name);
        Assert.True(Find("Notecard Panel").activeInHierarchy);
        Assert.Equal("Front", Find("Notecard Title").GetComponent<Text>().text);
    }

    [Fact]
    public void FavouritesFollowTheCourseWithNotecardsAfterTheirChapter()
    {
        // Tools are not opened, so the Favorite button among the main buttons can be clicked.
        Open("arteries", false);
        Click("Favorite");
        Open("skull");
        Click("Text Box");
        Click("Save Notecard");
        Click("Save");
        Click("Tools Back");
        Click("Tools Back");
        Click("Favorite");
        // Arteries was favourited first, yet the notecard sits right after its chapter, Skull, and
        // arteries comes last.
        Assert.Equal(new[] { "Skull", "1.1 My notecard", "Major arteries" }, FavoritesManager.instance.entries.Select(e => e.name));
        // A second click removes the chapter from favourites, while its notecard stays.
        Click("Favorite");
        Assert.False(Find("Favorite").GetComponent<ToggleBase>().isOn);
        Assert.Equal(new[] { "1.1 My notecard", "Major arteries" }, FavoritesManager.instance.entries.Select(e => e.name));
        FavoritesManager.instance.entries.OfType<Notecard>().Single().Delete();
        // Deleting the notecard removes its .notecard file from the data folder.
        Assert.Empty(Directory.GetFiles(data + "/ViewsAndNotecards", "*.notecard"));
    }

    [Fact]
    public void NotesModeAddsATextBoxThatTakesTyping()
    {
        Open("skull");
        Click("Text Box");
        InputField box = Notes.GetComponentsInChildren<InputField>().Single();
        Assert.True(Notes.isActive && Notes.InteractingWithTextbox());
        // In notes mode the back button reads "Done".
        Assert.Equal("Done", Find("Tools Back").GetComponentInChildren<Text>().text);
        Assert.True(box.HostType("Foramen magnum"));
        Assert.True(Notes.modifiedSinceLastSave && box.textComponent.text == "Foramen magnum");
    }

    [Fact]
    public void ADragDrawsALineAndCountsAsAChange()
    {
        Open("skull");
        Click("Draw");
        // Nothing has been drawn yet, so closing would not prompt.
        Assert.False(Notes.ShouldPromptSaveOnClose());
        Drag(100, 400, 300);
        // One 11-step drag makes more than five segments and counts as an unsaved change.
        Assert.True(Segments > 5 && Notes.ShouldPromptSaveOnClose());
    }

    [Fact]
    public void LeavingTheToolsWithChangesAsksToSaveFirst()
    {
        Open("skull");
        Click("Draw");
        Drag(100, 400, 300);
        Click("Tools Back");
        Assert.Equal("Do you want to save your changes before closing?", DialogManager.instance.transform.Find("Dialog Message").GetComponent<Text>().text);
        // button 1 takes the save path, which opens the save panel. button 0 later discards the
        // drawing and leaves the tools.
        Click("button 1");
        Assert.True(Find("Save Notecard").GetComponent<ToggleBase>().isOn && Notes.isActive);
        Click("Save");
        Assert.False(Notes.ShouldPromptSaveOnClose());
        Drag(100, 400, 200);
        Click("Tools Back");
        Click("button 0");
        Assert.False(Notes.isActive || Notes.ShouldPromptSaveOnClose());
        Assert.Equal(0, Segments);
        Assert.Equal(("Back", false), (Find("Tools Back").GetComponentInChildren<Text>().text, Find("Draw").GetComponent<ToggleBase>().isOn));
    }

    [Fact]
    public void EmailComposesTheMailWithItsLinkAndScreenshotIsSaved()
    {
        Open("skull");
        Click("Email");
        // The attachment's path is everything after "attached: ", which is 10 characters long.
        string mail = log.Last(l => l.StartsWith("Mail composer"));
        Assert.StartsWith("Mail composer: \"Anatomy screenshot\"\nHave a look at this view.\n\nMade with the anatomy viewer.\nattached: ", mail);
        Assert.True(File.Exists(mail.Substring(mail.IndexOf("attached: ") + 10)));
        Click("Screenshot");
        Assert.Equal(2, Directory.GetFiles(data + "/Screenshots", "*.png").Length);
    }

    [Fact]
    public void InEditModeANotecardIsRenamedAnEmptyNameTakesTheDefaultAndItIsDeleted()
    {
        // The notecard is made directly through the coroutine, without opening the viewer. Two
        // frames let it finish.
        UIAnimator.instance.StartCoroutine(FavoritesManager.instance.MakeNewNotecard("Front", DataLoader.instance.GetAssetByID<Chapter>(DataLoader.Orderings.Course, "skull"), 0, 0, 8, 8));
        Host.RunFrames(2);
        Click("Favorites"); Click("FavoritesEdit"); Click("Row0");
        InputField name = DialogManager.instance.GetComponentInChildren<InputField>();
        Assert.Equal("Front", name.text);
        // An empty name is replaced by the default "My notecard", which is listed with the "1.1 "
        // prefix.
        name.HostType("");
        Click("button 1");
        Assert.Equal("1.1 My notecard", Find("Row0").GetComponentInChildren<Text>().text);
        Notecard card = FavoritesManager.instance.entries.OfType<Notecard>().Single();
        // The default name is written into the saved file as its base name.
        Assert.Contains("<baseName>My notecard</baseName>", File.ReadAllText(card.saveLocation));
        // button 0 confirms the delete, which removes both the file and the entry.
        Click("Delete"); Click("button 0");
        Assert.False(File.Exists(card.saveLocation) || FavoritesManager.instance.entries.Contains(card));
    }
}
