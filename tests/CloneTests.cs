/*
 * Drives the Game scene through Session to check the clone mechanic, using scripted key and frame
 * commands. Return records a clone that replays the player's path from the start, and backspace
 * drops the last clone. The r key restarts every clone together, and a preview clone shows the
 * input on the clone side. Each test starts a fresh scene with Session.Run and continues it with
 * Session.More, so each assertion depends on what all earlier commands in the test left behind.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CloneTests
{
    /// <summary>
    /// Looked up anew on each read, so it follows whatever Player the running scene holds.
    /// </summary>
    private static Movement Player => GameObject.Find("Player").GetComponent<Movement>();

    [Fact]
    public void ARecordedCloneReplaysThePlayersPath()
    {
        Session.Run("Game", "choose Levels 1; keys d; frames 10");
        float walked = Session.At("Player").x;

        // Return followed by releasing all keys puts the player back at its start (0, 1) with the
        // clone beside it. The clone then covers the same distance in 10 frames that the player
        // walked, and is gone one frame later.
        Session.More("keys return; frames 1; keys");
        Assert.Equal(new Vector3(0, 1, 0), Session.At("Player"));
        Assert.Equal(new Vector3(0, 1, 0), Session.At("Clone(Clone)"));
        Session.More("frames 10");
        Assert.Equal(walked, Session.At("Clone(Clone)").x, 3);
        Session.More("frames 1");
        Assert.Null(GameObject.Find("Clone(Clone)"));

        Session.More("keys d; frames 20; keys return; frames 1; keys; frames 30");
        Assert.Equal(2, Player.clones.Count);
        Assert.True(Player.clones[1].transform.position.x > walked);
    }

    [Fact]
    public void BackspaceRemovesTheLastCloneAndRestartReplaysTheRest()
    {
        Session.Run("Game", "choose Levels 1; keys d; frames 10; keys return; frames 1; keys d; frames 5; keys return; frames 1; keys; frames 5");
        Assert.True(Session.At("Clone(Clone)").x > 0.1f);

        Session.More("keys backspace; frames 1");
        Assert.Single(Player.clones);
        Session.More("keys; frames 5; keys r; frames 1");
        Assert.Equal(0, Player.clones[0].transform.position.x, 1);
        Assert.True(Player.clones[0].activeSelf);
    }

    [Fact]
    public void ThePreviewCloneMirrorsTheInputOnTheCloneSideAndTabFollowsIt()
    {
        Session.Run("Game", "choose Levels 2");
        // Walls at x 5 are set to stop only the player, so the player halts at 4 while the preview
        // clone walks through.
        foreach (LevelObject wall in Object.FindObjectsOfType<LevelObject>().Where(each => each.transform.position.x == 5))
        {
            wall.cloneLayer = "Player";
        }

        Session.More("keys d; frames 60");
        Assert.Equal(4, Session.At("Player").x, 2);
        Assert.True(Session.At("previewClone").x > 5.5f);
        Session.More("keys tab; frames 1");
        Assert.Equal("previewClone", Camera.main.transform.parent.name);
        Session.More("keys; frames 1; keys tab; frames 1");
        Assert.Equal("Player", Camera.main.transform.parent.name);
    }

    [Fact]
    public void ACloneThatReplaysADashPressesTheButtonForThePlayer()
    {
        Session.Run("Game", PlayTests.DashByTheButton + "; keys return; frames 1; keys d; frames 120");

        Assert.EndsWith("|objects_4_pressed|Both|17|18,19,20|Tangible|1|1|1|", Session.Line("Button"));
        Assert.True(Session.At("Player").x > 5.5f);
    }
}
