/*
 * These tests set up the game through the GameTest helpers (Start, NewGame or Relaunch), drive it
 * with direct calls, clicks and simulated waits, and then check saved values, visible text and the
 * lines collected in Printed. Tests that check persistence call SaveData before Relaunch and
 * assert only after it. Each test builds its own scene, so no test depends on another's state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: saves, languages, the story format, unlocks, chats and news.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void PlayerPreferencesKeepDecisionsAndBubblesPerContactAcrossASave()
    {
        Start();
        // The three decisions for GIRL01 still leave a single record for that contact, as asserted
        // below. NOBODY01 must not land in any of the contact lists checked later.
        pp.AddDecision("GIRL01", false, true);
        pp.AddDecision("GIRL01", true, false);
        pp.AddDecision("GIRL01", false, false);
        pp.AddBubble("WIZ01", false);
        pp.AddBubble("WIZ01", false);
        pp.AddBubble("CLIENT01", false);
        pp.AddDecision("NOBODY01", true, true);
        pp.chatNames[3] = "Mara";
        pp.discarted[2] = true;
        pp.SaveData();
        Relaunch();

        Assert.Equal(new[] { true, false }, pp.convGirlfirend.Single().answers);
        Assert.Equal(2, pp.convWizkid.Single().bubblesShown);
        Assert.Equal("CLIENT01", pp.convClient.Single().id);
        Assert.Empty(pp.convJaks.Concat(pp.convAnonymous).Concat(pp.convUnknown));
        Assert.Equal("Mara", pp.chatNames[3]);
        Assert.True(pp.discarted[2]);
        // The expected visibility pattern must hold after the relaunch.
        Assert.Equal(new[] { false, true, false, true, false, true }, pp.chatVisible);
        // Passing true to AddBubble resets the WIZ01 record, so its count drops from 2 to 0.
        pp.AddBubble("WIZ01", true);
        Assert.Equal(0, pp.convWizkid.Single().bubblesShown);
    }

    [Fact]
    public void LanguageManagerLoadsTheLanguageAndTheChosenCharactersChats()
    {
        Start();
        LanguageManager lm = LanguageManager.Instance;
        // Language index 1 is the one whose texts are French, as the asserts below show.
        lm.SetLanguage(1, 1);

        Assert.Equal("Actualités", lm.GetText("GAME_MENU_NEWS"));
        // An unknown key yields the text "Undefined" rather than null.
        Assert.Equal("Undefined", lm.GetText("NO_SUCH_KEY"));
        Assert.Contains("une femme", lm.GetChatConversation("ANO01").bubbles[1].text);
        Assert.Equal(5, lm.GetGlossaryLength());
        Assert.Equal("Code Cowboy", lm.GetGlossaryItem(2).word);
        Assert.Equal(4, lm.GetNewsLength());
        Assert.True(lm.ChatConversationExists("ANO01_1_B"));
        Assert.False(lm.ChatConversationExists("ANO01_2_A"));
        Assert.Null(lm.GetChatConversation("ANO99"));
        // German leaves languageSelected at 0, while French sets it to 1.
        lm.CheckAndSetDefaultLanguage(SystemLanguage.German);
        Assert.Equal(0, pp.languageSelected);
        lm.CheckAndSetDefaultLanguage(SystemLanguage.French);
        Assert.Equal(1, pp.languageSelected);
    }

    [Fact]
    public void ParserTurnsTheStoryTextIntoChatsWithAnswerBranchesAndSetValues()
    {
        Start("Parser");
        BreacherStories bs = Find<Parser>().bs;
        Chat intro = bs.chats.Single(c => c.id == "ANO01");

        // Each bubble keeps its parameter line in points. The empty string is a bubble without
        // parameters, and the two P: lines line up with answer numbers 1 and 2 in the next assert.
        Assert.Equal(new[] { "NAME:ANO:Anonymous|DESC:ANO:Hidden number", "", "P:ANO01_1_A|", "P:ANO01_1_B|", "GL:Cracker", "UNLOCK:JAKS01", "UNLOCK:ANO02:10" }, intro.bubbles.Select(b => b.points));
        Assert.Equal(new[] { 0, 0, 1, 2, 0, 0, 0 }, intro.bubbles.Select(b => b.answer));
        Assert.Equal("Who are you?", intro.bubbles[2].text);
        Chat branch = bs.chats.Single(c => c.id == "ANO01_1_B");
        Assert.Equal(new[] { ("GL:Backdoor", "You know very well. Your last backdoor was clever.") }, branch.bubbles.Select(b => (b.points, b.text)));
        // Branch chats are stored ahead of the chat that points to them.
        Assert.True(bs.chats.IndexOf(branch) < bs.chats.IndexOf(intro));
        Chat client = bs.chats.Single(c => c.id == "CLIENT01");
        Assert.Equal("Thank you. The money is on its way.", client.bubbles.Last().text);
        // CLIENT01 must produce no split-off branch chats.
        Assert.DoesNotContain(bs.chats, c => c.id.StartsWith("CLIENT01_"));
        // Multi-line news content keeps its \r\n line break.
        Assert.Equal("Documents posted online show who paid for the attacks.\r\nThe company named in them denies everything.", bs.news[3].content);
        Assert.Equal(("Phreaker", "noun"), (bs.glossary[1].word, bs.glossary[1].partOfSpeech));
    }

    [Fact]
    public void DelayedUnlocksGetRisingIdsAndNotificationsNamingTheSender()
    {
        NewGame();
        // The GIRL01 and WIZ01 unlocks are queued with notifIDs 0 and 1 in order. CLIENT01, with a
        // delay of 5, is not queued and appears in conversation 5 at once.
        Chat.ProcessParameters("NAME:GIRL:Mara|UNLOCK:GIRL01:10|UNLOCK:WIZ01:15|UNLOCK:CLIENT01:5");

        Assert.Equal(new[] { (0, "GIRL01"), (1, "WIZ01") }, pp.chatUnlocks.Select(u => (u.notifID, u.id)));
        Assert.Contains("notification 0 in 10 s: New message: You have a new message from Mara", Printed);
        // No NAME was set for WIZ, so its message names no sender.
        Assert.Contains("notification 1 in 15 s: New message: You have a new message" + Environment.NewLine, Printed);
        Assert.Equal("CLIENT01", Conversation(5).chatPieces.Single().chat.id);
        // Moving the unlock time to now and then waiting lets WIZ01 fire, so id 1 is free again
        // and JAKS01 takes it.
        pp.chatUnlocks[1].time = DateTime.Now;
        Wait(1.1f);
        Chat.ProcessParameters("UNLOCK:JAKS01:30");
        Assert.Equal(new[] { (0, "GIRL01"), (1, "JAKS01") }, pp.chatUnlocks.Select(u => (u.notifID, u.id)));
        Chat.CancelAllNotifications();
        Assert.Contains("notification 0 cancelled", Printed);
        // With notifications disabled, a new unlock is not queued and the count stays at 2.
        pp.notificationsDisabled = true;
        Chat.ProcessParameters("UNLOCK:UNKN01:30");
        Assert.Equal(2, pp.chatUnlocks.Count);
    }

    [Fact]
    public void ConversationAnswersConsumeBothChoicesAndBranchesPlayBeforeTheRest()
    {
        NewGame();
        Conversation c = Conversation(2);
        // Conversation 2 starts with ANO01, whose next bubble is an answer. Choosing answer 2
        // consumes both choice bubbles and puts the ANO01_1_B branch in front.
        c.SpawnNextBubble();
        Assert.True(c.IsNextBubbleAnswer());
        c.ChosenAnswer(2);
        Chat.ProcessParameters(c.GetParameters(), c);
        // After the parameters are applied, GetParameters returns an empty string.
        Assert.Equal("", c.GetParameters());

        Assert.Equal(new[] { "ANO01", "ANO01_1_B" }, c.chatPieces.Select(p => p.chat.id));
        Assert.Equal(4, c.chatPieces[0].bubbleCount);
        Assert.Equal("ANO01", c.BasechatID());
        // One spawn plays the one-bubble branch and removes it, leaving only ANO01.
        c.SpawnNextBubble();
        Assert.Equal("ANO01", c.chatPieces.Single().chat.id);
        Assert.Equal("0%", Named("Progress").GetComponent<UnityEngine.UI.Text>().text);
        while (c.HasConversation()) c.SpawnNextBubble();
        Assert.Equal("10%", Named("Progress").GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(c.IsNextBubbleAnswer());
        Assert.Equal("", c.BasechatID());

        // This hand-built chat has one prompt and two answers. Choosing answer 1 finishes the
        // conversation and brings Progress to 20%.
        c.chatPieces.Add(new ChatPiece(new Chat { id = "ANO02", bubbles = { new Bubble { text = "Ready?" }, new Bubble { answer = 1, text = "Yes" }, new Bubble { answer = 2, text = "No" } } }));
        c.SpawnNextBubble();
        c.ChosenAnswer(1);
        Assert.False(c.HasConversation());
        Assert.Equal("20%", Named("Progress").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void KillingAConversationDropsTheBaseChatWithItsBranchesAndCreditsIt()
    {
        NewGame();
        Conversation c = Conversation(2);
        // ANO01_1_A is added with true and ANO02 with false. Killing the conversation removes
        // ANO01 and that branch, keeps ANO02, and shows 10% while curProgress stays 0.
        c.AddConversation("ANO02", false);
        c.AddConversation("ANO01_1_A", true);
        c.KillConversation();

        Assert.Equal("ANO02", c.chatPieces.Single().chat.id);
        Assert.Equal("10%", Named("Progress").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(0, pp.curProgress);
    }

    [Fact]
    public void TheEndingFollowsTheSuccessfulClientMissions()
    {
        NewGame();
        // The immediate ending, with only mission 1 successful, places ANO13 in conversation 2.
        // The delayed ending, after mission 0 also succeeds, queues ANO15 and names Anonymous in
        // the notification.
        pp.clientSuccess[1] = true;
        Chat.ProcessParameters("UNLOCK:ENDING");
        pp.clientSuccess[0] = true;
        Chat.ProcessParameters("UNLOCK:ENDING:20");

        Assert.Equal("ANO13", Conversation(2).chatPieces[0].chat.id);
        Assert.Contains(pp.convAnonymous, t => t.id == "ANO13");
        Assert.Equal("ANO15", pp.chatUnlocks.Single().id);
        Assert.Contains("from Anonymous", Printed);
    }

    [Fact]
    public void ReplayDoesNotRepeatWhatASavedChatAlreadyDid()
    {
        NewGame();
        Chat.AddConversation("UNKN01", false);
        Click("Unknown Contact");
        // The loop waits at most 30 seconds for resetDevice, then waits 3 more so the restart
        // image has closed.
        for (int i = 0; i < 30 && !pp.resetDevice; i++) Wait(1);
        Wait(3);
        Assert.False(Chat.restartImg.gameObject.activeSelf);
        pp.chatNames[4] = "Renamed";
        pp.SaveData();
        Relaunch();

        Assert.Equal("Renamed", pp.chatNames[4]);
        // After the relaunch, disturbance is 2 and the restart image stays hidden, so replaying
        // the saved chat does not run its reset again.
        Assert.Equal(2, pp.disturbance);
        Assert.Contains("Rebooting.", Bubbles(4));
        Assert.False(Chat.restartImg.gameObject.activeSelf);
    }

    [Fact]
    public void NewsBoxesShowAtMostThreeUndiscardedArticles()
    {
        NewGame();
        NewsController news = Find<NewsController>();
        Click("Lock");
        Wait(1);
        Click("DismissNews");
        // Turning on article 1 twice stores it once: the unlocked list is 0 to 3, but only three
        // boxes show.
        news.TurnArticleOn(1);
        news.TurnArticleOn(1);
        news.TurnArticleOn(2);
        news.TurnArticleOn(3);
        Wait(1);

        Assert.Equal(new[] { 0, 1, 2, 3 }, pp.numOfNewsArticlesUnlocked);
        Assert.Equal(3, news.loginScreenHolder.childCount);
        Relaunch();
        Assert.Equal(3, Find<NewsController>().loginScreenHolder.childCount);
        // The ticker's first child shows the headline of a shown article.
        Assert.Equal("Leaked files name a secret client", Named("NewsTicker").transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text.Trim());
    }

    [Fact]
    public void MusicRequestsDuringAFadeWaitAndWithMusicOffAreOnlyStored()
    {
        NewGame();
        AudioSource[] sources = AudioHandler.ah.GetComponents<AudioSource>();
        // Requests made while a fade runs are applied one per fade step, giving tracks 1, 2 and
        // then 1. The request for 7 never becomes current.
        AudioHandler.ah.SwitchMusic(1);
        AudioHandler.ah.SwitchMusic(2);
        AudioHandler.ah.SwitchMusic(7);
        AudioHandler.ah.SwitchMusic(1);
        Wait(1.2f);
        Assert.Equal(1, pp.currenTrack);
        Wait(1.2f);
        Assert.Equal(2, pp.currenTrack);
        Wait(1.2f);
        Assert.Equal(1, pp.currenTrack);
        // A switch to 0 that is interrupted by a request for 1 ends on track 1.
        AudioHandler.ah.SwitchMusic(0);
        Wait(0.5f);
        AudioHandler.ah.SwitchMusic(1);
        Wait(2.4f);
        Assert.Equal(1, pp.currenTrack);

        // Turning sound on starts the stored track 1, whose clip is Theme2. The switch to 2 then
        // loads Theme3 into the second source.
        AudioHandler.ah.SetSound(true);
        Assert.Equal("Theme2", sources.Take(2).Single(s => s.isPlaying).clip.name);
        AudioHandler.ah.SwitchMusic(2);
        Wait(0.5f);
        Assert.Equal(new[] { "Theme2", "Theme3" }, sources.Take(2).Select(s => s.clip.name));
        // With sound off, SwitchMusic(0) only stores the track, and no source plays.
        AudioHandler.ah.SetSound(false);
        AudioHandler.ah.SwitchMusic(0);

        Assert.Equal(0, pp.currenTrack);
        Assert.DoesNotContain(sources, s => s.isPlaying);
    }
}
