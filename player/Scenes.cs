/*
 * Registers a builder method under each scene name with SceneManager and builds every scene by
 * hand. Each root comes from Root, inactive, and Activate runs a fill callback over its transform
 * before switching it on. The helpers Child, Add, Label, Button and Image each append a new child
 * under the given parent, so sibling order is the order of the calls. Splash, LanguageSelect and
 * Main call Persistent first, whose LanguageManager must exist before PlayerPreferences sizes its
 * glossary flags. MainScene wires a single canvas, giving each script the children and references
 * it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds the game's scenes in code, in place of the engine's scene files: the objects the scripts
/// look for, with the children at the indices they read and the references the inspector would set.
/// Each root is built inactive, filled, then activated, so that Awake sees the inspector values.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// MainScene makes one button per entry, gives icon i ChatVisibility.index i, and passes the
    /// name itself to ShowChatConversation. The loops there run six times, as does the size of
    /// PlayerPreferences.chatVisible, so fewer than six names would throw an index error.
    /// </summary>
    public static readonly string[] Contacts = { "Jaks", "Wiz Kid", "Anonymous", "Jaks Ex-Girlfriend", "Unknown Contact", "Client" };

    public static void Register()
    {
        // Each method is passed as a delegate and not called, so nothing is built at registration.
        SceneManager.Register("Splash", Splash);
        SceneManager.Register("Main", MainScene);
        SceneManager.Register("LanguageSelect", LanguageSelect);
        // The Parser component is added during the fill, before activation, and its LoadData
        // becomes the Load button's click handler.
        SceneManager.Register("Parser", () => Activate(Root("Parser"), r => Button("Load", r, r.gameObject.AddComponent<Parser>().LoadData)));
        SceneManager.Register("Benchmark03", () => Activate(Root("Benchmark"), r =>
        {
            // These values are set inside the fill, so they are in place before the root is
            // activated and before any of Benchmark03's callbacks can run.
            Benchmark03 benchmark = r.gameObject.AddComponent<Benchmark03>();
            benchmark.NumberOfNPC = 12;
            benchmark.TheFont = new Font("Placeholder");
        }));
    }

    /// <summary>
    /// Every scene root and every prefab starts here, inactive, so that components added while
    /// filling do not wake until the root is switched on.
    /// </summary>
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Fill first, then activate. If the two steps were swapped, Awake would run before the fields
    /// set in fill exist.
    /// </summary>
    static void Activate(GameObject root, Action<Transform> fill)
    {
        fill(root.transform);
        root.SetActive(true);
    }

    /// <summary>
    /// Engine.Prefab takes the object out of the scene's roots and sets its active flag directly,
    /// without Engine.Activate, so its scripts stay unwoken and only the copies made by Instantiate
    /// take part in the scene.
    /// </summary>
    static GameObject Prefab(string name, Action<Transform> fill)
    {
        GameObject go = Root(name);
        fill(go.transform);
        return Engine.Prefab(go);
    }

    /// <summary>
    /// Every call in this class passes a parent that sits under an inactive root, so the new child
    /// also waits for that root's activation.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Each call makes a new child object. Two Add calls therefore give two siblings, not two
    /// components on one object; the builders use gameObject.AddComponent for the latter.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component { return Child(name, parent).AddComponent<T>(); }

    /// <summary>
    /// With a key, the text also gets a LocalizationUIText holding that key; without one, scripts
    /// are left to fill the text. MainScene later gathers every such component under its canvas for
    /// LanguageChanger.
    /// </summary>
    static Text Label(string name, Transform parent, string key = null)
    {
        Text text = Add<Text>(name, parent);
        if (key != null) text.gameObject.AddComponent<LocalizationUIText>().key = key;
        return text;
    }

    static Button Button(string name, Transform parent, Action onClick)
    {
        Button button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    static Image Image(string name, Transform parent)
    {
        Image image = Add<Image>(name, parent);
        // Every image gets a sprite named after its object, so no image built here starts with a
        // null sprite.
        image.sprite = new Sprite(name);
        return image;
    }

    /// <summary>
    /// Numbering starts at 1, so Sprites("Boot", 8) gives sprites named Boot1 to Boot8.
    /// </summary>
    static List<Sprite> Sprites(string name, int count) { return Enumerable.Range(1, count).Select(i => new Sprite(name + i)).ToList(); }

    /// <summary>The three objects that every game scene starts with and that outlive scene loads.</summary>
    static void Persistent()
    {
        // LanguageManager must be built first: the PlayerPreferences fill below reads
        // LanguageManager.Instance, and by then this root is already active.
        Activate(Root("LanguageManager"), r =>
        {
            LanguageManager lm = r.gameObject.AddComponent<LanguageManager>();
            // Files load in list order, English then French, which matches the ChangeLanguage(0)
            // and ChangeLanguage(1) buttons in LanguageSelect. A missing file leaves a null entry
            // instead of an error.
            lm.languageFiles = new[] { "English", "French" }.Select(l => Resources.Load<TextAsset>("Languages/" + l)).ToList();
            lm.languageChats = new[] { "EnglishMale", "EnglishFemale", "FrenchMale", "FrenchFemale" }.Select(c => Resources.Load<TextAsset>("Chats/" + c)).ToList();
        });
        Activate(Root("PlayerPreferences"), r =>
        {
            PlayerPreferences pp = r.gameObject.AddComponent<PlayerPreferences>();
            // chatVisible holds one flag per Contacts entry.
            pp.chatVisible = new bool[6];
            pp.clientSuccess = new bool[3];
            // One unlock flag per glossary word, so this depends on the language data loaded in
            // the first root.
            pp.glossaryWordUnlocked = new bool[LanguageManager.Instance.GetGlossaryLength()];
        });
        Activate(Root("AudioHandler"), r =>
        {
            // All four AudioSources are on the object before the AudioHandler is added, so they
            // already exist when it wakes.
            for (int i = 0; i < 4; i++) r.gameObject.AddComponent<AudioSource>();
            AudioHandler ah = r.gameObject.AddComponent<AudioHandler>();
            ah.themeMusic = new[] { new AudioClip("Theme1"), new AudioClip("Theme2"), new AudioClip("Theme3") };
            ah.unreadMessage = new AudioClip("UnreadMessage");
            ah.firstMessage = new AudioClip("FirstMessage");
            ah.rebootSound = new AudioClip("Reboot");
            ah.glitch = new List<AudioClip> { new AudioClip("Glitch1"), new AudioClip("Glitch2") };
        });
    }

    static void Splash()
    {
        Persistent();
        Activate(Root("Canvas"), r =>
        {
            CanvasGroup logo = Add<CanvasGroup>("Logo", r);
            SplashScreenUIHandler splash = r.gameObject.AddComponent<SplashScreenUIHandler>();
            splash.cg = logo;
            // Builds Text1 to Text5 under Logo with keys SPLASH_TEXT1 to SPLASH_TEXT5; texts[0] is
            // Text1 and goes to text1, and so on.
            Text[] texts = Enumerable.Range(1, 5).Select(i => Label("Text" + i, logo.transform, "SPLASH_TEXT" + i)).ToArray();
            splash.text1 = texts[0]; splash.text2 = texts[1]; splash.text3 = texts[2]; splash.text4 = texts[3]; splash.text5 = texts[4];
        });
    }

    static void LanguageSelect()
    {
        Persistent();
        Activate(Root("Canvas"), r =>
        {
            Label("Title", r, "GAME_LANGUAGE_TITLE");
            LanguageUIHandler handler = r.gameObject.AddComponent<LanguageUIHandler>();
            // The lambdas capture handler, which is set before either button can be clicked.
            // Indices 0 and 1 follow the order of languageFiles.
            Button("English", r, () => handler.ChangeLanguage(0));
            Button("French", r, () => handler.ChangeLanguage(1));
        });
    }

    static void MainScene()
    {
        Persistent();
        Activate(Root("Canvas"), r =>
        {
            // GlossaryController comes first: its Start must run before UIHandler's, which replays
            // saved glossary words into it.
            CanvasGroup glossaryPanel = Add<CanvasGroup>("GlossaryPanel", r);
            // Glossary is a child of GlossaryPanel. UIHandler gets the panel, while ChatHandler
            // later gets the GlossaryController itself.
            GlossaryController glossary = Add<GlossaryController>("Glossary", glossaryPanel.transform);
            UIHandler ui = r.gameObject.AddComponent<UIHandler>();
            ui.glossaryPanel = glossaryPanel;

            // GlitchCanvas, AnimCanvas and Background come before the twelve panels, so they are
            // earlier siblings under the canvas. Background is handed to FlickManager as bg
            // further down.
            ui.glitchCanvas = Add<Canvas>("GlitchCanvas", r);
            ui.animCanvas = Add<Canvas>("AnimCanvas", r);
            Image bg = Image("Background", r);

            // Panels
            ui.globalPanel = Add<CanvasGroup>("Global", r);
            ui.sidePanel = Add<CanvasGroup>("Side", r);
            ui.mainPanel = Add<CanvasGroup>("Main", r);
            ui.chatPanel = Add<CanvasGroup>("Chat", r);
            ui.loginPanel = Add<CanvasGroup>("Login", r);
            ui.genderSelectPanel = Add<CanvasGroup>("GenderSelect", r);
            ui.newsPanel = Add<CanvasGroup>("NewsPanel", r);
            ui.settingsPanel = Add<CanvasGroup>("SettingsPanel", r);
            ui.creditsPanel = Add<CanvasGroup>("CreditsPanel", r);
            ui.restartPanel = Add<CanvasGroup>("RestartPanel", r);
            ui.exitPanel = Add<CanvasGroup>("ExitPanel", r);
            ui.rateUsPanel = Add<CanvasGroup>("RateUsPanel", r);

            // Global: clock, news ticker, progress, mute marker
            Transform global = ui.globalPanel.transform;
            // Clock, Day and Date become children 0, 1 and 2 of Time.
            ui.time = Child("Time", global).GetComponent<RectTransform>();
            Label("Clock", ui.time); Label("Day", ui.time); Label("Date", ui.time);
            NewsScroller scroller = Add<NewsScroller>("NewsTicker", global);
            Label("Headline", scroller.transform);
            // The ProgressHandler shares the Progress label's object. The same ph goes to
            // ChatHandler and to each Conversation.
            ProgressHandler ph = Label("Progress", global).gameObject.AddComponent<ProgressHandler>();
            ui.muteImage = Image("Mute", global);

            // Side menu
            string[] menu = { "Home", "", "News", "Glossary", "Settings", "Lock", "Credits", "Restart", "Exit" };
            // Each button passes its position in menu to ChangePanel: Home is 0, News 2 and Exit
            // 8. The empty entry at 1 makes no button but keeps the later indices in place.
            for (int i = 0; i < menu.Length; i++)
            {
                // A fresh copy on each pass. If the lambda captured i instead, every button would
                // see its final value 9.
                int panel = i;
                if (menu[i] != "") Button(menu[i], ui.sidePanel.transform, () => ui.ChangePanel(panel));
            }

            // Flicks
            FlickManager fm = Add<FlickManager>("Flicks", r);
            ui.fm = fm;
            fm.bg = bg;
            fm.screen = Image("ScreenFlick", fm.transform).gameObject.AddComponent<ScreenFlick>();
            // Both screen flickers get their own list of the same three sprites, ScreenGlitch1 to
            // ScreenGlitch3.
            fm.screen.flickImgs = Sprites("ScreenGlitch", 3);
            fm.screen2 = Image("ScreenFlick2", fm.transform).gameObject.AddComponent<ScreenFlick>();
            fm.screen2.flickImgs = Sprites("ScreenGlitch", 3);

            // Main menu: portrait and contacts
            Transform main = ui.mainPanel.transform;
            Label("Title", main, "GAME_MENU_CHATS");
            ui.portrait2 = Image("Portrait", main);
            // PortraitFlick is built under the main panel but stored on FlickManager. The male and
            // female lists hold four glitch sprites each.
            fm.portrait = Image("PortraitFlick", main).gameObject.AddComponent<PortraitFlick>();
            fm.portrait.flickImgsMale = Sprites("MaleGlitch", 4);
            fm.portrait.flickImgsFemale = Sprites("FemaleGlitch", 4);
            ChatVisibility[] icons = new ChatVisibility[6];
            // Six icons, one per Contacts entry, each with Read, Unread and Dot as children 0, 1
            // and 2. Each icon's ChatVisibility index equals its position, and chat.chatIcons
            // keeps that order.
            for (int i = 0; i < 6; i++)
            {
                // Copied on each pass for the same reason as panel, so each button opens its own
                // contact.
                string contact = Contacts[i];
                Button icon = Button(contact, main, () => ui.ShowChatConversation(contact));
                Image("Read", icon.transform); Image("Unread", icon.transform); Image("Dot", icon.transform);
                icons[i] = icon.gameObject.AddComponent<ChatVisibility>();
                icons[i].index = i;
            }

            // Login and character choice
            Transform login = ui.loginPanel.transform;
            // LoginNews is left empty here and handed to NewsController as loginScreenHolder.
            Label("Title", login, "GAME_LOGIN_TITLE");
            ui.portrait1 = Image("Portrait", login);
            Button("SignIn", login, ui.OnSignIn);
            Transform loginNews = Child("LoginNews", login).transform;
            Label("Title", ui.genderSelectPanel.transform, "GAME_GENDER_TITLE");
            // Male passes 0 and Female passes 1.
            Button("Male", ui.genderSelectPanel.transform, () => ui.OnChooseCharacter(0));
            Button("Female", ui.genderSelectPanel.transform, () => ui.OnChooseCharacter(1));

            // News and glossary
            Label("Title", ui.newsPanel.transform, "GAME_MENU_NEWS");
            // newsItem and notifBox are prefabs outside the canvas, so only their Instantiate
            // copies appear in the scene.
            NewsController news = Add<NewsController>("News", ui.newsPanel.transform);
            news.newsContent = Child("List", news.transform).transform;
            news.newsScroller = scroller;
            news.loginScreenHolder = loginNews;
            news.newsItem = Prefab("NewsItem", p => { Label("Title", p); Label("Content", p); });
            news.notifBox = Prefab("NotifBox", p =>
            {
                // The box starts at alpha 0, so a copy stays invisible until a script raises its
                // alpha.
                p.gameObject.AddComponent<CanvasGroup>().alpha = 0;
                p.gameObject.AddComponent<NotifBox>();
                Label("Title", Add<Button>("OpenNews", p).transform);
                Add<Button>("DismissNews", p);
            });
            Label("Title", glossary.transform, "GAME_MENU_GLOSSARY");
            Child("Content", Child("Scroll", glossary.transform).transform);
            glossary.glossaryItem = Prefab("GlossaryItem", p => { Label("Word", p); Label("PartOfSpeech", p); Label("Explanation", p); });

            // Settings
            Transform settings = ui.settingsPanel.transform;
            // SoundAndFX has no markers. Music, FX, FastMode and Notifications each get an On
            // marker, then an Off marker, as children.
            Label("Title", settings, "GAME_MENU_SETTINGS");
            Button("SoundAndFX", settings, ui.SwitchOnOffSoundAndFX);
            Transform music = Button("Music", settings, ui.SwitchOnOffSound).transform;
            Transform fx = Button("FX", settings, ui.SwitchOnOffFX).transform;
            Transform fast = Button("FastMode", settings, ui.SwitchOnOffFastMode).transform;
            Transform notifications = Button("Notifications", settings, ui.SwitchOnOffNotifications).transform;
            ui.soundOn = Toggle("On", music, true); ui.soundOff = Toggle("Off", music, false);
            ui.fxOn = Toggle("On", fx, true); ui.fxOff = Toggle("Off", fx, false);
            ui.fastModeOn = Toggle("On", fast, true); ui.fastModeOff = Toggle("Off", fast, false);
            ui.notificationsOn = Toggle("On", notifications, true); ui.notificationsOff = Toggle("Off", notifications, false);
            Button("Language", settings, ui.ChangeLanguage);
            // LanguageChanger's texts list is filled only at the end of this fill, once every
            // keyed label exists.
            LanguageChanger changer = Add<LanguageChanger>("LanguageChanger", settings);
            Button("Relocalize", changer.transform, changer.ChangeLanguageOnTexts);

            // Credits, restart, exit
            Transform credits = ui.creditsPanel.transform;
            // The loop below gives Facebook GoToWeb(0), Twitter 1 and Instagram 2, with site
            // captured on each pass as panel is above.
            Label("Title", credits, "GAME_MENU_CREDITS");
            Label("Text", credits, "GAME_CREDITS_TEXT");
            string[] social = { "Facebook", "Twitter", "Instagram" };
            for (int i = 0; i < 3; i++)
            {
                int site = i;
                Button(social[i], credits, () => ui.GoToWeb(site));
            }
            PlayVideo video = Add<PlayVideo>("Video", credits);
            // The VideoPlayer sits on a child of the PlayVideo object, not on the object itself.
            Add<VideoPlayer>("Player", video.transform);
            Button("PlayVideo", video.transform, video.PlayVideoSequence);
            Label("Question", ui.restartPanel.transform, "GAME_RESTART_QUESTION");
            Button("RestartGame", ui.restartPanel.transform, ui.RestartGame);
            Label("Question", ui.exitPanel.transform, "GAME_EXIT_QUESTION");
            Button("Quit", ui.exitPanel.transform, ui.ExitGame);

            // Rating
            RateUsController rate = Add<RateUsController>("RateUs", ui.rateUsPanel.transform);
            // stars is i + 1, so Star1 to Star5 call SetStars with 1 to 5, while rate.stars[0] to
            // rate.stars[4] hold the Image on each button's object.
            ui.rateUsController = rate;
            Label("Title", rate.transform, "GAME_RATE_TITLE");
            rate.stars = new Image[5];
            for (int i = 0; i < 5; i++)
            {
                int stars = i + 1;
                rate.stars[i] = Button("Star" + stars, rate.transform, () => rate.SetStars(stars)).gameObject.AddComponent<Image>();
            }
            rate.starColor = new Color(1, 0.8f, 0);
            rate.textColor = Color.white;
            rate.badRatingText = Label("Message", rate.transform);
            Button("OK", rate.transform, rate.HideBadRatingMessage);
            Button("Rate", rate.transform, ui.RateUsClicked);
            Button("DontRate", rate.transform, ui.DontRateGame);
            rate.emailButton = Button("Email", rate.transform, ui.SendEmail);
            // The Email button starts out not interactable. Its Image is stored separately in
            // emailImage.
            rate.emailButton.interactable = false;
            rate.emailImage = rate.emailButton.gameObject.AddComponent<Image>();

            // Chat
            ChatHandler chat = ui.chatPanel.gameObject.AddComponent<ChatHandler>();
            // ChatHandler sits on the Chat panel object itself, so every child made under
            // chat.transform is a child of that panel.
            ui.chat = chat;
            Transform header = Child("Header", chat.transform).transform;
            // Back goes to panel 0, the Home entry of the side menu.
            Button("Back", header, () => ui.ChangePanel(0));
            chat.line1 = Image("Line", header);
            Label("Name", header); Label("Status", header); Label("Description", header);
            // The scroll view sits inside Body, and the six conversations below become its
            // children.
            ScrollRect scroll = Add<ScrollRect>("Scroll", Child("Body", chat.transform).transform);
            chat.answerWindow = Child("AnswerWindow", chat.transform).GetComponent<RectTransform>();
            chat.answer1 = Label("Answer1", chat.answerWindow);
            chat.answer2 = Label("Answer2", chat.answerWindow);
            // Each answer button is a child of its label and passes 1 or 2, while the labels
            // themselves are stored as answer1 and answer2.
            Button("Answer1", chat.answer1.transform, () => chat.ChooseAnswer(1));
            Button("Answer2", chat.answer2.transform, () => chat.ChooseAnswer(2));
            Button("AnswerWindow", chat.answerWindow, chat.ShowHideAnswerWindow);
            chat.endTextWindow = Label("EndText", chat.transform, "GAME_CHAT_CLIENT_END").GetComponent<RectTransform>();
            chat.typingtWindow = Add<ChatDotAnimation>("Typing", chat.transform).GetComponent<RectTransform>();
            Label("Dots", Image("Bubble", chat.typingtWindow).transform).text = ".";
            chat.line2 = Image("Line2", chat.transform);
            chat.bubbleAnswer = new Sprite("BubbleAnswer");
            chat.bubbleMine = new Sprite("BubbleMine");
            chat.bubbleSpawnDelay = 2.0f;
            // Bubble prefab: ChatBubble on the root, an Image child, and the Text label under that
            // image.
            GameObject bubble = Prefab("Bubble", p => { p.gameObject.AddComponent<ChatBubble>(); Label("Text", Image("Image", p).transform); });
            GameObject newConversation = Prefab("NewConversation", p => Label("Text", p, "GAME_CHAT_NEW_CONVERSATION"));
            chat.conversations = new List<Conversation>();
            // chat.conversations[i] is the child named Conversation i. The count of six matches
            // the icons and Contacts.
            for (int i = 0; i < 6; i++)
            {
                Conversation conversation = Add<Conversation>("Conversation" + i, scroll.transform);
                conversation.bubble = bubble;
                conversation.newConversationText = newConversation;
                conversation.ph = ph;
                // Deactivated while the root is still inactive, so activating the canvas does not
                // wake them; they wake only when a script activates them.
                conversation.gameObject.SetActive(false);
                chat.conversations.Add(conversation);
            }
            chat.chatIcons = icons;
            chat.endings = new List<string> { "ANO11", "ANO12", "ANO13", "ANO14", "ANO15" };
            chat.newsController = news;
            chat.glossaryController = glossary;
            chat.fm = fm;
            chat.uiHandler = ui;
            chat.ph = ph;

            // Overlays
            chat.notification = Child("Notification", r).GetComponent<RectTransform>();
            // Notification, CyberGobler, NewsReader, RestartImage and ClickBlock go straight under
            // the canvas after all the panels, in that order, so they are its last children.
            Label("Text", chat.notification);
            chat.cyberGobler = Image("CyberGobler", r).gameObject;
            Label("Text", chat.cyberGobler.transform, "GAME_VPN_ACTIVE");
            // The reader is built active so its children can be added, then hidden. Close hides it
            // again instead of destroying it.
            news.reader = Child("NewsReader", r);
            Label("Title", news.reader.transform); Label("Content", news.reader.transform);
            Button("Close", news.reader.transform, () => news.reader.SetActive(false));
            news.reader.SetActive(false);
            chat.restartImg = Image("RestartImage", r);
            chat.restartImg.gameObject.AddComponent<CanvasGroup>();
            chat.restartImg.gameObject.SetActive(false);
            ui.clickBlock = Image("ClickBlock", r);
            ui.clickBlock.gameObject.AddComponent<CanvasGroup>();
            // ClickBlock holds BootLog, BootIcon and EndText as children 0 to 2, and starts
            // hidden.
            Image("BootLog", ui.clickBlock.transform); Image("BootIcon", ui.clickBlock.transform); Label("EndText", ui.clickBlock.transform);
            ui.clickBlock.gameObject.SetActive(false);
            // resetText refers to the prefab, a bare Text outside the scene, not to a scene
            // object.
            ui.resetText = Prefab("BootLine", p => p.gameObject.AddComponent<Text>());
            ui.bootImages = Sprites("Boot", 8).ToArray();

            // Test panel
            TestPanel test = Add<TestPanel>("TestPanel", r);
            // The test panel drives the same ChatHandler as the game, through test.chh.
            test.chh = chat;
            test.inputF = Add<InputField>("ChatId", test.transform);
            Button("TestPanel", test.transform, test.ShowHidePanel);
            Button("AddChat", test.transform, test.GetChatName);
            Button("TestFastMode", test.transform, test.SwitchOnOffFastModeTest);

            // This runs last so that every keyed label above is found. Descendants visits the
            // canvas parent before children, and one object may yield several LocalizationUIText
            // components. Labels inside prefabs are not under the canvas, so they are left out.
            changer.texts = Descendants(r).SelectMany(t => t.GetComponents<LocalizationUIText>()).ToList();
        });
    }

    /// <summary>
    /// An On/Off marker: an image with the given name and a Text child keyed GAME_ON when on is
    /// true and GAME_OFF otherwise.
    /// </summary>
    static Image Toggle(string name, Transform parent, bool on)
    {
        Image image = Image(name, parent);
        Label("Text", image.transform, on ? "GAME_ON" : "GAME_OFF");
        return image;
    }

    /// <summary>
    /// Yields t first, then each child's subtree in child order, with recursion as deep as the
    /// hierarchy. For a canvas with children A and B, where A has a child C, the order is canvas,
    /// A, C, B.
    /// </summary>
    static IEnumerable<Transform> Descendants(Transform t)
    {
        return new[] { t }.Concat(t.Cast<Transform>().SelectMany(Descendants));
    }
}
