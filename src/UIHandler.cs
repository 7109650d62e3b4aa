/*
 * Drives the single-scene phone interface by fading CanvasGroup panels in and out, with curPanel
 * naming the one shown and animRunning locking out new switches while any fade or scripted
 * sequence runs. Start hides every panel, then opens the character picker or the login screen from
 * the shared PlayerPreferences.pp record, and syncs toggle icons with the stored settings. Buttons
 * call ChangePanel, which funnels into MakeTransition and the RunTransition coroutine; the chat
 * panel also hides or shows the side and global panels. Settings toggles write to
 * PlayerPreferences.pp or AudioHandler and then redraw their on/off icons. Separate coroutines
 * play a reboot sequence and the end-game credits over the clickBlock overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class UIHandler : MonoBehaviour
{
    [Header("Panels")]
    public CanvasGroup mainPanel;
    public CanvasGroup sidePanel;
    public CanvasGroup newsPanel;
    public CanvasGroup glossaryPanel;
    public CanvasGroup chatPanel;
    public CanvasGroup globalPanel;
    public CanvasGroup loginPanel;
    public CanvasGroup genderSelectPanel;
    public CanvasGroup settingsPanel;
    public CanvasGroup creditsPanel;
    public CanvasGroup restartPanel;
    public CanvasGroup exitPanel;
    public CanvasGroup rateUsPanel;

    [Header("Time")]
    public RectTransform time;

    [Header("Scripts")]
    public ChatHandler chat;

    //UI State
    private CanvasGroup curPanel;
    /// <summary>
    /// True from the start of a fade or sequence until its coroutine finishes; ChangePanel and the
    /// Escape key do nothing while it is set.
    /// </summary>
    private bool animRunning;
    

    [Header("Btns")]
    public Image soundOn;
    public Image soundOff;
    public Image fxOn;
    public Image fxOff;
    public Image fastModeOn;
    public Image fastModeOff;
    public Image notificationsOn;
    public Image notificationsOff;
    public Image portrait1, portrait2;

    public Image clickBlock;
    public GameObject resetText;

    [Header("UI FX")]
    public Canvas glitchCanvas;
    public Canvas animCanvas;

    [Header("Flicks")]
    public FlickManager fm;

    [Header("RateUS")]
    public RateUsController rateUsController;

    [Header("SystemReboot")]
    public Sprite[] bootImages;

    [Header("MUTEIMAGE")]
    public Image muteImage;

    #region Setups
    private void Start()
    {
        // Runs before any panel setup.
        fm.Initialize();

        
        // Every panel starts hidden and unclickable, so exactly one is turned on below.
        TurnPanelOffImed(newsPanel);
        TurnPanelOffImed(glossaryPanel);
        TurnPanelOffImed(chatPanel);
        TurnPanelOffImed(mainPanel);
        TurnPanelOffImed(sidePanel);
        TurnPanelOffImed(globalPanel);
        TurnPanelOffImed(settingsPanel);
        TurnPanelOffImed(loginPanel);
        TurnPanelOffImed(genderSelectPanel);
        TurnPanelOffImed(creditsPanel);
        TurnPanelOffImed(restartPanel);
        TurnPanelOffImed(exitPanel);
        TurnPanelOffImed(rateUsPanel);

        animRunning = false;

        if (PlayerPreferences.pp.genderSelected)
        {
            int gender = PlayerPreferences.pp.selectedGender;
            // Selected index 0 loads the sprite at Images/Characters/Char1/Char1; both portraits
            // share it.
            portrait1.sprite = Resources.Load<Sprite>("Images/Characters/Char" + (gender + 1) + "/Char" + (gender + 1));
            portrait2.sprite = portrait1.sprite;

            TurnPanelOnImed(loginPanel);

            // The flag is cleared inside RunRestartAnim, so the reboot sequence plays once per
            // set.
            if(PlayerPreferences.pp.resetDevice)
            {
                RunRestartAnim();
            }

            curPanel = loginPanel;
        }
        else
        {
            TurnPanelOnImed(genderSelectPanel);
            curPanel = genderSelectPanel;
        }

        rateUsController.Initialize();

        // Refreshes the clock immediately and then every two seconds for the life of this
        // component.
        InvokeRepeating("UpdateTime", 0.0f, 2.0f);

        if (PlayerPreferences.pp.soundMusic)
        {
            soundOn.gameObject.SetActive(true);
            soundOff.gameObject.SetActive(false);
        }
        else
        {
            soundOn.gameObject.SetActive(false);
            soundOff.gameObject.SetActive(true);
        }

        if (PlayerPreferences.pp.soundFX)
        {
            fxOn.gameObject.SetActive(true);
            fxOff.gameObject.SetActive(false);
        }
        else
        {
            fxOn.gameObject.SetActive(false);
            fxOff.gameObject.SetActive(true);
        }

        if (!PlayerPreferences.pp.notificationsDisabled)
        {
            notificationsOn.gameObject.SetActive(true);
            notificationsOff.gameObject.SetActive(false);
        }
        else
        {
            notificationsOn.gameObject.SetActive(false);
            notificationsOff.gameObject.SetActive(true);
        }

        if (PlayerPreferences.pp.fastMode)
        {
            fastModeOn.gameObject.SetActive(true);
            fastModeOff.gameObject.SetActive(false);
        }
        else
        {
            fastModeOn.gameObject.SetActive(false);
            fastModeOff.gameObject.SetActive(true);
        }

        // The mute indicator shows only when both music and effects are off.
        if (PlayerPreferences.pp.soundMusic || PlayerPreferences.pp.soundFX)
        {
            muteImage.enabled = false;
        }
        else
        {
            muteImage.enabled = true;
        }

        chat.Initialise();
        chat.StartblinkingDot();
    }

    /// <summary>
    /// Raises the opaque clickBlock overlay so no panel takes input while the movie and credits
    /// play.
    /// </summary>
    public void PlayEndAnimation()
    {
        animRunning = true;
        clickBlock.gameObject.SetActive(true);
        clickBlock.GetComponent<CanvasGroup>().alpha = 1.0f;
        clickBlock.GetComponent<CanvasGroup>().blocksRaycasts = true;

        Handheld.PlayFullScreenMovie("endclip.mp4", Color.white, FullScreenMovieControlMode.Hidden);
        StartCoroutine(ShowEndGameCredits());
    }

    /// <summary>
    /// Shows four localized end lines one after another on the overlay's child 2 text over a white
    /// child 0 background, then reveals the main screen and fades the overlay away.
    /// </summary>
    IEnumerator ShowEndGameCredits()
    {

        clickBlock.transform.GetChild(0).GetComponent<Image>().color = Color.white;

        RectTransform textRT = clickBlock.transform.GetChild(2).GetComponent<RectTransform>();
        Text endtext = textRT.GetComponent<Text>();

        endtext.color = new Color(0.0f,0.0f,0.0f,0.0f);

        for (int i=0;i<4; i++)
        {
            float time = 0.0f;

            switch(i)
            {
                case 0:
                    SetEndText(LanguageManager.Instance.GetText("GAME_ENDTEXT1"), endtext);
                    break;
                case 1:
                    SetEndText(LanguageManager.Instance.GetText("GAME_ENDTEXT2"), endtext);
                    break;
                case 2:
                    SetEndText(LanguageManager.Instance.GetText("GAME_ENDTEXT3"), endtext);
                    break;
                case 3:
                    SetEndText(LanguageManager.Instance.GetText("GAME_ENDTEXT4"), endtext);
                    break;
            }
            

            while (time < 1.0f)
            {
                // Dividing by five makes each line last about five seconds before the 0.2 second
                // pause.
                time += Time.deltaTime / 5.0f;

                // Alpha rises as 2t, full at t = 0.5; past t = 0.66 it follows 3.64 - 4t, which
                // gives 1.0 at 0.66 and 0 at 0.91, so each line fades in, holds, then fades out.
                if(time > 0.66f)
                {
                    endtext.color = new Color(0.0f, 0.0f, 0.0f, 3.64f - (time * 4.0f));
                }
                else
                {
                    endtext.color = new Color(0.0f, 0.0f, 0.0f, time * 2.0f);
                }

                // Text grows steadily from scale 1.0 to 1.3 over each line.
                textRT.localScale = Vector3.one*(1.0f + time*0.3f);
                yield return null;
            }
            yield return new WaitForSeconds(0.2f);
        }

        // The main, side and global panels are switched on while the overlay still covers them, so
        // the fade below uncovers them.
        TurnPanelOffImed(curPanel);
        curPanel = mainPanel;

        TurnPanelOnImed(sidePanel);
        TurnPanelOnImed(mainPanel);
        TurnPanelOnImed(globalPanel);

        float fadeTime = 0.0f;
        while (fadeTime < 1.0f)
        {
            fadeTime+=Time.deltaTime;
            clickBlock.GetComponent<CanvasGroup>().alpha = 1.0f - fadeTime;
            yield return null;
        }

        // Clearing the text and background leaves the overlay ready for the reboot sequence, which
        // reuses the same children.
        SetEndText(string.Empty, endtext);

        clickBlock.transform.GetChild(0).GetComponent<Image>().color = Color.clear;

        clickBlock.GetComponent<CanvasGroup>().alpha = 0.0f;
        clickBlock.GetComponent<CanvasGroup>().blocksRaycasts = false;

        animRunning = false;
    }

    void SetEndText(string text, Text obj)
    {
        obj.text = text;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!animRunning)
            {
                // Escape returns to the main panel from any other panel except the character
                // picker and login screen, and only when no animation runs.
                if (curPanel != mainPanel && curPanel != genderSelectPanel && curPanel != loginPanel)
                {
                    ChangePanel(0);
                }
            }
        }
    }
    #endregion

    #region Btn System Reboot
    void RunRestartAnim()
    {
        // Cleared first so the sequence does not play again on the next start.
        PlayerPreferences.pp.resetDevice = false;
        animRunning = true;
        clickBlock.gameObject.SetActive(true);
        clickBlock.color = Color.black;
        clickBlock.GetComponent<CanvasGroup>().alpha = 1.0f;
        clickBlock.GetComponent<CanvasGroup>().blocksRaycasts = true;

        StartCoroutine(RestartAnimation());
    }
    /// <summary>
    /// Scripted reboot screen: boot lines are added one by one under the overlay's child 0, then
    /// the icon on child 1 steps through bootImages 0 to 7, so that array needs at least eight
    /// sprites.
    /// </summary>
    IEnumerator RestartAnimation()
    {
        AudioHandler.ah.StopMusic();

        // Wait objects are created once and reused for each pause.
        WaitForSeconds waitOFive = new WaitForSeconds(0.5f);
        WaitForSeconds waitFour = new WaitForSeconds(4.0f);
        WaitForSeconds waitOTwo = new WaitForSeconds(0.2f);

        Transform holder = clickBlock.transform.GetChild(0);
        Image icon = clickBlock.transform.GetChild(1).GetComponent<Image>();

        icon.sprite = bootImages[0];

        yield return new WaitForSeconds(2.0f);

        CreateRebootText(holder, "BOOT SYSTEM RECOVERY");
        yield return waitFour;
        CreateRebootText(holder, "HW_VERSION: UNKNOWN");
        yield return null;
        CreateRebootText(holder, "SERIALNO: 9304-BR3ACH3R.");
        yield return null;
        CreateRebootText(holder, "BOOTLOADER VERSION: BS 01.");
        yield return null;
        CreateRebootText(holder, "BASEBAND:VERSION: NONE");
        yield return null;
        CreateRebootText(holder, "OVERCLOCKING CPU...");
        yield return waitFour;
        CreateRebootText(holder, "INITIALIZING NFC TAGS...");
        yield return waitOFive;
        CreateRebootText(holder, "Encrypted file detected.");
        yield return null;
        CreateRebootText(holder, "Installing default apk-files...");
        yield return waitFour;
        CreateRebootText(holder, "-- Secure-Boot: Disable");
        yield return waitOTwo;
        CreateRebootText(holder, "Device is corrupted. It cannot be trusted and may not work properly.");
        yield return waitOTwo;
        CreateRebootText(holder, "Unlocked: true");
        yield return waitOTwo;
        CreateRebootText(holder, "Console: disabled");
        yield return waitOTwo;
        CreateRebootText(holder, "VPN interface initialized.");
        yield return waitFour;

        CreateRebootText(holder, "LOADING...");

        icon.sprite = bootImages[1];
        yield return waitOFive;

        AudioHandler.ah.PlaySound(E_SoundType.reboot);
        icon.sprite = bootImages[2];
        yield return waitOTwo;

        icon.sprite = bootImages[3];
        yield return waitOFive;

        icon.sprite = bootImages[4];
        yield return waitOTwo;

        icon.sprite = bootImages[5];
        yield return waitOFive;

        icon.sprite = bootImages[6];
        yield return waitOTwo;

        icon.sprite = bootImages[7];

        // Overlay and icon fade out together over about one second.
        float time = 0.0f;


        while (time < 1.0f)
        {
            time += Time.deltaTime;

            clickBlock.GetComponent<CanvasGroup>().alpha = 1.0f - time;
            icon.color = new Color(1.0f,1.0f,1.0f, 1.0f - time);

            yield return null;
        }

        // Icon sprite and colour are restored so a later run starts from the same state.
        icon.sprite = bootImages[0];
        icon.color = Color.white;

        clickBlock.GetComponent<CanvasGroup>().alpha = 0.0f;
        clickBlock.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // Removes the generated boot lines so the next run starts with an empty list.
        foreach (Transform child in holder)
        {
            Destroy(child.gameObject);
        }

        clickBlock.gameObject.SetActive(false);


        // Music stopped at the start of the sequence resumes only here.
        AudioHandler.ah.PlayMusic();
        animRunning = false;
    }

    void CreateRebootText(Transform parent, string text)
    {
        GameObject newText = Instantiate(resetText, parent);
        newText.GetComponent<Text>().text = text;
    }

    #endregion

    #region Changing Panels
    /// <summary>
    /// The chat content is chosen before the panel switch and started after it.
    /// </summary>
    public void ShowChatConversation(string chatName)
    {
        chat.ShowChat(chatName);
        ChangePanel(1);
        chat.RunChat();
    }

    /// <summary>
    /// Panel indices: 0 main, 1 chat, 2 news, 3 glossary, 4 settings, 5 login, 6 credits, 7
    /// restart, 8 exit or rate prompt; 2 to 4 toggle back to main when pressed while already open.
    /// </summary>
    public void ChangePanel(int ind)
    {
        // Leaving the chat panel clears client messages, stops the chat and restarts the blinking
        // dot; this runs before the animRunning check.
        if(curPanel == chatPanel)
        {
            chat.DeleteAllClientMessages();
            chat.UpdateChatVisibility();
            chat.StopChat();
            chat.StartblinkingDot();
        }
        

        if (animRunning) { return; }

        // Portrait glitch is turned off for every switch and turned back on only for the main
        // panel.
        fm.PortraitGlitch(false);
        switch (ind)
        {
            case 0:
                MakeTransition(mainPanel);
                fm.PortraitGlitch(true);
                break;
            case 1:
                MakeTransition(chatPanel);
                chat.StopBlinkingDot();
                break;
            case 2:
                if(curPanel != newsPanel)
                    MakeTransition(newsPanel);
                else
                    MakeTransition(mainPanel);
                break;
            case 3:
                if (curPanel != glossaryPanel)
                    MakeTransition(glossaryPanel);
                else
                    MakeTransition(mainPanel);
                break;
            case 4:
                if (curPanel != settingsPanel)
                    MakeTransition(settingsPanel);
                else
                    MakeTransition(mainPanel);
                break;
            case 5:
                MakeTransition(loginPanel);
                break;
            case 6:
                MakeTransition(creditsPanel);
                break;
            case 7:
                MakeTransition(restartPanel);
                break;
            case 8:
                ShowExitOrRateUsPanel();
                break;
        }
    }

    /// <summary>
    /// The rate prompt appears at most once, and only after an anonymous conversation entry with id
    /// ANO03 exists; if the user declined, it was already shown, or it is the current panel, the
    /// exit panel opens.
    /// </summary>
    void ShowExitOrRateUsPanel()
    {
        if(curPanel == rateUsPanel || PlayerPreferences.pp.notRateGame || PlayerPreferences.pp.ratingPanelShown)
        {
            MakeTransition(exitPanel);
        }
        else
        {

            // Counts matching entries ignoring case; any count above zero qualifies.
            int num = PlayerPreferences.pp.convAnonymous.Where(t => string.Equals(t.id, "ANO03", StringComparison.CurrentCultureIgnoreCase)).Count();
           

            if(num > 0)
            {
                // Marked before the transition so later exit requests skip straight to the exit
                // panel.
                PlayerPreferences.pp.ratingPanelShown = true;
                MakeTransition(rateUsPanel);
            }
            else
            {
                MakeTransition(exitPanel);
            }
        }
    }

    /// <summary>
    /// Sets the lock before starting the fade; RunTransition releases it when done.
    /// </summary>
    void MakeTransition(CanvasGroup desPanel)
    {
        animRunning = true;

        StartCoroutine(RunTransition(desPanel));

        // curPanel still names the old panel here because RunTransition changes it only at its
        // end, so these checks compare source and destination correctly.
        if (desPanel == chatPanel)
            StartCoroutine(HideSidePanel());

        if (curPanel == chatPanel)
            StartCoroutine(ShowSidePanel());
    }

    /// <summary>
    /// Opens one of three social media pages; any other index does nothing.
    /// </summary>
    public void GoToWeb(int ind)
    {
        switch(ind)
        {
            case 0:
                Application.OpenURL("https://www.facebook.com/examplegamestudio/");
                break;
            case 1:
                Application.OpenURL("https://twitter.com/examplegamestudio");
                break;
            case 2:
                Application.OpenURL("https://www.instagram.com/examplegamestudio/");
                break;
        }
    }
    #endregion

    public void ExitGame()
    {
        Application.Quit();
    }

    #region Login Panel Stuff
    public void OnSignIn()
    {
        StartCoroutine(ShowMainMenu());
    }
    /// <summary>
    /// Login fades out on a cubic curve, then the side panel slides in from x = 110 to 0 while the
    /// main and global panels fade in on a clamped quadratic curve.
    /// </summary>
    IEnumerator ShowMainMenu()
    {
        float time = 0.0f;
        float res = 0.0f;
        while (res < 1.0f)
        {
            // Speed factor four ends each curve after about a quarter second.
            time += Time.deltaTime * 4.0f;
            res = time * time * time;

            loginPanel.alpha = 1.0f - res;
            yield return null;
        }

        loginPanel.alpha = 0.0f;
        loginPanel.blocksRaycasts = false;

        RectTransform sideRT = sidePanel.GetComponent<RectTransform>();
        sideRT.anchoredPosition = new Vector2(110f,0f);
        sidePanel.alpha = 1.0f;

        time = 0.0f;
        res = 0.0f;

        while (res < 1.0f)
        {
            time += Time.deltaTime * 4.0f;
            res = time * time;

            if (res > 1.0f)
                res = 1.0f;

            sideRT.anchoredPosition = new Vector2(110f - res*110f, 0f);
            mainPanel.alpha = res;
            globalPanel.alpha = res;

            yield return null;
        }

        sideRT.anchoredPosition = new Vector2(0f, 0f);
        mainPanel.alpha = 1.0f;
        globalPanel.alpha = 1.0f;

        // curPanel is set before the panels are switched on, so Escape and ChangePanel treat main
        // as current.
        curPanel = mainPanel;

        TurnPanelOnImed(sidePanel);
        TurnPanelOnImed(mainPanel);
        TurnPanelOnImed(globalPanel);

        fm.PortraitGlitch(true);
        yield return null;
    }
    #endregion

    void AddStar(Text text)
    {
        text.text += "*";
    }

    #region PanelsAnim
    /// <summary>
    /// Fades the current panel out, then the destination in, each on res = time cubed with time
    /// growing four times real time; after 0.125 s time is 0.5, res 0.125 and alpha 0.875, and each
    /// fade ends near 0.25 s.
    /// </summary>
    IEnumerator RunTransition(CanvasGroup desPanel)
    {
        // Input on the outgoing panel stops at once, before its fade begins.
        curPanel.blocksRaycasts = false;

        float time = 0.0f;
        float res = 0.0f;
        while (res < 1.0f)
        {
            time += Time.deltaTime * 4.0f;
            res = time * time * time;
            curPanel.alpha = 1.0f - res;
            yield return null;
        }

        TurnPanelOffImed(curPanel);

        time = 0.0f;
        res = 0.0f;
        while (res < 1.0f)
        {
            time += Time.deltaTime * 4.0f;
            res = time * time * time;
            desPanel.alpha = res;
            yield return null;
        }

        // The destination becomes current and takes input only after fully faded in.
        curPanel = desPanel;
        TurnPanelOnImed(curPanel);

        animRunning = false;
    }

    /// <summary>
    /// Runs alongside RunTransition when leaving the chat panel; input returns only after the fade
    /// completes.
    /// </summary>
    IEnumerator ShowSidePanel()
    {
        float time = 0.0f;
        float res = 0.0f;
        while (res < 1.0f)
        {
            time += Time.deltaTime * 4.0f;
            res = time * time * time;
            sidePanel.alpha = res;
            globalPanel.alpha = res;
            yield return null;
        }

        TurnPanelOnImed(sidePanel);
        TurnPanelOnImed(globalPanel);
    }
    /// <summary>
    /// Runs when entering the chat panel, blocking input on the side and global panels before they
    /// fade.
    /// </summary>
    IEnumerator HideSidePanel()
    {
        sidePanel.blocksRaycasts = false;
        globalPanel.blocksRaycasts = false;

        float time = 0.0f;
        float res = 0.0f;
        while (res < 1.0f)
        {
            time += Time.deltaTime * 4.0f;
            res = time * time * time;
            sidePanel.alpha = 1.0f - res;
            globalPanel.alpha = 1.0f - res;
            yield return null;
        }
        TurnPanelOffImed(sidePanel);
        TurnPanelOffImed(globalPanel);
    }
    #endregion

    void GetWeather()
    {

    }

    /// <summary>
    /// Hour is written unpadded and minutes padded, so 9:05 shows as 9:05 and 14:07 as 14:07.
    /// </summary>
    void UpdateTime()
    {
        System.DateTime localTime = System.DateTime.Now;
        time.GetChild(0).GetComponent<Text>().text = localTime.Hour + ":" + GetMinutes(localTime.Minute);
        time.GetChild(1).GetComponent<Text>().text = GetDayOfWeek(localTime.DayOfWeek);
        time.GetChild(2).GetComponent<Text>().text = localTime.Day + string.Empty;
    }
    string GetMinutes(int min)
    {
        if (min < 10)
            return "0" + min;
        return min.ToString();
    }
    /// <summary>
    /// Language id 0 gives English abbreviations; any other id gives French ones.
    /// </summary>
    string GetDayOfWeek(System.DayOfWeek day)
    {
        if (LanguageManager.Instance.currentLanguageID == 0)
        {
            switch (day)
            {
                case DayOfWeek.Monday:
                    return "Mon";
                case DayOfWeek.Tuesday:
                    return "Tue";
                case DayOfWeek.Wednesday:
                    return "Wed";
                case DayOfWeek.Thursday:
                    return "Thu";
                case DayOfWeek.Friday:
                    return "Fri";
                case DayOfWeek.Saturday:
                    return "Sat";
                case DayOfWeek.Sunday:
                    return "Sun";
                default:
                    return string.Empty;
            }
        }

        switch (day)
        {
            case DayOfWeek.Monday:
                return "Lun";
            case DayOfWeek.Tuesday:
                return "Mar";
            case DayOfWeek.Wednesday:
                return "Mer";
            case DayOfWeek.Thursday:
                return "Jeu";
            case DayOfWeek.Friday:
                return "Ven";
            case DayOfWeek.Saturday:
                return "Sam";
            case DayOfWeek.Sunday:
                return "Dim";
            default:
                break;
        }

        return string.Empty;
    }

    #region Settings
    /// <summary>
    /// Combined toggle keys off music alone: music on turns both off, otherwise both turn on, so
    /// music off with effects on turns both on.
    /// </summary>
    public void SwitchOnOffSoundAndFX()
    {
        if (PlayerPreferences.pp.soundMusic)
        {
            AudioHandler.ah.SetSound(false);
            AudioHandler.ah.SetFX(false);
        }
        else
        {
            AudioHandler.ah.SetSound(true);
            AudioHandler.ah.SetFX(true);
        }

        UpdateSettingsSoundIcons();
    }

    public void SwitchOnOffSound()
    {
        AudioHandler.ah.ChangeSound();
        UpdateSettingsSoundIcons();
    }

    /// <summary>
    /// Turning notifications back on asks the chat to schedule them all again; turning them off
    /// cancels them.
    /// </summary>
    public void SwitchOnOffNotifications()
    {
        PlayerPreferences.pp.notificationsDisabled = !PlayerPreferences.pp.notificationsDisabled;

        if (!PlayerPreferences.pp.notificationsDisabled)
        {
            notificationsOn.gameObject.SetActive(true);
            notificationsOff.gameObject.SetActive(false);
            chat.AddAllNotifications();
        }
        else
        {
            notificationsOn.gameObject.SetActive(false);
            notificationsOff.gameObject.SetActive(true);
            chat.CancelAllNotifications();
        }

    }

    public void SwitchOnOffFastMode()
    {
        PlayerPreferences.pp.fastMode = !PlayerPreferences.pp.fastMode;
        

        if (PlayerPreferences.pp.fastMode)
        {
            fastModeOn.gameObject.SetActive(true);
            fastModeOff.gameObject.SetActive(false);
        }
        else
        {
            fastModeOn.gameObject.SetActive(false);
            fastModeOff.gameObject.SetActive(true);
        }

        // Saved right away so the choice survives a restart.
        PlayerPreferences.pp.SaveData();
    }

    public void SwitchOnOffFX()
    {
        AudioHandler.ah.ChangeFX();
        UpdateSettingsSoundIcons();
    }

    /// <summary>
    /// Redraws both icon pairs and the mute indicator from the stored flags after AudioHandler
    /// changes them.
    /// </summary>
    void UpdateSettingsSoundIcons()
    {
        if (PlayerPreferences.pp.soundFX)
        {
            fxOn.gameObject.SetActive(true);
            fxOff.gameObject.SetActive(false);
        }
        else
        {
            fxOn.gameObject.SetActive(false);
            fxOff.gameObject.SetActive(true);
        }
        if (PlayerPreferences.pp.soundMusic)
        {
            soundOn.gameObject.SetActive(true);
            soundOff.gameObject.SetActive(false);
        }
        else
        {
            soundOn.gameObject.SetActive(false);
            soundOff.gameObject.SetActive(true);
        }


        if (PlayerPreferences.pp.soundMusic || PlayerPreferences.pp.soundFX)
        {
            muteImage.enabled = false;
        }
        else
        {
            muteImage.enabled = true;
        }

    }
    #endregion

    #region Upper UI
    /// <summary>
    /// Alpha and raycast blocking change together, so a hidden panel never takes clicks and a shown
    /// one always does.
    /// </summary>
    void TurnPanelOffImed(CanvasGroup tar)
    {
        tar.alpha = 0.0f;
        tar.blocksRaycasts = false;
    }

    void TurnPanelOnImed(CanvasGroup tar)
    {
        tar.alpha = 1.0f;
        tar.blocksRaycasts = true;
    }
    #endregion

    #region Gender Panel
    /// <summary>
    /// The choice is saved before language setup, since SetLanguage takes the selected index, and
    /// the portraits are set before fm.SetFlickImages is called.
    /// </summary>
    public void OnChooseCharacter(int val)
    {
        PlayerPreferences.pp.genderSelected = true;
        PlayerPreferences.pp.selectedGender = val;
        PlayerPreferences.pp.SaveData();

        LanguageManager.Instance.SetLanguage(PlayerPreferences.pp.languageSelected,PlayerPreferences.pp.selectedGender);

        // Index 5 moves to the login screen.
        ChangePanel(5);

        portrait1.sprite = Resources.Load<Sprite>("Images/Characters/Char" + (val + 1) + "/Char"+ (val + 1));
        portrait2.sprite = portrait1.sprite;
        fm.SetFlickImages();

        chat.AddFirstChat();
    }
    #endregion

    #region Credits Panel
    public void RestartGame()
    {
        PlayerPreferences.pp.ResetData();
        // Resets stored progress and returns the chat glitch level to 0.
        chat.SetGlitch(0);
    }

    public void DontRateGame()
    {
        PlayerPreferences.pp.notRateGame = true;
        PlayerPreferences.pp.ratingPanelShown = true;
        PlayerPreferences.pp.SaveData();
        // With ratingPanelShown now true, index 8 always opens the exit panel.
        ChangePanel(8);
    }

    public void RateUsClicked()
    {
        int rate = rateUsController.GetRating();

        // A rating of 0 means no star is selected, so only a prompt is shown and nothing is saved.
        if(rate == 0)
        {
            rateUsController.ShowMessage(LanguageManager.Instance.GetText("GAME_RATE_BUTTON_SELECT"));
        }
        else
        {
            PlayerPreferences.pp.notRateGame = true;
            PlayerPreferences.pp.SaveData();
            // Ratings of 4 or 5 open the store page and then the exit panel; 1 to 3 show the
            // low-rating message and stay on the rate prompt.
            if(rate > 3)
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplegamestudio.BreacherStory&hl=en");

                ChangePanel(8);
            }
            else
            {
                rateUsController.ShowBadRatingMessage();
            }

        }
    }

    public void SendEmail()
    {
        string email = "feedback@examplegamestudio.example";
        string subject = MyEscapeURL("User Feedback");
        string body = MyEscapeURL("My Body\r\nFull of non-escaped chars");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// EscapeURL encodes spaces as plus signs, which mailto links keep literally, so they are
    /// replaced: "User Feedback" becomes "User+Feedback" and then "User%20Feedback".
    /// </summary>
    private static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
    #endregion

    public void ChangeLanguage()
    {
        // Loads the LanguageSelect scene, leaving this one.
        SceneManager.LoadScene("LanguageSelect");
    }
}
