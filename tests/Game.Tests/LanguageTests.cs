/*
 * Drives the main menu's language choice and checks that menu texts, the saved language name and
 * the localization manager follow it. It also covers the fallback for unsupported codes and the
 * console command that adds a language.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : GameTest
{
    [Fact]
    public void TextsFollowTheLanguageChosenInTheMenu()
    {
        StartToMenu();
        var menu = Find<UIMenu>();
        var text = (Text)Engine.Get(menu, "LevelText");
        Assert.Equal("Path 0/5", text.text);
        menu.Language(1);
        Assert.Equal("Путь 0/5", text.text);
        Assert.Equal("Глава 1 - \"Побег\"", ((Text)Engine.Get(menu, "ChapterNameLanguage")).text);
        menu.Language(2);
        Assert.Equal(("es", "Camino 0/5"), (Data.LanguageName, text.text));

        // With the Language object destroyed, Language(0) still switches the manager to English,
        // as the Kills lookup shows, but the level text is left in Spanish.
        Object.Destroy(Find<Language>().gameObject);
        Engine.RunFrames(1);
        menu.Language(0);
        Assert.Equal("Camino 0/5", text.text);
        Assert.Equal("Kills", LanguageManager.Instance.GetTextValue("Kills"));
    }

    [Fact]
    public void UnsupportedLanguagesFallBack()
    {
        Application.systemLanguage = SystemLanguage.Russian;
        StartToMenu();
        Assert.Equal("ru", Data.LanguageName);
        // An unsupported code leaves the loaded Russian culture in place, while an unsupported
        // saved name falls back to English.
        Data.SetLanguage("de");
        Assert.Equal("ru", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Data.LanguageName = "de";
        Data.SetLanguage();
        Assert.Equal(("en", "Kills"), (Data.LanguageName, LanguageManager.Instance.GetTextValue("Kills")));
        Assert.Equal("/DATA/ADD/LANG::es::DONE", GameManager.gameManager.ConsoleCode("/DATA/ADD/LANG", new[] { "es" }));
        Assert.Equal("Bajas", LanguageManager.Instance.GetTextValue("Kills"));
    }
}
