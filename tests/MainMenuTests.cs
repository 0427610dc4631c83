/*
 * Checks from the Main scene that Play opens the Game scene with levels 1 and 2 listed and no
 * player, and that Quit sets Application.quitting and loads no scene.
 */
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void PlayOpensTheGameWithItsLevelsListed()
    {
        string shown = Session.Run("Main", "click Play; frames 1; show");

        Assert.Contains("scene Game", shown);
        Assert.Contains("Levels (0.00, 0.00) [Select a level], 1, 2\n", shown);
        Assert.DoesNotContain("Player", shown);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        string shown = Session.Run("Main", "click Quit; show");

        Assert.True(Application.quitting);
        Assert.DoesNotContain("scene", shown);
    }
}
