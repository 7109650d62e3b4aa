using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job, through the scenes as the player builds them.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void SplashTakesTheDeviceLanguageFadesTheLogoAndLoadsMain()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        try { Start("Splash"); }
        finally { CultureInfo.CurrentUICulture = culture; }

        Assert.Equal(1, pp.languageSelected);
        Assert.True(pp.isNotFirstTimePlayed);
        Assert.Contains("Un petit studio", Screen);
        Wait(1);
        Assert.Equal(1f, Find<CanvasGroup>().alpha);
        Wait(4);
        Assert.NotNull(Find<UIHandler>());
        Relaunch("Splash");
        Assert.Equal(1, pp.languageSelected);
    }

    [Fact]
    public void ChoosingACharacterLoadsHerStoryAndTheFirstChat()
    {
        Start();
        Click("Female");
        Wait(1);

        Assert.True(pp.genderSelected);
        Assert.Equal(1, pp.selectedGender);
        Assert.Contains("woman", LanguageManager.Instance.GetChatConversation("ANO01").bubbles[1].text);
        Assert.Equal(1f, Find<UIHandler>().loginPanel.alpha);
        Assert.Equal("Char2", Find<UIHandler>().portrait1.sprite.name);
        Assert.Equal("ANO01", pp.convAnonymous.Single().id);
        Assert.Contains("New contact added", Screen);
        Relaunch();
        Assert.Equal(1, pp.selectedGender);
    }

    [Fact]
    public void SigningInShowsTheMainMenu()
    {
        NewGame();

        UIHandler ui = Find<UIHandler>();
        Assert.Equal(0f, ui.loginPanel.alpha);
        Assert.Equal(1f, ui.mainPanel.alpha);
        Assert.Contains("[Anonymous]", Screen);
        Assert.DoesNotContain("[Jaks]", Screen);
    }
}
