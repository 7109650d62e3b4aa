/*
 * Each test drives one feature through the real scenes with the GameTest helpers. It starts or
 * relaunches a scene, clicks named buttons and lets game seconds pass. It then checks the player
 * preferences, panel alphas, window positions, screen lines and printed output. Many tests
 * relaunch part way through to show that a state was saved and read back from the save folder, not
 * only held in memory.
 */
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
        // The UI culture is French only while Start runs, so the splash reads French from the
        // device; the finally restores it even if Start throws.
        CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        try { Start("Splash"); }
        finally { CultureInfo.CurrentUICulture = culture; }

        Assert.Equal(1, pp.languageSelected);
        Assert.True(pp.isNotFirstTimePlayed);
        Assert.Contains("Un petit studio", Screen);
        Wait(1);
        // At 1.5 s after the start the logo's CanvasGroup is fully shown; four seconds later Main
        // has loaded, since its UIHandler now exists.
        Assert.Equal(1f, Find<CanvasGroup>().alpha);
        Wait(4);
        Assert.NotNull(Find<UIHandler>());
        // The relaunch runs under the restored culture, so keeping index 1 shows that the first
        // choice was saved rather than read from the device again.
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
        // Bubble 1 of ANO01 mentions a woman, so the story text follows the chosen character.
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
        // After sign-in only Anonymous is listed; Jaks appears once a story command unlocks
        // JAKS01, as the icon test shows.
        Assert.Contains("[Anonymous]", Screen);
        Assert.DoesNotContain("[Jaks]", Screen);
    }

    [Fact]
    public void LoginScreenNewsOpensOrDismissesAnArticleAndTheNextOneAppears()
    {
        NewGame();
        // Articles 1 to 3 are unlocked straight in the preferences and saved, and the relaunch
        // builds the login screen from that save.
        pp.numOfNewsArticlesUnlocked.AddRange(new[] { 1, 2, 3 });
        pp.SaveData();
        Relaunch();
        Wait(0.5f);

        Assert.Equal(3, Host.Show().Count(l => l == "[OpenNews]"));
        Assert.DoesNotContain("Leaked files name a secret client", Screen);
        Click("OpenNews");
        Wait(1);
        Assert.Contains("Millions of customers could not reach their accounts for six hours on Monday.", Screen);
        // Opening one entry and dismissing another set pp.discarted at index 0 and then 1, and
        // leave two OpenNews entries.
        Assert.True(pp.discarted[0]);
        Assert.Contains("Leaked files name a secret client", Screen);
        Click("Close");
        Click("DismissNews");
        Wait(1);
        Assert.True(pp.discarted[1]);
        Assert.DoesNotContain("Hacker group claims city grid attack", Screen);
        Assert.Equal(2, Host.Show().Count(l => l == "[OpenNews]"));
    }

    [Fact]
    public void PanelsOpenFromTheSideMenuAndEscapeGoesBack()
    {
        NewGame();
        UIHandler ui = Find<UIHandler>();
        // Each pair is a side-menu button and the CanvasGroup of the panel it opens; every panel
        // must reach alpha 1 on the click and give way to the main panel on Escape.
        var panels = new[] { ("News", ui.newsPanel), ("Glossary", ui.glossaryPanel), ("Settings", ui.settingsPanel), ("Credits", ui.creditsPanel), ("Restart", ui.restartPanel), ("Exit", ui.exitPanel) };
        foreach (var (button, panel) in panels)
        {
            Click(button);
            Wait(1);
            Assert.Equal(1f, panel.alpha);
            Engine.PressKey(KeyCode.Escape);
            Wait(1);
            Assert.Equal(0f, panel.alpha);
            Assert.Equal(1f, ui.mainPanel.alpha);
        }
        // A second click on Settings closes it again without Escape.
        Click("Settings");
        Wait(1);
        Click("Settings");
        Wait(1);
        Assert.Equal(1f, ui.mainPanel.alpha);
        Click("Lock");
        Wait(1);
        Assert.Equal(1f, ui.loginPanel.alpha);
        // On the login panel reached through Lock, Escape changes nothing.
        Engine.PressKey(KeyCode.Escape);
        Wait(1);
        Assert.Equal(1f, ui.loginPanel.alpha);
    }

    [Fact]
    public void ReadingAChatShowsMessagesOneByOneThenTwoChoices()
    {
        NewGame();
        Click("Anonymous");
        // Right after opening, the chat holds one bubble; 2.2 s later there are two, and the
        // typing window sits at y -145.
        Assert.Single(Bubbles(2));
        Wait(2.2f);
        Assert.Equal(-145f, Chat.typingtWindow.anchoredPosition.y);
        Assert.Equal(2, Bubbles(2).Count);
        // The dots text must differ a second later, so the typing indicator is animated.
        string dots = Named("Dots").GetComponent<Text>().text;
        Wait(1);
        Assert.NotEqual(dots, Named("Dots").GetComponent<Text>().text);
        // A null contact keeps the open chat and only waits.
        Read(null, 2);

        Assert.Equal("Who are you?", Chat.answer1.text);
        Assert.Equal("What skills?", Chat.answer2.text);
        // The answer window sits at y 0 while choices are offered; after an answer it is back at
        // -200, as the next test checks.
        Assert.Equal(0f, Chat.answerWindow.anchoredPosition.y);
        // Five more seconds add no bubble, so the chat waits for the player's choice.
        Wait(5);
        Assert.Equal(2, Bubbles(2).Count);
    }

    [Fact]
    public void AnsweringPlaysTheChosenBranchAndSavesTheDecision()
    {
        NewGame();
        Read("Anonymous", 2);
        Click("Answer2");
        Wait(4);

        // The chosen answer becomes bubble 2 and its reply becomes bubble 3.
        Assert.Equal("What skills?", Bubbles(2)[2]);
        Assert.Equal("You know very well. Your last backdoor was clever.", Bubbles(2)[3]);
        Assert.Equal(-200f, Chat.answerWindow.anchoredPosition.y);
        Relaunch();
        // Answer2 is saved as false in the conversation's answers, and the relaunch replays the
        // reply from that save.
        Assert.Equal(new[] { false }, pp.convAnonymous[0].answers);
        Assert.Contains("You know very well. Your last backdoor was clever.", Bubbles(2));
    }

    [Fact]
    public void StoryCommandsInMessagesChangeTheGame()
    {
        NewGame();
        Read("Anonymous", 2);
        ChatHandler chat = Chat;

        // Commands are joined by '|' and take their arguments after ':'; each is checked right
        // after it runs.
        chat.ProcessParameters("GL:Backdoor");
        Assert.True(Named("Backdoor").activeSelf);
        Assert.Equal("Backdoor added to the glossary", chat.notification.GetChild(0).GetComponent<Text>().text);
        // WN2 without a time unlocks article 1 at once, while WN3 with 60 is only queued in
        // pp.wnUnlocks, so the unlocked list is 0 and 1.
        chat.ProcessParameters("WN:WN2|WN:WN3:60");
        Assert.Equal(new[] { 0, 1 }, pp.numOfNewsArticlesUnlocked);
        Assert.Equal("WN3", pp.wnUnlocks.Single().id);
        chat.ProcessParameters("VPN");
        Assert.True(chat.cyberGobler.activeSelf);
        // JAKS is conversation 0; these tests use 2 for Anonymous and 5 for the client chat.
        chat.ProcessParameters("UNLOCK:JAKS01|NAME:JAKS:Jay|DESC:JAKS:Friend");
        Assert.True(Conversation(0).HasConversation());
        Assert.Equal("Jay", pp.chatNames[0]);
        Assert.Equal("Friend", Conversation(0).conversationDescription);
        // With a time, UNLOCK is queued in pp.chatUnlocks instead of opening the chat.
        chat.ProcessParameters("UNLOCK:UNKN01:30");
        Assert.Equal("UNKN01", pp.chatUnlocks.Single().id);
        // The theme and glitch level are checked only after 1.5 s of game time.
        chat.ProcessParameters("THEME:2|GLITCH:3");
        Wait(1.5f);
        Assert.Equal(2, pp.currenTrack);
        Assert.Equal(3, pp.disturbance);
        // P appends the named piece to conversation 2, the chat left open, and KILLCONV then
        // removes ANO01 from it.
        chat.ProcessParameters("P:ANO01_1_A");
        Assert.Equal("ANO01_1_A", Conversation(2).chatPieces.Last().chat.id);
        chat.ProcessParameters("KILLCONV");
        Assert.DoesNotContain(Conversation(2).chatPieces, p => p.chat.id == "ANO01");
        chat.ProcessParameters("UNLOCK:ENDING");
        Assert.Equal("ANO11", Conversation(2).chatPieces[0].chat.id);
        // RESTART shows the restart image and sets pp.resetDevice; the device-restart test follows
        // what comes next.
        chat.ProcessParameters("RESTART");
        Assert.True(chat.restartImg.gameObject.activeSelf);
        Assert.True(pp.resetDevice);
    }

    [Fact]
    public void TimedUnlocksComeWhenTheirTimeComesWithAPhoneNotification()
    {
        NewGame();
        // Both timed items are queued, and the chat unlock also schedules phone notification 0 for
        // 10 s, as the printed output shows.
        Chat.ProcessParameters("UNLOCK:ANO02:10|WN:WN4:20");
        Assert.Contains("notification 0 in 10 s: New message: You have a new message from Anonymous", Printed);
        Wait(2);
        Assert.DoesNotContain(Conversation(2).chatPieces, p => p.chat.id == "ANO02");

        // Instead of waiting out 10 and 20 s, the due times are moved to a few seconds ahead and
        // to now; 1.1 s later both have been applied, their queues are empty and notification 0 is
        // cancelled.
        pp.chatUnlocks[0].time = DateTime.Now.AddSeconds(4);
        pp.wnUnlocks[0].time = DateTime.Now;
        Wait(1.1f);
        Assert.Equal("ANO02", Conversation(2).chatPieces[0].chat.id);
        Assert.Empty(pp.chatUnlocks);
        Assert.Contains("notification 0 cancelled", Printed);
        Assert.Contains(3, pp.numOfNewsArticlesUnlocked);
        Assert.Empty(pp.wnUnlocks);
    }

    [Fact]
    public void FinishedChatsAddTheirPercentAndClientProgressIsKept()
    {
        NewGame();
        Read("Anonymous", 2);
        // Answer1 leads the first Anonymous chat to its end, which shows 10%.
        Click("Answer1");
        Read(null, 2);
        Assert.Equal("10%", Named("Progress").GetComponent<Text>().text);
        // CLIENT01 is added directly; Read with Back first leaves the Anonymous chat, and then the
        // client chat is opened and answered.
        Chat.AddConversation("CLIENT01");
        Read("Back", 5);
        Read("Client", 5);
        Click("Answer1");
        Read(null, 5);

        // The screen shows 30% while pp.curProgress holds 20, and only the 20 is checked again
        // after the relaunch.
        Assert.Equal("30%", Named("Progress").GetComponent<Text>().text);
        Assert.Equal(20, pp.curProgress);
        Click("Back");
        Wait(1);
        Relaunch();
        Assert.Equal(20, pp.curProgress);
    }

    [Fact]
    public void RelaunchReplaysSavedChatsAnswersAndUnlocks()
    {
        NewGame();
        Read("Anonymous", 2);
        Click("Answer1");
        Read(null, 2);
        // The bubble texts are taken before the relaunch and must come back in the same order.
        var bubbles = Bubbles(2);
        Relaunch();

        Assert.Equal(bubbles, Bubbles(2));
        // The Jaks chat unlocked while reading is there again after the relaunch, and the game
        // comes back to the login panel.
        Assert.True(Conversation(0).HasConversation());
        Assert.True(Named("Cracker").activeSelf);
        Assert.Equal(1f, Find<UIHandler>().loginPanel.alpha);
    }

    [Fact]
    public void ADemoSaveIsTakenOverAndAFinishedDemoAddsANO04()
    {
        // The save is first written under the demo's folder, then the engine is reset and the game
        // is started under the full game's folder.
        Application.persistentDataPath = Path.Combine(saveFolder, "com.Dalretix.BreacherStory1Demo");
        Directory.CreateDirectory(Application.persistentDataPath);
        NewGame();
        pp.freeVersionFinished = true;
        pp.notRateGame = true;
        pp.SaveData();
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(saveFolder, "com.Dalretix.BreacherStory1");
        Directory.CreateDirectory(Application.persistentDataPath);
        Start();

        // The save file appears in the full game's folder, the rating and demo flags are cleared,
        // and ANO04 follows ANO01 because the demo was finished.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "breacherstories.dat")));
        Assert.False(pp.notRateGame);
        Assert.False(pp.freeVersionFinished);
        Assert.Equal(new[] { "ANO01", "ANO04" }, pp.convAnonymous.Select(t => t.id));
        Assert.Equal("ANO04", Conversation(2).chatPieces[0].chat.id);
    }

    [Fact]
    public void AFinishedClientChatShowsItsEndTextAndIsClearedWhenLeft()
    {
        NewGame();
        Chat.AddConversation("CLIENT01");
        Read("Client", 5);
        Click("Answer2");
        Read(null, 5);
        Wait(2);
        // At y 0 the end text window shows the closing line; leaving with Back clears the chat,
        // hides it and moves the window back to -160.
        Assert.Equal(0f, Chat.endTextWindow.anchoredPosition.y);
        Assert.Contains("The client has left the chat.", Screen);
        Click("Back");
        Wait(1);

        Assert.Empty(Bubbles(5));
        Assert.False(pp.chatVisible[5]);
        Assert.Empty(pp.convClient);
        Assert.Equal(-160f, Chat.endTextWindow.anchoredPosition.y);
        Assert.DoesNotContain("[Client]", Screen);
    }

    [Fact]
    public void GlossaryPanelListsTheWordsAndShowsTheUnlockedOnes()
    {
        NewGame();
        Click("Glossary");
        Wait(1);
        // The panel holds five words but shows only the unlocked definitions; Backdoor appears
        // once GL:Backdoor runs.
        Assert.Equal(5, FindAll<GlossaryController>().Single().words.Count);
        Assert.Contains("A person who breaks into computer systems, often to do harm.", Screen);
        Assert.DoesNotContain("Backdoor", Screen);
        Chat.ProcessParameters("GL:Backdoor");
        Assert.Contains("A secret way into a system that skips its normal checks.", Screen);
    }

    [Fact]
    public void NewsPanelListsUnlockedArticlesAndTheTickerScrollsTheNewest()
    {
        NewGame();
        Click("News");
        Wait(1);
        Assert.Contains("Bank outage blamed on routine update", Screen);
        Assert.DoesNotContain("Hacker group claims city grid attack", Screen);
        // Unlocking WN2 adds its headline to the list and makes it the ticker text.
        Chat.ProcessParameters("WN:WN2");

        Assert.Contains("Hacker group claims city grid attack", Screen);
        Text ticker = Named("Headline").GetComponent<Text>();
        Assert.Equal("Hacker group claims city grid attack", ticker.text.Trim());
        float x = ticker.GetComponent<RectTransform>().anchoredPosition.x;
        Wait(1);
        // One second later the ticker has moved more than 70 units to the left.
        Assert.True(ticker.GetComponent<RectTransform>().anchoredPosition.x < x - 70);
    }

    [Fact]
    public void SettingsSwitchMusicAndEffects()
    {
        NewGame();
        UIHandler ui = Find<UIHandler>();
        Click("Settings");
        Wait(1);
        // Source 0 is the music source. Music and FX switch separately. SoundAndFX turns both on
        // when both are off and both off when both are on, and the mute image follows FX.
        Click("Music");
        Assert.False(pp.soundMusic);
        Assert.False(AudioHandler.ah.GetComponents<AudioSource>()[0].isPlaying);
        Assert.Contains("OFF", Screen);
        Click("FX");
        Assert.False(pp.soundFX);
        Assert.True(ui.muteImage.enabled);
        Click("SoundAndFX");
        Assert.True(pp.soundMusic && pp.soundFX);
        Assert.False(ui.muteImage.enabled);
        Assert.True(AudioHandler.ah.GetComponents<AudioSource>()[0].isPlaying);
        Click("SoundAndFX");
        Assert.False(pp.soundMusic || pp.soundFX);
    }

    [Fact]
    public void SettingsSwitchFastModeAndNotifications()
    {
        NewGame();
        // Two timed unlocks, of 10 and 20 s, schedule notifications 0 and 1.
        Chat.ProcessParameters("UNLOCK:ANO02:10|UNLOCK:UNKN01:20");
        Click("Settings");
        Wait(1);
        Click("FastMode");
        // Turning notifications off cancels both; turning them on again schedules notification 1
        // anew at between 10 and 19 s.
        Click("Notifications");

        Assert.True(pp.notificationsDisabled);
        Assert.Contains("notification 0 cancelled", Printed);
        Assert.Contains("notification 1 cancelled", Printed);
        Click("Notifications");
        Assert.Matches(@"notification 1 in 1\d s", Printed);
        // With fast mode on, a 120-second unlock is announced for 60 s, and fast mode is still on
        // after the relaunch.
        Chat.ProcessParameters("UNLOCK:JAKS01:120");
        Assert.Contains("notification 2 in 60 s", Printed);
        Relaunch();
        Assert.True(pp.fastMode);
    }

    [Fact]
    public void ChangingTheLanguageRelocalizesTheTexts()
    {
        NewGame();
        Click("Settings");
        Wait(1);
        Click("Language");
        Wait(0.5f);
        Assert.Contains("Choose your language", Screen);
        // French is index 1 in the language list; choosing it relocalizes both the login text and
        // the chat bubbles already shown.
        Click("French");
        Wait(1);

        Assert.Equal(1, pp.languageSelected);
        Assert.Contains("Bon retour", Screen);
        Assert.Contains("Bonjour. Tu ne me connais pas, mais moi je te connais.", Bubbles(2));
        Click("SignIn");
        Wait(1);
        Click("Settings");
        Wait(1);
        Assert.Contains("Réglages", Host.Show());
        // After SetLanguage(0, 0), clicking Relocalize leaves the English label Settings on
        // screen.
        LanguageManager.Instance.SetLanguage(0, 0);
        Click("Relocalize");
        Assert.Contains("Settings", Host.Show());
    }

    [Fact]
    public void RestartingTheGameWipesTheProgress()
    {
        NewGame();
        Read("Anonymous", 2);
        Click("Back");
        Wait(1);
        Click("Restart");
        Wait(1);
        // RestartGame confirms the restart; the character choice returns, and the empty
        // conversation list is still what the save holds after the relaunch.
        Click("RestartGame");
        Wait(1);

        Assert.False(pp.genderSelected);
        Assert.Empty(pp.convAnonymous);
        Assert.Contains("[Male]", Screen);
        Relaunch();
        Assert.Empty(pp.convAnonymous);
    }

    [Fact]
    public void RatingPromptStarsStorePageFeedbackAndExit()
    {
        NewGame();
        // Before ANO03 is in the story, Exit opens the exit panel directly; once it is added, Exit
        // asks for a rating first.
        Click("Exit");
        Wait(1);
        Assert.Equal(1f, Find<UIHandler>().exitPanel.alpha);
        Engine.PressKey(KeyCode.Escape);
        Wait(1);
        Chat.AddConversation("ANO03");
        Click("Exit");
        Wait(1);
        Assert.Contains("Do you like the game?", Screen);
        // Rate without a star only asks for one; two stars lead to the feedback text and its mail
        // link, and five stars lead to the store page, pp.notRateGame and the exit question.
        Click("Rate");
        Assert.Contains("Pick a number of stars first.", Screen);
        Click("Star2");
        Click("Rate");
        Assert.Contains("Sorry to hear that. Tell us what to make better.", Screen);
        Click("Email");
        // The mail subject's space comes out as %20.
        Assert.Contains("open URL: mailto:feedback@examplegamestudio.example?subject=User%20Feedback", Printed);
        Click("Star5");
        Click("Rate");
        Wait(1);
        Assert.Contains("open URL: https://play.google.com/store/apps/details", Printed);
        Assert.True(pp.notRateGame);
        Assert.Contains("Leave the game?", Screen);
        Click("Quit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void NotRatingGoesToExitAndSocialLinksOpen()
    {
        NewGame();
        Chat.AddConversation("ANO03");
        Click("Exit");
        Wait(1);
        // DontRate goes straight to the exit question and is saved, as the relaunch shows.
        Click("DontRate");
        Wait(1);
        Assert.Contains("Leave the game?", Screen);
        Relaunch();
        Assert.True(pp.notRateGame);
        Click("SignIn");
        Wait(1);
        Click("Credits");
        Wait(1);
        Click("Twitter");
        Assert.Contains("open URL: https://twitter.com/examplegamestudio", Printed);
    }

    [Fact]
    public void ADeviceRestartRebootsOnTheNextStartOfMain()
    {
        NewGame();
        Chat.ProcessParameters("RESTART");
        // Five seconds after RESTART the click blocker covers the screen, pp.resetDevice is
        // already cleared and the recovery text shows; 30 s later the blocker is gone, the Reboot
        // sound has played and sign-in is offered.
        Wait(5);
        UIHandler ui = Find<UIHandler>();
        Assert.True(ui.clickBlock.gameObject.activeSelf);
        Assert.False(pp.resetDevice);
        Assert.Contains("BOOT SYSTEM RECOVERY", Screen);
        Wait(30);

        Assert.False(ui.clickBlock.gameObject.activeSelf);
        Assert.Contains("sound: play Reboot", Printed);
        Assert.Contains("[SignIn]", Screen);
    }

    [Fact]
    public void TheEndGamePlaysTheMovieFourEndTextsAndReturnsToTheMainMenu()
    {
        NewGame();
        Click("Anonymous");
        // ENDGAME plays the end clip and marks the game finished at once; the end texts come from
        // the third child of the click blocker.
        Chat.ProcessParameters("ENDGAME");
        Assert.Contains("movie: endclip.mp4", Printed);
        Assert.True(pp.gameFinished);
        Text end = Find<UIHandler>().clickBlock.transform.GetChild(2).GetComponent<Text>();
        // At 2 s the first text shows and at 7.5 s a later one; by 23.5 s the text is empty and
        // the main panel is back.
        Wait(2);
        Assert.Equal("Every system has a way in.", end.text);
        Wait(5.5f);
        Assert.Equal("Every choice left a trace.", end.text);
        Wait(16);

        Assert.Equal("", end.text);
        Assert.Equal(1f, Find<UIHandler>().mainPanel.alpha);
        Assert.Contains("[Anonymous]", Screen);
    }

    [Fact]
    public void MusicCrossFadesAndMessagesPlayTheirSounds()
    {
        NewGame();
        AudioSource[] sources = AudioHandler.ah.GetComponents<AudioSource>();
        // Track 1 loads the clip Theme2 into source 1; half a second in, source 0's volume is
        // between 0.3 and 0.7, and by 1.5 s it has stopped.
        Chat.ProcessParameters("THEME:1");
        Wait(0.5f);
        Assert.Equal("Theme2", sources[1].clip.name);
        Assert.InRange(sources[0].volume, 0.3f, 0.7f);
        Wait(1);
        Assert.False(sources[0].isPlaying);
        Assert.Equal(1, pp.currenTrack);
        Read("Anonymous", 2);
        Assert.Contains("sound: play UnreadMessage", Printed);
        Chat.ProcessParameters("UNLOCK:JAKS01:10");
        // The due time is moved to now, so the Jaks unlock fires within the next 1.1 s and plays
        // FirstMessage.
        pp.chatUnlocks[0].time = DateTime.Now;
        Wait(1.1f);
        Assert.Contains("sound: play FirstMessage", Printed);
    }

    [Fact]
    public void GlitchLevelsDisturbTheScreenAndThePortrait()
    {
        NewGame();
        FlickManager fm = Find<FlickManager>();
        Chat.ProcessParameters("GLITCH:3");
        Click("News");
        Wait(1);
        Click("Home");
        bool screen = false, portrait = false;
        // Level 3 must change both flick images away from their first sprites within 600 frames.
        for (int i = 0; i < 600 && !(screen && portrait); i++)
        {
            Wait(Host.FrameTime);
            screen |= fm.screen.GetComponent<Image>().sprite != fm.screen.flickImgs[0];
            portrait |= fm.portrait.GetComponent<Image>().sprite != fm.portrait.flickImgs[0];
        }

        Assert.True(screen && portrait);
        Assert.Contains("sound: play Glitch", Printed);
        // Asking for level 9 leaves pp.disturbance at 0, not 9.
        Chat.SetGlitch(9);
        Assert.Equal(0, pp.disturbance);
    }

    [Fact]
    public void TheClockShowsTimeAndDayInTheChosenLanguage()
    {
        NewGame();
        DateTime now = DateTime.Now;
        // The hour is not padded, the minute has two digits, and the day shows as the first three
        // letters of its English name.
        Assert.Contains(now.Hour + ":" + now.Minute.ToString("00"), Screen);
        Assert.Contains(now.DayOfWeek.ToString().Substring(0, 3), Screen);
        LanguageManager.Instance.SetLanguage(1, 0);
        Wait(2);
        // After the switch to language 1, the French abbreviation for the same day must appear
        // within two seconds; the array is indexed from Sunday, as DayOfWeek is.
        Assert.Contains(new[] { "Dim", "Lun", "Mar", "Mer", "Jeu", "Ven", "Sam" }[(int)now.DayOfWeek], Screen);
    }

    [Fact]
    public void ChatIconsShowKnownContactsAndTheUnreadDotBlinks()
    {
        NewGame();
        Assert.DoesNotContain("[Jaks]", Screen);
        Chat.ProcessParameters("UNLOCK:JAKS01");
        Assert.Contains("[Jaks]", Screen);
        Transform icon = Named("Jaks").transform;
        // Child 2 of the icon is the unread dot; over 120 frames it takes more than ten alpha
        // values, so it fades rather than only turning on and off.
        Assert.True(icon.GetChild(2).gameObject.activeSelf);
        var alphas = new System.Collections.Generic.HashSet<float>();
        for (int i = 0; i < 120; i++, Wait(Host.FrameTime)) alphas.Add(icon.GetChild(2).GetComponent<Image>().color.a);
        Assert.True(alphas.Count > 10);
        Read("Jaks", 0);
        Click("Back");
        Wait(1);
        // Once the chat has been read and left, child 0 shows and the dot is hidden.
        Assert.True(icon.GetChild(0).gameObject.activeSelf);
        Assert.False(icon.GetChild(2).gameObject.activeSelf);
    }

    [Fact]
    public void TheParserSceneWritesTheStoryAndLoadDataReadsItBack()
    {
        Start("Parser");
        Parser parser = Find<Parser>();
        BreacherStories parsed = parser.bs;
        // The Parser scene writes Test.xml under Resources in the program folder; Load then reads
        // a new object whose news, glossary and bubbles must match field for field.
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "Resources", "Test.xml")));
        Click("Load");

        Assert.NotSame(parsed, parser.bs);
        Assert.Equal(parsed.news.Select(n => (n.id, n.title, n.content)), parser.bs.news.Select(n => (n.id, n.title, n.content)));
        Assert.Equal(parsed.glossary.Select(g => (g.id, g.word, g.partOfSpeech, g.explanation)), parser.bs.glossary.Select(g => (g.id, g.word, g.partOfSpeech, g.explanation)));
        Assert.Equal(parsed.chats.SelectMany(c => c.bubbles.Select(b => (c.id, b.answer, b.points, b.text))), parser.bs.chats.SelectMany(c => c.bubbles.Select(b => (c.id, b.answer, b.points, b.text))));
    }

    [Fact]
    public void TheTestPanelAddsAChatAndSwitchesFastMode()
    {
        NewGame();
        Click("TestPanel");
        // The test panel slides in to x 0 and goes back to -360 on the second click.
        Assert.Equal(0f, Named("TestPanel").GetComponent<RectTransform>().anchoredPosition.x);
        // The output of Host.Run is discarded; after it, AddChat adds JAKS01 as the only piece of
        // conversation 0.
        Host.Run("type JAKS01", out _);
        Click("AddChat");
        Assert.Equal("JAKS01", Conversation(0).chatPieces.Single().chat.id);
        Click("TestFastMode");
        Click("TestPanel");
        Assert.Equal(-360f, Named("TestPanel").GetComponent<RectTransform>().anchoredPosition.x);
        Relaunch();
        Assert.True(pp.fastMode);
    }

    [Fact]
    public void PlayVideoPlaysTheEndClip()
    {
        NewGame();
        Click("Credits");
        Wait(1);
        Click("PlayVideo");
        // PlayVideo in the credits plays the same end clip as ENDGAME.
        Assert.Contains("movie: endclip.mp4", Printed);
    }

    [Fact]
    public void Benchmark03SpawnsItsTextObjects()
    {
        Start("Benchmark03");
        // Benchmark03 shows twelve '@' lines, and every TextMeshPro has font size 96.
        Assert.Equal(Enumerable.Repeat("@", 12), Host.Show());
        Assert.All(FindAll<TMPro.TextMeshPro>(), t => Assert.Equal(96, t.fontSize));
    }
}
