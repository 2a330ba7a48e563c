/*
 * Starts the game from the "StartScane" scene with no saved data, then checks the defaults it
 * creates and the timed fade into the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartsOnNewDataAndFadesIntoMainMenu()
    {
        Engine.Start("StartScane");
        Engine.RunSeconds(1);
        Assert.Equal("StartScane", SceneManager.GetActiveScene().name);
        Assert.Contains("Warning: No Data...", Engine.Log);
        Assert.Equal("PRISONER 25", Data.NamePlayer);
        Assert.Equal(100, Data.PlayerScore);
        Assert.Equal(0, Data.PlayerLevel);
        Assert.True(GameManager.LoadingLevel());

        // The loading flag stays true across the scene switch. The time limits bound the fade: the
        // menu must appear within 1.5 s and loading must end within 2.1 s, and no new load may
        // begin in the following second.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 1.5f));
        Assert.True(GameManager.LoadingLevel());
        Assert.True(Engine.RunUntil(() => !GameManager.LoadingLevel(), 2.1f));
        Assert.False(Engine.RunUntil(() => GameManager.LoadingLevel(), 1));
    }
}
