/*
 * Checks the main menu and the shared UI manager: menu fade-in and fade-out, and cursor state per
 * scene and input device. It covers the debug overlay with its stats, log and console, the console
 * commands themselves, the player panel, settings, the chapter map, routing of Play, pause with
 * keyboard selection, and help hints for each device. Private fields of UIMenu and UIManager are
 * read by name, and timing checks step the engine frame by frame or second by second.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    static T Get<T>(string field) { return (T)Field(Find<UIMenu>(), field); }

    [Fact]
    public void MenusFadeAndTheCursorFollowsTheScene()
    {
        Engine.Start("StartScane");
        var ui = UIManager.uiManager;
        StartToMenu();
        // The UIManager created in StartScane carries over into the menu scene as the same
        // instance.
        Assert.Same(ui, UIManager.uiManager);
        var menu = Get<GameObject>("NoMoney");
        var group = menu.GetComponent<CanvasGroup>();
        ui.MenuOpen(menu);
        Assert.True(menu.activeSelf);
        Engine.RunFrames(5);
        // Five frames in, the menu is partway through fading in, and by frame 30 alpha has reached
        // 1.
        Assert.InRange(group.alpha, 0.1f, 0.5f);
        Engine.RunFrames(25);
        Assert.Equal(1f, group.alpha, 3);
        ui.MenuClose(menu);
        // Closing stops blocking raycasts at once, before the fade-out finishes.
        Assert.False(group.blocksRaycasts);
        Engine.RunFrames(5);
        // Reopening in the middle of a fade-out brings alpha back to full within ten frames.
        ui.MenuOpen(menu);
        Engine.RunFrames(10);
        Assert.Equal(1f, group.alpha, 3);
        ui.MenuClose(menu);
        Engine.RunFrames(5);
        // The closing menu stays active while it fades and is only deactivated after about 30
        // frames.
        Assert.True(menu.activeSelf);
        Engine.RunFrames(25);
        Assert.False(menu.activeSelf);
        // In the menu without a gamepad, the cursor is visible and confined to the window.
        Assert.Equal((true, CursorLockMode.Confined), (Cursor.visible, Cursor.lockState));

        Input.SetJoystickNames("Pad");
        Engine.RunSeconds(2.1f);
        // A connected joystick hides and locks the cursor within 2.1 s, and in a level the cursor
        // is hidden and locked even without one.
        Assert.Equal((false, CursorLockMode.Locked), (Cursor.visible, Cursor.lockState));
        Input.SetJoystickNames();
        ToScene("Level0");
        Assert.Equal((false, CursorLockMode.Locked), (Cursor.visible, Cursor.lockState));
    }

    [Fact]
    public void DebugOverlayShowsStatsAndSendsConsoleCommands()
    {
        StartToMenu();
        var ui = UIManager.uiManager;
        var stats = (GameObject)Field(ui, "stateUI");
        Input.SetKey(KeyCode.LeftControl, true);
        Input.SetKey(KeyCode.LeftAlt, true);
        // LeftShift pressed while Ctrl and Alt are held does not open the overlay, but F1 pressed
        // with all three held does.
        Press(KeyCode.LeftShift);
        Assert.False(stats.activeSelf);
        Input.SetKey(KeyCode.LeftShift, true);
        Press(KeyCode.F1);
        Assert.True(stats.activeSelf);
        Engine.RunSeconds(0.6f);
        // Within 0.6 s the stats text starts with the screen mode line and a second line reading
        // 50.
        Assert.StartsWith("1920 x 1080 @ 60Hz\n50\n", ((Text)Field(ui, "statsText")).text);

        for (int i = 0; i < 30; i++) Debug.Log("line " + i);
        Debug.LogError("broken");
        var log = ((Text)Field(ui, "LogText")).text.Split('\n');
        Assert.Equal(22, log.Length);
        Assert.Equal("<color=white>line 10</color>", log[0]);
        Assert.Equal("<color=red>broken</color>", log[20]);

        ((InputField)Field(ui, "InputFieldConsole")).text = "/DATA/ADD/MONEY 50";
        // F2 sends the console field's text as a command: the 50 is added to the starting 100, the
        // field is cleared, and the echoed result is logged in yellow.
        Press(KeyCode.F2);
        Assert.Equal(150, Data.PlayerScore);
        Assert.Equal("", ((InputField)Field(ui, "InputFieldConsole")).text);
        Assert.Contains("<color=yellow>/DATA/ADD/MONEY::50::DONE</color>", ((Text)Field(ui, "LogText")).text);

        Press(KeyCode.F1);
        Assert.True(Engine.RunUntil(() => !stats.activeSelf, 1));
    }

    [Fact]
    public void ConsoleCommandsChangeTheGame()
    {
        StartToMenu();
        var gm = GameManager.gameManager;
        // 450 experience passes the 400 needed for level 1, leaving 50.
        Assert.Equal("/DATA/ADD/EXP::450::DONE", gm.ConsoleCode("/DATA/ADD/EXP", new[] { "450" }));
        Assert.Equal((1, 50), (Data.PlayerLevel, Data.PlayerExperience));
        gm.ConsoleCode("/DATA/ADD/LEVEL", new[] { "6" });
        // Six levels past the start land in chapter 1, level 1, since chapter 0 holds five levels.
        Assert.Equal((1, 1), (Data.activeChapter, Data.activeLevel));
        gm.ConsoleCode("/DATA/SET/NAME_PLAYER", new[] { "Ace", "Pilot" });
        // The name arguments are joined with a space.
        Assert.Equal("Ace Pilot", Data.NamePlayer);
        gm.ConsoleCode("/!FULL_SCREEN", new string[0]);
        // The command toggles full screen, which was on.
        Assert.False(Screen.fullScreen);
        gm.ConsoleCode("/DATA/SET/DATA", new string[0]);
        Assert.True(File.Exists(Path.Combine(dataPath, "sd45.z25")));
        gm.ConsoleCode("/DATA/RELOAD/GAME", new string[0]);
        // After the reload, gm.data again holds the default name and chapter 0.
        Assert.Equal(("PRISONER 25", 0), (gm.data.NamePlayer, gm.data.activeChapter));
        // An unknown command is echoed with its arguments joined by a space, followed by an error
        // text.
        Assert.Equal("/CHEAT::1 2::ERROR: THIS CODE IS NOT...", gm.ConsoleCode("/CHEAT", new[] { "1", "2" }));
    }

    [Fact]
    public void ConsoleLoadsTheSceneAtABuildIndex()
    {
        StartToMenu();
        GameManager.gameManager.ConsoleCode("/LOADING_SCANE", new[] { "3" });
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level0", 3));
        GameManager.gameManager.ConsoleCode("/LOADING_SCANE", new[] { "9" });
        // Build index 3 is Level0, and index 9 produces no loading message that names 9.
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("LOADING SCANE") && l.Contains("9"));
    }

    [Fact]
    public void ConsoleCommandWithoutItsNumberIsLoggedAndTheGameGoesOn()
    {
        StartToMenu();
        var ui = UIManager.uiManager;
        ui.MenuOpen((GameObject)Field(ui, "stateUI"));
        ((InputField)Field(ui, "InputFieldConsole")).text = "/DATA/ADD/MONEY";
        Press(KeyCode.F2);
        // The missing argument throws inside the command. The exception is logged, the score stays
        // unchanged, and the menu keeps updating on later frames.
        Assert.Contains(Engine.Log, l => l.StartsWith("Exception: IndexOutOfRangeException"));
        Assert.Equal(100, Data.PlayerScore);
        Data.SetPlayerScore(5);
        Engine.RunFrames(1);
        Assert.Equal("105", Get<Text>("CountPlayer").text);
    }

    [Fact]
    public void PlayerPanelShowsNameLevelExperienceAndScore()
    {
        Engine.Start("StartScane");
        Engine.RunFrames(1);
        Data.SetPlayerExperience(600);
        StartToMenu();
        Assert.Equal("PRISONER 25", Get<Text>("NamePlayer").text);
        Assert.Equal("Level: 1", Get<Text>("LevelPlayer").text);
        // 600 experience gives level 1 with 200 of the 800 needed for level 2, so the bar stands
        // at 0.25.
        Assert.Equal(0.25f, Get<Image>("ExpPlayer").fillAmount);
        Assert.Equal("Avatar", Get<Image>("IconPlayer").sprite.name);
        Data.SetPlayerScore(20);
        Engine.RunFrames(1);
        // The score text updates one frame after the change, showing 100 + 20.
        Assert.Equal("120", Get<Text>("CountPlayer").text);
    }

    [Fact]
    public void SettingsListAndApplyTheChoices()
    {
        StartToMenu();
        var menu = Find<UIMenu>();
        var resolutions = Get<Dropdown>("ScreenResolutionsUI");
        // The resolution list holds four multiples of 480x270, and the 1920x1080 screen selects
        // index 3.
        Assert.Equal(new[] { "480x270", "960x540", "1440x810", "1920x1080" }, resolutions.options.Select(o => o.text));
        Assert.Equal(3, resolutions.value);
        Assert.Equal(0, Get<Dropdown>("LanguageUI").value);
        bool raised = false;
        Data.newScreenResolution += () => raised = true;
        menu.ScreenResolution(1);
        // Choosing index 1 resizes the screen to 960x540 and raises newScreenResolution.
        Assert.Equal((960, 540, true), (Screen.width, Screen.height, raised));
        menu.FullScreen(false);
        Assert.Equal((false, false), (Screen.fullScreen, Data.FullScreen));
        menu.Glitchg(true);
        Assert.True(Data.EnabledGlitchg && PixelPerfectCamera.pixelPerfectCamera.EnabedVHSEffect);
        menu.SoundVolume(0.3f);
        Assert.Equal((0.3f, 0.3f), (Data.SoundVolume, AudioListener.volume));
        // Intensity starts at 4, and a slider change reaches Data by the next frame.
        Assert.Equal(4, Get<Slider>("IntensityUI").value);
        Get<Slider>("IntensityUI").value = 8;
        Engine.RunFrames(1);
        Assert.Equal(8, Data.GetIntensity());
    }

    [Fact]
    public void ChapterMapShowsTheActiveChapterInTheCurrentLanguage()
    {
        Engine.Start("StartScane");
        Engine.RunFrames(1);
        // Of eight levels, five finish chapter 0 and three more lead into chapter 1, which unlocks
        // the first two chapter images.
        for (int i = 0; i < 8; i++) Data.NextLevel();
        StartToMenu();
        var chapters = Get<Image[]>("Chapters");
        var unlocked = Get<Sprite>("ChapterTrue");
        Assert.Equal(new[] { true, true, false }, chapters.Select(c => c.sprite == unlocked));
        Assert.True(Get<GameObject[]>("LinePoints")[1].activeSelf);
        Assert.Equal("Chapter 2 - \"Tremors\"", Get<Text>("ChapterNameLanguage").text);
        // Level 3 of chapter 1's 10 fills the path line to 0.3 and shows Path 3/10.
        Assert.Equal(0.3f, Get<Image>("LevelLine").fillAmount, 4);
        Assert.Equal("Path 3/10", Get<Text>("LevelText").text);
        Find<UIMenu>().Language(1);
        Assert.Equal("Пояс астероидов дрожит от погони флота.", Get<Text>("ChapterDiscrirtionLanguage").text);
        Find<UIMenu>().LanguagePassedPatch("Путь");
        // LanguagePassedPatch replaces the path word and appends KM to the count.
        Assert.Equal("Путь 3/10 KM", Get<Text>("LevelText").text);

        GameManager.gameManager.ConsoleCode("/DATA/ADD/LEVEL", new[] { "30" });
        ToScene("MainMenu");
        // Adding 30 more runs past the last level, so the map shows the final chapter as full, at
        // 15 of 15.
        Assert.Equal("Путь 15/15", Get<Text>("LevelText").text);
        Assert.Equal(1f, Get<Image>("LevelLine").fillAmount);
        Assert.True(Get<GameObject[]>("LinePoints")[2].activeSelf);
    }

    [Fact]
    public void PlayRoutesToTheScreensaverOrTheLevel()
    {
        StartToMenu();
        Find<UIMenu>().Play();
        // With no levels completed, Play opens the first chapter's screensaver.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Screensaver0", 3));
        ToScene("MainMenu");
        Data.NextLevel();
        // After one level, NextLevelButton loads Level0 directly, without a screensaver.
        Find<UIMenu>().NextLevelButton();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level0" && !GameManager.LoadingLevel(), 5));
        ToScene("MainMenu");
        GameManager.gameManager.ConsoleCode("/DATA/ADD/LEVEL", new[] { "40" });
        Find<UIMenu>().Play();
        // Past the last level, Play goes straight to Level2.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level2" && !GameManager.LoadingLevel(), 5));
        ToScene("OpenWorld");
        Find<UIMenu>().NextLevelButton();
        // In the open world, NextLevelButton reloads OpenWorld through the loading state.
        Assert.True(Engine.RunUntil(() => GameManager.LoadingLevel(), 1));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "OpenWorld" && !GameManager.LoadingLevel(), 5));
    }

    [Fact]
    public void CancelPausesAndKeysSelectTheMenu()
    {
        StartToMenu();
        ToScene("Level0");
        var events = Get<EventSystem>("eventSystem");
        Input.SetAxis("Vertical", 1);
        Engine.RunFrames(1);
        // With nothing selected, vertical input selects the menu's start object.
        Assert.Same(Get<GameObject>("StartCurrentSelectedGameObject"), events.currentSelectedGameObject);
        events.SetSelectedGameObject(Get<GameObject>("FinishMenuObjButton"));
        Engine.RunFrames(1);
        events.SetSelectedGameObject(null);
        Engine.RunFrames(1);
        // Clearing the selection restores the last object that was selected, here
        // FinishMenuObjButton.
        Assert.Same(Get<GameObject>("FinishMenuObjButton"), events.currentSelectedGameObject);
        var pause = Get<GameObject>("PauseMenuObj");
        Press("Cancel");
        Assert.True(pause.activeSelf);
        // Cancel opens the pause menu and freezes time. PauseButton closes it, and time runs again
        // once the menu has faded out.
        Assert.Equal(0f, Time.timeScale);
        Find<UIMenu>().PauseButton();
        Engine.RunFrames(30);
        Assert.Equal((false, 1f), (pause.activeSelf, Time.timeScale));
        Get<GameObject>("FinishMenuObj").SetActive(true);
        Press("Cancel");
        // While the finish menu is active, Cancel does not open the pause menu.
        Assert.False(pause.activeSelf);
    }

    [Fact]
    public void HelpShowsTheHintForTheDeviceInUse()
    {
        StartToMenu();
        ToScene("Level0");
        var image = (Image)Field(Find<HelpController>(), "HelpObject");
        Input.mousePosition = new Vector3(5, 5);
        Engine.RunFrames(2);
        // Moving the mouse shows the mouse hint, and after about three seconds without movement
        // the hint switches to the keyboard one.
        Assert.Equal("HelpPrefabMouse", image.sprite.name);
        Engine.RunSeconds(3.1f);
        Assert.Equal("HelpPrefabKeyboard", image.sprite.name);
        Input.SetJoystickNames("");
        Engine.RunSeconds(2.1f);
        // A joystick with an empty name is ignored, but any named joystick switches the hint to
        // the joystick one within 2.1 s.
        Assert.Equal("HelpPrefabKeyboard", image.sprite.name);
        Input.SetJoystickNames("", "Pad");
        Engine.RunSeconds(2.1f);
        Assert.Equal("HelpPrefabJoystick", image.sprite.name);
    }
}
