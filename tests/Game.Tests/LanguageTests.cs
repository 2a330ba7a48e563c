using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : GameTest
{
    [Fact]
    public void TextsFollowTheLanguageChosenInTheMenu()
    {
        StartToMenu();
        var go = Scenes.Obj("Label");
        var text = go.AddComponent<Text>();
        var language = go.AddComponent<Language>();
        language.Before = "[";
        language.Key = "Kills";
        language.After = "]";
        ((UnityEvent<string>)Engine.Get(language, "languageText")).AddListener(s => text.text = s);
        go.SetActive(true);
        Assert.Equal("[Kills]", text.text);

        var menu = Find<UIMenu>();
        menu.Language(1);
        Assert.Equal("[Убийства]", text.text);
        Assert.Equal("Глава 1 - \"Побег\"", ((Text)Engine.Get(menu, "ChapterNameLanguage")).text);
        menu.Language(2);
        Assert.Equal(("es", "[Bajas]"), (Data.LanguageName, text.text));

        Object.Destroy(go);
        Engine.RunFrames(1);
        menu.Language(0);
        Assert.Equal("[Bajas]", text.text);
        Assert.Equal("Kills", LanguageManager.Instance.GetTextValue("Kills"));
    }

    [Fact]
    public void UnsupportedLanguagesFallBack()
    {
        Application.systemLanguage = SystemLanguage.Russian;
        StartToMenu();
        Assert.Equal("ru", Data.LanguageName);
        Data.SetLanguage("de");
        Assert.Equal("ru", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Data.LanguageName = "de";
        Data.SetLanguage();
        Assert.Equal(("en", "Kills"), (Data.LanguageName, LanguageManager.Instance.GetTextValue("Kills")));
        Assert.Equal("/DATA/ADD/LANG::es::DONE", GameManager.gameManager.ConsoleCode("/DATA/ADD/LANG", new[] { "es" }));
        Assert.Equal("Bajas", LanguageManager.Instance.GetTextValue("Kills"));
    }
}
