/*
 * Checks that progress, settings and bought items persist across a quit and a new session, and
 * that a broken main save falls back to the archive file. It also checks the rules for experience
 * levels, score gains, level and chapter progression, buying, and restoring the saved resolution.
 * QuitFromMenu leaves through the menu's exit button and waits until the engine reports it has
 * quit; only after that are the save event and files checked.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    static GameManager.Item Weapon(string key) { return Data.GetItemsStoreWeapons().First(i => i.Key == key); }

    void QuitFromMenu()
    {
        Find<UIMenu>().ExitButton();
        Assert.True(Engine.RunUntil(() => Engine.HasQuit, 5));
    }

    [Fact]
    public void ProgressSettingsAndItemsComeBackAfterQuit()
    {
        StartToMenu();
        bool saved = false;
        Data.dataSaved += () => saved = true;
        Data.SetPlayerExperience(500);
        Data.SetPlayerScore(300);
        Data.AddNumberOfKills();
        Data.NextLevel();
        Find<UIMenu>().FullScreen(false);
        Data.SoundVolume = 0.25f;
        Data.SetIntensity(7);
        Data.SetLanguage("es");
        Data.SetScreenResolution(1);
        var twin = Weapon("Twin Guns");
        // Each item must be bought before it can be worn, and Mines is bought but left unworn.
        Assert.True(Data.BuyItem(twin) && Data.DressedPlayerInventory(twin));
        var armor = Data.GetItemsStoreBonuses()[0];
        Assert.True(Data.BuyItem(armor) && Data.DressedPlayerInventory(armor));
        var red = Data.GetItemsStoreSkins()[1];
        Assert.True(Data.BuyItem(red) && Data.DressedPlayerInventory(red));
        Assert.True(Data.BuyItem(Weapon("Mines")));
        QuitFromMenu();
        Assert.True(saved);
        // Quitting writes all three save files.
        foreach (var f in new[] { "sd45.z25", "sda45.z25", "sdt45.z25" }) Assert.True(File.Exists(Path.Combine(dataPath, f)));

        NewSession();
        StartToMenu();
        Assert.Equal(2, Data.NumberOfVisits);
        // 500 experience is level 1 with 100 left and 800 needed next.
        Assert.Equal((1, 100, 800, 1, 1), (Data.PlayerLevel, Data.PlayerExperience, Data.NextPlayerExperience, Data.NumberOfKills, Data.activeLevel));
        // The starting score of 100 plus the 300 gain, less the four purchase prices totalling
        // 360, leaves 40.
        Assert.Equal(100 + 300 - 80 - 60 - 100 - 120, Data.PlayerScore);
        Assert.Equal((false, 0.25f, 7, "es"), (Data.FullScreen, Data.SoundVolume, Data.GetIntensity(), Data.LanguageName));
        // The saved resolution index 1 is applied again at startup, so the screen is 960 wide.
        Assert.Equal(1, Data.ScreenResolutionIndex());
        Assert.Equal(960, Screen.width);
        Assert.Equal("Twin Guns", Data.GetItemsDressedLateral().Key);
        Assert.Equal(GameManager.Item.TypePurchase.NotDressed, Weapon("Mines").Storage);
        Assert.Equal(GameManager.Item.TypePurchase.NotPurchased, Weapon("Laser").Storage);
        Assert.Equal("Armor Plating", Data.GetItemsActiveBonuses().Single().Key);
        Assert.Equal("Red Baron", Data.GetItemsDressedSkin().Key);
        // Wearing the Red Baron skin leaves the first skin owned but not dressed.
        Assert.Equal(GameManager.Item.TypePurchase.NotDressed, Data.GetItemsStoreSkins()[0].Storage);
    }

    [Fact]
    public void CorruptMainFileFallsBackToTheArchive()
    {
        StartToMenu();
        Data.SetPlayerScore(200);
        QuitFromMenu();
        // Invalid content in the main file makes the next start log a warning and load the archive
        // instead, which still holds the 300 score and the visit count.
        File.WriteAllText(Path.Combine(dataPath, "sd45.z25"), "<broken");

        NewSession();
        StartToMenu();
        Assert.Contains("Warning: Error Retrieving Data...", Engine.Log);
        Assert.Equal(300, Data.PlayerScore);
        Assert.Equal(2, Data.NumberOfVisits);
    }

    [Fact]
    public void ExperienceCarriesAcrossLevels()
    {
        Engine.Start("StartScane");
        Data.SetPlayerExperience(500);
        Assert.Equal((1, 100, 800, 120), (Data.PlayerLevel, Data.PlayerExperience, Data.NextPlayerExperience, Data.PlayerHealth));
        Data.SetPlayerExperience(2100);
        // Each level needs 400 more than the one before. 500 is level 1 with 100 left; adding 2100
        // gives 2200, and taking 800 for level 2 and 1200 for level 3 leaves 200, with 1600 needed
        // next.
        Assert.Equal((3, 200, 1600), (Data.PlayerLevel, Data.PlayerExperience, Data.NextPlayerExperience));
    }

    [Fact]
    public void ScoreGainsOf350OrMoreAreIgnored()
    {
        Engine.Start("StartScane");
        Data.SetPlayerScore(350);
        Assert.Equal(100, Data.PlayerScore);
        Data.SetPlayerScore(349);
        Data.SetPlayerScore(-400);
        // A gain of 350 is dropped, while 349 is kept, giving 449, and the 400 loss then brings
        // the score to 49.
        Assert.Equal(49, Data.PlayerScore);
    }

    [Fact]
    public void NextLevelRollsIntoTheNextChapterAndStopsAtTheEnd()
    {
        Engine.Start("StartScane");
        for (int i = 0; i < 5; i++) Data.NextLevel();
        Assert.Equal((1, 0), (Data.activeChapter, Data.activeLevel));
        for (int i = 0; i < 25; i++) Data.NextLevel();
        Assert.True(Data.FinishGame());
        Data.NextLevel();
        // Chapters hold 5, 10 and 15 levels, so 30 advances finish the game at chapter 3, level 0,
        // and further advances stay there.
        Assert.Equal((3, 0), (Data.activeChapter, Data.activeLevel));
    }

    [Fact]
    public void BuyingNeedsTheLevelAndTheScore()
    {
        Engine.Start("StartScane");
        Assert.False(Data.BuyItem(Weapon("Rockets")));
        Assert.False(Data.BuyItem(Weapon("Laser")));
        Data.SetPlayerExperience(400);
        Data.SetPlayerScore(100);
        // Rockets needs level 1, and Laser is still refused at level 1 with a score of 200.
        Assert.False(Data.BuyItem(Weapon("Laser")));
        Assert.True(Data.BuyItem(Weapon("Rockets")));
        Assert.Equal(GameManager.Item.TypePurchase.NotDressed, Weapon("Rockets").Storage);
        // Buying Rockets costs 150 of the 200 and leaves it owned but not dressed, and a second
        // purchase is refused.
        Assert.Equal(50, Data.PlayerScore);
        Assert.False(Data.BuyItem(Weapon("Rockets")));
    }

    [Fact]
    public void SavedResolutionSelectsItself()
    {
        Engine.Start("StartScane");
        Data.OldScreenResolutions = new Vector2Int(960, 540);
        Data.NewScreenResolutions();
        // A saved resolution is matched to its index in the list and applied to the screen.
        Assert.Equal(1, Data.ScreenResolutionIndex());
        Data.OldScreenResolutions = new Vector2Int(1920, 1080);
        Data.NewScreenResolutions();
        Assert.Equal(3, Data.ScreenResolutionIndex());
        Assert.Equal(1920, Screen.width);
    }
}
