/*
 * Plays from the splash through the menu and level select into level one, then checks the order of
 * scene loads.
 */
using Xunit;

public class ExampleTests : GameTest
{
    [Fact]
    public void PlaysFromTheSplashThroughTheMenuAndLevelSelectIntoLevelOne()
    {
        Start();
        Play("wait 3", "click Menu Play LevelSelect", "wait 2", "click LevelSelect LoadLevel 1", "wait 2", "show GameManager");
        Assert.Equal("1", Scene);
        string log = Output.ToString();
        // Each scene name must first appear in the captured log in load order.
        Assert.True(log.IndexOf("\"Menu\"") < log.IndexOf("\"LevelSelect\"") && log.IndexOf("\"LevelSelect\"") < log.IndexOf("\"1\""));
    }
}
