/*
 * Plays levels 1 and 2 of the Game scene through Session commands. The tests check walking,
 * jumping, the exit to the next level, ground and spikes, the Esc menu's buttons, a button pressed
 * by a dash, and the spring. DashByTheButton is a shared opening that CloneTests also uses.
 * Positions are read from the scene, while toggled and pressed states are read from the objects'
 * compiled lines.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    // In level 2: walks to the wall, back to near x 3, and dashes right, so that the Button is behind.
    public const string DashByTheButton = "choose Levels 2; keys d; frames 50; keys a; frames 10; keys; frames 20; keys d, left shift; frames 1";

    [Fact]
    public void PickingALevelLoadsItAndPutsThePlayerAtItsStart()
    {
        string shown = Session.Run("Game", "choose Levels 1; frames 30; show");

        Assert.Contains("\n  Start (0.00, 1.00) Start|(0.00000, 1.00000, 0.00000)|0|objects_1|Both|11||Tangible|0|1|1|\n", shown);
        Assert.Contains("\nPlayer (0.00, 1.00)\n  Main Camera (0.00, 1.00)\n", shown);
        Assert.Null(GameObject.Find("Levels"));

        // Level 1 is loaded again under a German culture, where the decimal separator is a comma,
        // and the player must still start at (0, 1). The culture is put back before the assertion,
        // so a failing check does not leave it set for later tests.
        CultureInfo before = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Session.Run("Game", "choose Levels 1; frames 30");
        CultureInfo.CurrentCulture = before;
        Assert.Equal(new Vector3(0, 1, 0), Session.At("Player"));
    }

    [Fact]
    public void ThePlayerWalksJumpsAndTakesTheExitToTheNextLevel()
    {
        Session.Run("Game", "choose Levels 1; keys d; frames 20");
        Assert.True(Session.At("Player").x > 1);
        Assert.Equal(1, Session.At("Player").y, 3);

        Session.More("keys space; frames 10");
        Assert.True(Session.At("Player").y > 2);
        Session.More("keys; frames 30");
        Assert.Equal(1, Session.At("Player").y, 3);

        Session.More("keys d; frames 60");
        Assert.Equal("2", Object.FindObjectOfType<LevelHandler>().level);
        // The level counter now reads 2, and the new level's spike sits two units left of the
        // start.
        Assert.Contains("Spike|(-2.00000, 1.00000, 0.00000)", Session.Line("Spike"));
        Assert.InRange(Session.At("Player").x, 0, 4);
    }

    [Fact]
    public void TheEscMenuRestartsClosesAndLeaves()
    {
        Session.Run("Game", "choose Levels 1; keys d; frames 10; keys escape; frames 1");
        Assert.NotNull(GameObject.Find("Restart"));
        // Keys are released for a frame before each escape so that each one is a fresh press; the
        // second press closes the menu.
        Session.More("keys; frames 1; keys escape; frames 1");
        Assert.Null(GameObject.Find("Esc Menu"));

        Session.More("keys; frames 1; keys escape; frames 1; click Restart");
        Assert.Equal(new Vector3(0, 1, 0), Session.At("Player"));
        Assert.Null(GameObject.Find("Esc Menu"));
        Session.More("keys; frames 1; keys escape; frames 1; click Close");
        Assert.Null(GameObject.Find("Esc Menu"));

        Session.More("keys; frames 1; keys escape; frames 1; click Level Select");
        Assert.NotNull(GameObject.Find("Levels"));
        Assert.Null(GameObject.Find("Player"));
        Session.More("keys; frames 1; keys escape; frames 1; click Menu; frames 1");
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GroundStopsThePlayerAndASpikeKillsIt()
    {
        Session.Run("Game", "choose Levels 2; keys d; frames 60");
        Assert.Equal(4, Session.At("Player").x, 2);
        Assert.Equal(1, Session.At("Player").y, 3);

        Session.More("keys r; frames 1; keys a; frames 25");
        // Walking left into the spike sends the player far off, below x -99000, rather than
        // removing it; r brings it back to the start.
        Assert.True(Session.At("Player").x < -99000);
        Session.More("keys r; frames 1");
        Assert.Equal(new Vector3(0, 1, 0), Session.At("Player"));
    }

    [Fact]
    public void ADashByTheButtonTogglesTheWall()
    {
        Session.Run("Game", DashByTheButton);

        // The pressed button shows the pressed sprite and lists 18, 19 and 20 as its linked
        // children.
        Assert.EndsWith("|objects_4_pressed|Both|17|18,19,20|Tangible|1|1|1|", Session.Line("Button"));
        // Grounds 15 to 17 under Level now end in |0|1|0|, the same ending the editor saves for
        // Tangibility off, and the player then gets past the wall at x 5.5.
        Assert.All(Enumerable.Range(15, 3), index => Assert.EndsWith("|0|1|0|", Session.Line("Ground", index)));
        Session.More("keys; frames 10");
        Assert.True(Session.At("Player").x > 5.5f);
    }

    [Fact]
    public void TheSpringThrowsThePlayerUpAndTheLastExitLeadsToTheLevelSelect()
    {
        Session.Run("Game", DashByTheButton + "; keys; frames 20");
        Assert.True(Session.At("Player").y > 2);

        // Waiting and walking left after the spring reaches level 2's exit. The level after 2 has
        // no file, so the message is printed and the level select replaces the player.
        Assert.Contains("Not a valid level name", Session.More("frames 60; keys a; frames 10"));
        Assert.NotNull(GameObject.Find("Levels"));
        Assert.Null(GameObject.Find("Player"));
    }
}
