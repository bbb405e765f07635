using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GuestSignInLoadsTheBoard()
    {
        Play.Guest(skipTutorial: false);
        var screen = Play.Show();
        Assert.Contains("GamePanel/txtRolls: 50/50", screen);
        Assert.Contains("TutorialPopup", screen);
        Play.Wait(10);
        Assert.Empty(Engine.Errors);
    }
}
