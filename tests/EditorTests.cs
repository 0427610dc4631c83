/*
 * Exercises the level editor through Session. Clicks place, select, link, move and delete level
 * objects, and the panel's fields and dropdowns set the values of new or selected objects. Results
 * are checked through each object's compiled line and through the files saved under the copied
 * Resources/Levels. The tests also check that a saved level loads both in the editor and in the
 * game. Click builds the command text for one press and release at a screen point. Field and
 * Placed read back a panel field's text and the number of objects under Level.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
    private static string Levels => Path.Combine(Session.DataPath, "Resources", "Levels");

    // One unit is 60 pixels and the screen's centre (400, 300) is the world's (0, 0).
    private static string Click(int x, int y, string held = "")
    {
        // The held key goes down with the mouse button and is released one frame after it, so it
        // is still down when the button comes up.
        string with = held == string.Empty ? string.Empty : held + ", ";
        return $"mouse {x} {y}; keys {with}mouse 0; frames 1; keys {held}; frames 1; keys; frames 1; ";
    }

    private static string Field(string name) => GameObject.Find(name).GetComponent<InputField>().text;

    private static int Placed => GameObject.Find("Level").transform.Cast<Transform>().Count();

    [Fact]
    public void PlacedObjectsAreSavedLoadedAndPlayed()
    {
        // Clicks at x 400 and 460 place Ground at world x 0 and 1, numbered 0 and 1 in their
        // lines.
        Session.Run("Editor", Click(400, 300) + Click(460, 300) + "type LevelName mine; click Save");
        string[] saved = File.ReadAllLines(Path.Combine(Levels, "mine.txt"));
        Assert.Equal(new[] { "Ground|(0.00000, 0.00000, 0.00000)|9|objects_0|Both|0||Tangible|0|1|1|", "Ground|(1.00000, 0.00000, 0.00000)|9|objects_0|Both|1||Tangible|0|1|1|" }, saved);

        // After leaving and reopening the editor, loading mine restores both lines, and a click at
        // world x 2 continues the numbering at 2.
        Session.More("click Exit; frames 1; click Editor; frames 1; type LevelName mine; click Load; " + Click(520, 300));
        Assert.Equal(saved, new[] { Session.Line("Ground"), Session.Line("Ground", 1) });
        Assert.Equal("Ground|(2.00000, 0.00000, 0.00000)|9|objects_0|Both|2||Tangible|0|1|1|", Session.Line("Ground", 2));

        Session.More("click Exit; frames 1; click Play; frames 1; choose Levels mine");
        Assert.Equal(saved[1], Session.Line("Ground", 1));
    }

    [Fact]
    public void TheTestSceneSavesAndLoadsLevelOne()
    {
        Session.Run("Test", string.Empty);
        string level = File.ReadAllText(Path.Combine(Levels, "1.txt"));
        // Level one has 13 objects. Its file is deleted so that pressing o must write it again
        // with the same text, and i must load those 13 objects back.
        Assert.Equal(13, Placed);
        File.Delete(Path.Combine(Levels, "1.txt"));

        Session.More("keys o; frames 1; keys; frames 1");
        Assert.Equal(level, File.ReadAllText(Path.Combine(Levels, "1.txt")));
        Session.More("keys i; frames 1");
        Assert.Equal(13, Placed);
    }

    [Fact]
    public void PlacingSnapsTakesThePanelsValuesAndSkipsThePanel()
    {
        // The drag over x 410, 440 and 442 places objects at world x 0 and 0.5, because 440 and
        // 442 snap to the same point. The click at x 700 falls on the panel and places nothing.
        Session.Run("Editor", "mouse 410 300; keys mouse 0; frames 1; mouse 440 300; frames 1; mouse 442 300; frames 1; keys; frames 1; " + Click(700, 300));
        Assert.Equal(2, Placed);
        Assert.Equal("Ground|(0.50000, 0.00000, 0.00000)|9|objects_0|Both|1||Tangible|0|1|1|", Session.Line("Ground", 1));

        Session.More("choose Objects Spike");
        Assert.Equal(new[] { "10", "objects_2", "0", "8" }, new[] { "Layer", "SpriteName", "XOffset", "Snap" }.Select(name => Field(name).Trim()));
        Session.More("type Snap 16; toggle Tangibility off; choose ToggleType Clone; choose InteractionLayer Player; " + Click(470, 360));
        Assert.Equal("Spike|(1.00000, 1.00000, 0.00000)|10|objects_2|Player|2||Clone|0|1|0|", Session.Line("Spike"));

        // Emptied SpriteName and Layer fields fall back to objects_0 and 9, as the next assertion
        // shows.
        Session.More("type SpriteName; type Layer; " + Click(400, 420));
        Assert.Equal("Spike|(0.00000, 2.00000, 0.00000)|9|objects_0|Player|3||Clone|0|1|0|", Session.Line("Spike", 1));
    }

    [Fact]
    public void ASelectedObjectIsShownAndEditedInThePanel()
    {
        // A shift-click on the object at (460, 300) selects it instead of placing another, so the
        // panel shows that object's values rather than the ones just chosen.
        Session.Run("Editor", Click(460, 300) + "choose ToggleType null; choose InteractionLayer Clone; " + Click(460, 300, "left shift"));
        Assert.Equal(new[] { "2", "0", "objects_0", "9" }, new[] { "X", "Y", "SpriteName", "Layer" }.Select(Field));
        Assert.Equal(new[] { 0, 0 }, new[] { "ToggleType", "InteractionLayer" }.Select(name => GameObject.Find(name).GetComponent<Dropdown>().value));

        // The panel's X and Y are twice the world position: the field showed 2 for world x 1, and
        // X 4, Y 2 move the object to (2, 1).
        Session.More("type X 4; type Y 2; frames 2");
        Assert.Equal(new Vector3(2, 1, 0), Session.At("Ground"));

        // The selected Ground's material has _MouseOver at 1, and shift-clicking empty space at
        // (200, 200) sets it back to 0.
        Material outline = GameObject.Find("Ground").GetComponent<Renderer>().material;
        Assert.Equal(1, outline.GetFloat("_MouseOver"));
        Session.More(Click(200, 200, "left shift"));
        Assert.Equal(0, outline.GetFloat("_MouseOver"));
    }

    [Fact]
    public void CtrlClickLinksTheSelectionAsChildren()
    {
        // A shift-drag from (320, 320) to (410, 280) box-selects the objects at world x -1 and 0.
        // A ctrl-click on the third object then links them as its children, listed as 1,0.
        Session.Run("Editor", Click(340, 300) + Click(400, 300) + Click(460, 300) + "mouse 320 320; keys left shift, mouse 0; frames 1; mouse 410 280; frames 1; keys left shift; frames 1; keys; frames 1; " + Click(460, 300, "left ctrl"));

        Assert.Equal("Ground|(1.00000, 0.00000, 0.00000)|9|objects_0|Both|2|1,0|Tangible|0|1|1|", Session.Line("Ground", 2));
    }

    [Fact]
    public void TheSelectionMovesAndIsDeletedAndTheViewPans()
    {
        // A right-drag with shift from y 300 to 360 moves the selected Ground up one unit. A
        // right-drag alone pans the camera instead and leaves the object where it is.
        Session.Run("Editor", Click(400, 300) + Click(460, 300) + Click(400, 300, "left shift") + "keys left shift, mouse 1; frames 1; mouse 400 360; frames 1; keys; frames 1");
        Assert.Equal(new Vector3(0, 1, 0), Session.At("Ground"));

        Session.More("keys mouse 1; frames 1; mouse 400 300; frames 1; keys; frames 1");
        Assert.Equal(1.2f, Session.At("Main Camera").y, 3);
        Assert.Equal(new Vector3(0, 1, 0), Session.At("Ground"));

        // Delete removes the selected object, leaving one of the two.
        Session.More("keys delete; frames 1");
        Assert.Equal(1, Placed);
    }

    [Fact]
    public void HelpShowsWhileHIsHeldAndAMissingLevelIsReported()
    {
        Session.Run("Editor", "keys h; frames 1");
        Assert.Equal(File.ReadAllText(Path.Combine(Session.DataPath, "Resources", "Text", "help.txt")), GameObject.Find("Help Box").GetComponent<Text>().text);
        Session.More("keys; frames 1");
        Assert.Null(GameObject.Find("Help Box"));

        // Loading a name that has no level file prints this message, which More returns.
        Assert.Contains("Not a valid level name", Session.More("type LevelName nowhere; click Load"));
    }
}
