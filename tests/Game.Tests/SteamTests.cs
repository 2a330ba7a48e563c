/*
 * Runs the game with Steam reported as running and checks what it reads from and writes to Steam:
 * UI language, persona name, avatar, achievements, leaderboard scores and the overlay pause. The
 * fake Steam user and language are given through environment variables before the game starts, and
 * User switches the user mid-test so scores can be posted under different ids. Private state such
 * as m_Achievements and the leaderboard row widgets is read through the Field helper, after
 * StartToMenu has brought the game to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SteamTests : GameTest
{
    public SteamTests()
    {
        // xUnit builds a new instance for each test, so every test starts with Steam running and
        // user "1"/"Ace".
        Environment.SetEnvironmentVariable("STEAM_RUNNING", "1");
        User("1", "Ace");
    }

    static void User(string id, string name)
    {
        Environment.SetEnvironmentVariable("STEAM_USER_ID", id);
        Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", name);
    }

    /// <summary>
    /// Only the out value is returned; the bool result of GetAchievement is discarded.
    /// </summary>
    static bool Achieved(string name)
    {
        bool achieved;
        SteamUserStats.GetAchievement(name, out achieved);
        return achieved;
    }

    [Fact]
    public void StartSyncsLanguageAchievementsLeaderboardNameAndAvatar()
    {
        Environment.SetEnvironmentVariable("STEAM_UI_LANGUAGE", "russian");
        Engine.Start("StartScane");
        // The expected log line is the localized message written when the leaderboard cannot be
        // posted to while it is not yet loaded.
        Engine.RunSeconds(2.5f);
        Assert.Equal("StartScane", SceneManager.GetActiveScene().name);
        Assert.Contains("Log: Не удается загрузить в таблицу лидеров, потому что пока не загружен", Engine.Log);
        StartToMenu();
        // Steam's "russian" becomes the "ru" code, and the player name comes from the Steam
        // persona instead of the "PRISONER 25" default.
        Assert.Equal(("ru", "Ace"), (Data.LanguageName, Data.NamePlayer));
        // The 184-pixel width identifies the avatar texture loaded for the Steam user.
        Assert.Equal(184, GameManager.gameManager.IconPlayer.texture.width);
        var first = ((Array)Field(GameManager.gameManager, "m_Achievements")).GetValue(0);
        Assert.Equal("Finish the first chapter", Field(first, "m_strDescription"));
        Assert.True(GameManager.gameManager.GetLeaderboarInitialized());
        Assert.Equal(0, GameManager.gameManager.GetListEntriesLeaderboard(0).m_nScore);
        Assert.Same(GameManager.gameManager.IconPlayer, ((Image)Field(Find<UIMenu>(), "IconPlayer")).sprite);
    }

    [Fact]
    public void AchievementsUnlockAtTheirThresholds()
    {
        StartToMenu();
        // Twenty-four kills leave KILLS_25 locked. The 25th kill, one death and five level
        // advances then unlock KILLS_25, DEATH_1 and CHAPTER_1, but not CHAPTER_2 or KILLS_50.
        for (int i = 0; i < 24; i++) Data.AddNumberOfKills();
        Engine.RunFrames(2);
        Assert.False(Achieved("KILLS_25"));
        Data.AddNumberOfKills();
        Data.AddNumberOfDeaths();
        for (int i = 0; i < 5; i++) Data.NextLevel();
        Engine.RunFrames(2);
        Assert.Equal(new[] { true, true, true, false, false }, new[] { "KILLS_25", "DEATH_1", "CHAPTER_1", "CHAPTER_2", "KILLS_50" }.Select(Achieved));
    }

    [Fact]
    public void LeaderboardShowsTheBestScoreOfEachUser()
    {
        StartToMenu();
        var lists = new List<List<LeaderboardEntry_t>>();
        // Every list the leaderboard event raises is kept, but only the last one is checked.
        GameManager.gameManager.uploadLeaderBoard += l => lists.Add(l);
        GameManager.gameManager.UpdateScore(10);
        Engine.RunFrames(2);
        User("2", "Bob");
        GameManager.gameManager.UpdateScore(30);
        Engine.RunFrames(2);
        User("1", "Ace");
        // Ace posts 5 after 10 and Bob posts 30, so the last list must read 30 then 10: each user
        // keeps their best score, ordered highest first.
        GameManager.gameManager.UpdateScore(5);
        Engine.RunFrames(2);
        Assert.Equal(new[] { 30, 10 }, lists.Last().Select(e => e.m_nScore));

        // Reloading the menu rebuilds the leaderboard rows from the downloaded entries.
        ToScene("MainMenu");
        Engine.RunFrames(5);
        var rows = (List<LeaderboardUI>)Field(Find<Leaderboard>(), "waeponUIInventory");
        Assert.Equal(2, rows.Count(r => r.gameObject.activeSelf));
        Assert.Equal(new[] { "Bob", "Ace" }, rows.Select(r => ((Text)Field(r, "Name")).text));
        // Each row shows its rank before its score, so Bob's row is "1 30" and Ace's row is "2
        // 10".
        Assert.Equal(new[] { "1 30", "2 10" }, rows.Select(r => ((Text)Field(r, "Index")).text + " " + ((Text)Field(r, "Score")).text));
        // The second row's anchored y of -32 checks how far apart the rows are placed.
        Assert.Equal(-32f, ((RectTransform)Field(rows[1], "_rectTransform")).anchoredPosition.y);
        Assert.All(rows, r => Assert.Equal(184, r.Icon.sprite.texture.width));
    }

    [Fact]
    public void OverlayPausesTheGame()
    {
        StartToMenu();
        // A scale other than 1 proves that closing the overlay restores the previous value, not a
        // fixed one.
        Time.timeScale = 0.5f;
        SteamManager.SetOverlay(true);
        Engine.RunFrames(1);
        Assert.Equal(0f, Time.timeScale);
        SteamManager.SetOverlay(false);
        Engine.RunFrames(1);
        Assert.Equal(0.5f, Time.timeScale);
    }
}
