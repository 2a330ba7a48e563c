/*
 * Plays real levels through the spawn manager, reading its private fields and events by name. It
 * checks wave order, the victory and defeat screens, the end of the game, the open world's boss
 * cycle, kill-streak banners, dialogs that hold back waves and the screensaver scenes that lead
 * into levels. Fight is the shared driver: each frame it kills enemies, keeps the fire key pulsing
 * and polls a completion check until the time limit runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class LevelTests : GameTest
{
    static SpawnManager Spawn { get { return SpawnManager.spawnManager; } }
    static T Get<T>(string field) { return (T)Field(Spawn, field); }
    static GameObject MenuObj(string field) { return (GameObject)Field(Find<UIMenu>(), field); }

    /// <summary>Runs the level, killing every enemy once it has flown in, until the condition holds.</summary>
    static bool Fight(Func<bool> done, float seconds, Action everyFrame = null)
    {
        return Engine.RunUntil(() =>
        {
            // An enemy whose start flag is false gets zero health, so each wave is cleared as soon
            // as it arrives.
            foreach (var e in Spawn.Enemy.Where(e => e != null && !(bool)Field(e.GetComponent<Enemy>(), "start"))) e.GetComponent<Health>().health = 0;
            if (everyFrame != null) everyFrame();
            // Space is released on any frame where some key is held and pressed otherwise, so it
            // toggles every frame and gives a fresh press every other frame.
            if (Input.anyKey) Input.SetKey(KeyCode.Space, false); else Input.SetKey(KeyCode.Space, true);
            return done();
        }, seconds);
    }

    [Fact]
    public void WavesEndInVictoryAndTheResultIsCountedUp()
    {
        StartToMenu();
        ToScene("Level0");
        var waves = new List<int>();
        var finished = new List<int>();
        ((UnityEvent<int, int>)Field(Spawn, "NextLevel")).AddListener((l, w) => waves.Add(w));
        float seconds = 0;
        ((UnityEvent<int, int>)Field(Spawn, "FiishLevel")).AddListener((l, w) =>
        {
            finished.Add(w);
            // GameTime is multiplied by 60 to get seconds, measured against the GameTime held in
            // startdata; the stats text is compared with this value later.
            seconds = (Data.GameTime - ((GameManager.Data)Field(Spawn, "startdata")).GameTime) * 60;
        });
        var announced = new HashSet<string>();
        // Reloading here must not start a level load, unlike the reload after a defeat further
        // down.
        Spawn.Reload();
        Assert.False(GameManager.LoadingLevel());
        Assert.True(Fight(() => MenuObj("FinishMenuObj").activeSelf, 60, () => announced.Add(Get<Text>("UITextMassager").text)));
        Assert.Contains("1 wave is approaching!", announced);
        Assert.Contains("The boss is coming!", announced);
        Assert.Equal(new[] { 1, 2 }, waves);
        // The finish event reports wave -1 once, after waves 1 and 2 were announced.
        Assert.Equal(new[] { -1 }, finished);
        Assert.Equal(1, Data.activeLevel);
        Assert.Equal(("Victory", "Victory!", "Level:0"), (Get<Image>("UIFinishImage").sprite.name, Get<Text>("UIFinishText").text, Get<Text>("UIExpText").text));
        Assert.True(Engine.RunUntil(() => Get<Text>("UIStats").text.EndsWith("c"), 30));
        var stats = Get<Text>("UIStats").text;
        Assert.StartsWith("<color=#E7894EFF>Kills:</color>4  |  <color=#E7894EFF>Damage:</color>", stats);
        // The number after the last '>' is the time with a trailing c, and it must match the
        // measured seconds within 0.011.
        Assert.Equal(seconds, float.Parse(stats.Substring(stats.LastIndexOf('>') + 1).TrimEnd('c')), 0.011);
        // The experience bar shows 210 experience against the 400 needed at player level 0, which
        // gives 0.525.
        Assert.Equal(210f / 400f, Get<Image>("UIExp").fillAmount, 3);
        Spawn.Next();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 3));
    }

    [Fact]
    public void NoPlayerLeftIsADefeat()
    {
        StartToMenu();
        ToScene("Level0");
        Player.GetPlayers()[0].Health().health = 0;
        Assert.True(Fight(() => MenuObj("FinishMenuObj").activeSelf, 15));
        // A defeat leaves activeLevel at 0, so the level is not counted.
        Assert.Equal(("Defeat", "Defeat...", 0), (Get<Image>("UIFinishImage").sprite.name, Get<Text>("UIFinishText").text, Data.activeLevel));
        Spawn.Reload();
        Assert.True(Engine.RunUntil(() => GameManager.LoadingLevel(), 1));
    }

    [Fact]
    public void FinishingTheLastLevelEndsTheGame()
    {
        StartToMenu();
        // Adding 29 levels makes Level2 the last one left, so finishing it opens the finish-game
        // menu instead of the normal finish menu.
        GameManager.gameManager.ConsoleCode("/DATA/ADD/LEVEL", new[] { "29" });
        ToScene("Level2");
        Assert.True(Fight(() => MenuObj("FinishGameMenuObj").activeSelf, 120));
        Assert.True(Data.FinishGame());
        Assert.False(MenuObj("FinishMenuObj").activeSelf);
        Assert.True(Engine.RunUntil(() => Get<Text>("UIStats").text.EndsWith("c"), 30));
        Engine.RunSeconds(3);
        // The first Space after the results count up leaves the scene unchanged, and the second,
        // 1.5 s later, returns to MainMenu.
        Press(KeyCode.Space);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Engine.RunSeconds(1.5f);
        Press(KeyCode.Space);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 3));
    }

    [Fact]
    public void OpenWorldBringsABossEveryCooldownAndRaisesTheGain()
    {
        StartToMenu();
        ToScene("OpenWorld");
        Assert.Equal(1f, Spawn.Gain());
        int most = 0;
        Assert.True(Engine.RunUntil(() =>
        {
            // Health is reset every frame so the player survives until the boss cooldown passes
            // and the gain rises from 1 to 2.
            Player.GetPlayers()[0].Health().health = 1000;
            Input.SetKey(KeyCode.Space, !Input.anyKey);
            most = Math.Max(most, Spawn.Enemy.Count);
            return Spawn.Gain() > 1;
        }, 60));
        Assert.Equal(2f, Spawn.Gain());
        Assert.Contains(Spawn.Enemy, e => e.name == "Boss(Clone)");
        // At no point during that minute are more than 20 enemies alive together.
        Assert.Equal(20, most);
    }

    [Fact]
    public void KillStreaksShowTheHighestTierOncePerCooldown()
    {
        StartToMenu();
        ToScene("Level0");
        var animator = Get<Animator>("imageAnimator");
        // Each call adds ten objects to the enemy list and destroys them in the same frame, and
        // the streak banner reacts to them.
        Action kill = () =>
        {
            for (int i = 0; i < 10; i++)
            {
                var go = new GameObject("Fake");
                Spawn.Enemy.Add(go);
                UnityEngine.Object.Destroy(go);
            }
        };
        kill();
        Engine.RunSeconds(1.1f);
        Assert.Equal(("Series 3", 3), (Get<Image>("imageText").sprite.name, (int)Field(Spawn, "_levelSeriesKills")));
        kill();
        Engine.RunSeconds(1.1f);
        // The second burst comes within the cooldown, so the animator still holds only the trigger
        // from the first banner.
        Assert.Equal(1, animator.Triggers.Count);
        Engine.RunSeconds(2.5f);
        // After the cooldown the series counter has dropped from 3 to 1 or 2.
        Assert.InRange((int)Field(Spawn, "_levelSeriesKills"), 1, 2);
    }

    [Fact]
    public void DialogsTypeTheirLinesAndHoldTheWaves()
    {
        StartToMenu();
        ToScene("Level0");
        var dialogs = Find<Dialogs>();
        // Reaches the first dialog of the first level through the private LevelsDialogs and
        // dialogs arrays.
        var dialog = ((Array)Field(((Array)Field(dialogs, "LevelsDialogs")).GetValue(0), "dialogs")).GetValue(0);
        bool ended = false;
        ((UnityEvent)Field(dialog, "EndDialog")).AddListener(() => ended = !dialogs.DialogActive());
        var panel = ((Array)Field(dialogs, "panels")).GetValue(0);
        Engine.RunSeconds(2);
        Assert.True(dialogs.DialogActive());
        Assert.Equal("Break out of the prison station and get past its guards.\n <color=#E7894EFF>Press any key...</color>", ((Text)Field(panel, "Text")).text);
        Assert.Equal(new[] { "Talk" }, ((Animator)Field(panel, "AnimatorIcon")).Triggers);
        Engine.RunSeconds(3);
        // While the dialog is open the message text stays empty, so no wave is announced.
        Assert.Equal("", Get<Text>("UITextMassager").text);
        Press(KeyCode.Space);
        Engine.RunSeconds(0.6f);
        // Space closes the line, and the panel animator then gets Play followed by Exit; the wave
        // announcement follows half a second later.
        Assert.Equal(new[] { "Play", "Exit" }, ((Animator)Field(panel, "Animator")).Triggers);
        Assert.True(ended);
        Engine.RunSeconds(0.5f);
        Assert.StartsWith("1 wave", Get<Text>("UITextMassager").text);
    }

    [Fact]
    public void ScreensaverPlaysItsVideoThenLoadsTheLevel()
    {
        StartToMenu();
        Find<UIMenu>().Play();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Screensaver0", 3));
        Engine.RunFrames(2);
        var screensaver = Find<ScreensaverManager>();
        var player = (VideoPlayer)Field(screensaver, "videoPlayer");
        // Two frames after the scene loads, video and audio are both playing and the RawImage
        // shows the video's texture.
        Assert.True(player.isPlaying && ((AudioSource)Field(screensaver, "audioSource")).isPlaying);
        Assert.Same(player.texture, ((RawImage)Field(screensaver, "image")).texture);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level0", 6));

        ToScene("Screensaver0");
        // Fire1 skips the video, and Level0 loads within 2.2 s of the press.
        Press("Fire1");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level0", 2.2f));
    }

    [Fact]
    public void EachChapterOpensThroughItsOwnScreensaver()
    {
        StartToMenu();
        // Five added levels move play to chapter 1, whose Play goes through Screensaver1 to
        // Level1.
        GameManager.gameManager.ConsoleCode("/DATA/ADD/LEVEL", new[] { "5" });
        Find<UIMenu>().Play();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Screensaver1", 3));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level1", 6));
    }
}
