// The start: does the host's part of Unity and no more. It registers the scenes, loads
// StartScane, runs the frame loop until the game has faded into MainMenu, then quits the game
// as a player would (the menu's exit button), so OnApplicationQuit saves the progress.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.Start("StartScane");
        bool inMenu = Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !GameManager.LoadingLevel(), 30);
        if (!inMenu)
        {
            System.Console.Error.WriteLine("The game did not reach MainMenu.");
            return 1;
        }
        Object.FindAnyObjectByType<UIMenu>().ExitButton();
        return Engine.RunUntil(() => Engine.HasQuit, 10) ? 0 : 1;
    }
}
