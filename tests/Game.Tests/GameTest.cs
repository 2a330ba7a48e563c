using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from a reset engine, with its own save folder and Steam not running unless it
/// says otherwise; the scenes are the start's own (examples/Start).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest() { NewSession(); }

    /// <summary>A new run of the game: the engine reset, the same save folder.</summary>
    protected void NewSession()
    {
        Environment.SetEnvironmentVariable("STEAM_RUNNING", "0");
        Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
        Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", null);
        Environment.SetEnvironmentVariable("STEAM_UI_LANGUAGE", null);
        Environment.SetEnvironmentVariable("GAME_HTTP_PROXY", "http://127.0.0.1:9");
        Engine.Reset();
        Engine.LogToConsole = false;
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Scenes.Register();
    }

    public void Dispose()
    {
        Directory.Delete(dataPath, true);
    }

    protected static GameManager.Data Data { get { return GameManager.gameManager.data; } }

    /// <summary>Starts the game and runs it until it has faded into MainMenu.</summary>
    protected static void StartToMenu()
    {
        Engine.Start("StartScane");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !GameManager.LoadingLevel(), 10));
    }

    /// <summary>Loads a scene through the game and runs until its fade in has ended.</summary>
    protected static void ToScene(string name)
    {
        Assert.True(Engine.RunUntil(() => !GameManager.LoadingLevel(), 5));
        GameManager.LoadScane(name);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == name && !GameManager.LoadingLevel(), 10));
    }

    /// <summary>A key or button pressed for one frame.</summary>
    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.RunFrames(1);
        Input.SetKey(key, false);
    }
    protected static void Press(string button)
    {
        Input.SetButton(button, true);
        Engine.RunFrames(1);
        Input.SetButton(button, false);
    }

    protected static object Field(object target, string name) { return Engine.Get(target, name); }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindAnyObjectByType<T>(); }
}
