/*
 * Runs a six-contact chat screen whose conversations sit at fixed indices: 0 JAKS, 1 WIZ, 2 ANO, 3
 * GIRL, 4 UNKN and 5 CLIENT. Initialise sets up each conversation and replays saved progress from
 * PlayerPreferences.pp with loadingConversations raised, so most side effects are skipped. It then
 * polls timed unlocks once a second. RunChatProcess feeds bubbles into curConversation and pauses
 * while waitingForAnswer is set; ChooseAnswer clears that flag. Bubble parameters are
 * pipe-separated commands that ProcessParameters turns into unlocks, glossary words, news, music,
 * glitch level, restart or end game, followed by a save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChatHandler : MonoBehaviour {
	public Sprite bubbleAnswer;
	public Sprite bubbleMine;

	public Image line1;
	public Image line2;

	/// <summary>
	/// Read once when RunChatProcess starts, so a change made while the loop runs has no effect
	/// until RunChat is called again.
	/// </summary>
	public float bubbleSpawnDelay = 2.0f;

	/// <summary>
	/// Found by child index in Awake, so the header children must keep their order (2 name, 3
	/// status, 4 description).
	/// </summary>
	Text chatName, chatDescription, personStatus;
	Color chatColor;

	
	/// <summary>
	/// Must hold at least six entries in the fixed index order, because GetConversation,
	/// ChatIsNotComplete, the prefix mappings and chatVisible/chatNames all index it directly.
	/// </summary>
	public List<Conversation> conversations;
	/// <summary>
	/// Set only by ShowContent; RunChatProcess, SpawnNextBubble and ChooseAnswer use it without a
	/// null check, so a chat must be shown before RunChat.
	/// </summary>
	Conversation curConversation;

	ScrollRect conversationHolder;

	public RectTransform answerWindow;
	public RectTransform endTextWindow;
	public RectTransform typingtWindow;

	Chat curChat;

	/// <summary>
	/// Holds the target state, not the visual one: ShowHideAnswerWindow flips it as soon as a slide
	/// starts.
	/// </summary>
	bool answerWindowShown = false;
	/// <summary>
	/// Blocks a second answer-window slide while one is still running; ShowHideAnswerWindowAnim
	/// clears it when the slide finishes.
	/// </summary>
	bool animRunning = false;
	/// <summary>
	/// Lets the Client end text slide in only once, until DeleteAllClientMessages resets it.
	/// </summary>
	bool clientEndTextShown = false;

	bool waitingForAnswer = false;

	public Text answer1;
	public Text answer2;

	public NewsController newsController;

	public GlossaryController glossaryController;

	public RectTransform notification;

	public ChatVisibility[] chatIcons;

	public GameObject cyberGobler;

	public List<string> endings;

	public FlickManager fm;
	public Image restartImg;

	/// <summary>
	/// True only inside LoadConversations, so handlers such as news, music, glitch, names, unlocks,
	/// restart and end game return early instead of replaying. Glossary, VPN, KILLCONV and P:
	/// commands are not gated and do run during replay.
	/// </summary>
	bool loadingConversations = false;

	/// <summary>
	/// Kept so StopChat can stop the same enumerator that RunChat started.
	/// </summary>
	IEnumerator runChatCoroutine = null;
	/// <summary>
	/// Null means no blink is running; StartblinkingDot uses this to avoid starting a second one.
	/// </summary>
	IEnumerator dotCoroutine = null;

	public UIHandler uiHandler;
	public ProgressHandler ph;

	NotificationHandler notificationHandler;

	void Awake() {
		notificationHandler = new NotificationHandler();

		chatName = transform.GetChild(0).GetChild(2).GetComponent<Text>();
		personStatus = transform.GetChild(0).GetChild(3).GetComponent<Text>();
		chatDescription = transform.GetChild(0).GetChild(4).GetComponent<Text>();
		conversationHolder = transform.GetChild(1).GetChild(0).GetComponent<ScrollRect>();

		answerWindowShown = false;
		clientEndTextShown = false;
		animRunning = false;
		waitingForAnswer = false;

		// y = 40 is the banner's resting place, and ShowNotifAnim slides it from there to 0 and
		// back.
		notification.anchoredPosition = new Vector2(0, 40);
		cyberGobler.SetActive(false);

		loadingConversations = false;
	}

	/// <summary>
	/// Order matters: SetupAllConversations must run before LoadConversations so replayed bubbles
	/// land in configured conversations. CheckNotifications runs once at once, so due unlocks
	/// appear without waiting for the first repeat.
	/// </summary>
	public void Initialise() {

		newsController.Initialise();

		SetupAllConversations();
		LoadConversations();
		CheckNotifications();

		newsController.SetLoginScreenNotifications(PlayerPreferences.pp.numOfNewsArticlesUnlocked);
		ph.AddProgress(PlayerPreferences.pp.curProgress);

		// The method is looked up by its name string, so renaming CheckNotifications stops the
		// polling without a compile error.
		InvokeRepeating("CheckNotifications", 1, 1);

		// The flag is cleared before ANO04 is added, and firstBubble makes that conversation's
		// first parameters run at once.
		if (PlayerPreferences.pp.freeVersionFinished) {
			PlayerPreferences.pp.freeVersionFinished = false;
			AddConversation("ANO04", false, true);
		}
		// Called after LoadConversations has lowered loadingConversations, so the saved glitch
		// level is actually applied to the flicker manager.
		SetGlitch(PlayerPreferences.pp.disturbance);
	}

	public void RunChat() {
		runChatCoroutine = RunChatProcess();
		StartCoroutine(runChatCoroutine);
	}

	public void AddFirstChat() {
		// Seeds ANO01 only when no Anonymous talks are saved; the save below happens in every
		// case.
		if (PlayerPreferences.pp.convAnonymous.Count == 0) {
			AddConversation("ANO01", false, true);
		}
		PlayerPreferences.pp.SaveData();
	}

	public void StopChat() {
		if (runChatCoroutine != null) {
			StopCoroutine(runChatCoroutine);
		}
	}

	/// <summary>
	/// One cycle waits 1 s, spawns a bubble, and then either spawns again at once when an answer
	/// choice is next, or waits 0.4 s plus bubbleSpawnDelay. With the default 2.0, a plain message
	/// cycle takes 1 + 0.4 + 2 = 3.4 s. The waits are created once and reused.
	/// </summary>
	IEnumerator RunChatProcess() {
		WaitForSeconds delayOneSec = new WaitForSeconds(1f);
		WaitForSeconds delayOFourSec = new WaitForSeconds(0.4f);
		WaitForSeconds delayBubbleSec = new WaitForSeconds(bubbleSpawnDelay);

		yield return delayOneSec;

		while (true) {
			if (!waitingForAnswer) {
				yield return delayOneSec;

				if (curConversation.HasConversation()) {
					ShowHideTypingWindow(true);
				}

				SpawnNextBubble();
				
				// The second SpawnNextBubble reaches its answer branch, which sets
				// waitingForAnswer and slides the answer window in, so the loop then idles in the
				// else branch.
				if (curConversation.IsNextBubbleAnswer()) {
					yield return delayOneSec;
					SpawnNextBubble();
				} else {
					if (curConversation.HasConversation()) {
						yield return delayOFourSec;
						ShowHideTypingWindow(false);
					}
					yield return delayBubbleSec;
				}
			} else {
				yield return delayOneSec;
			}
		}
	}

	/// <summary>
	/// Any index outside 0–5 gets a fresh Conversation that is not in the list, so changes made to
	/// it affect no shown chat.
	/// </summary>
	public Conversation GetConversation(int conv) {
		switch (conv) {
			case 0: return conversations[0];
			case 1: return conversations[1];
			case 2: return conversations[2];
			case 3: return conversations[3];
			case 4: return conversations[4];
			case 5: return conversations[5];
			default: return new Conversation();
		}
	}

	/// <summary>
	/// Names ending in "01" are skipped, and CLIENT has no mapping here. For example, "WIZ02" maps
	/// to index 1, but "WIZ01" and "CLIENT02" spawn nothing.
	/// </summary>
	public void AddNewConversationText(string convName) {
		if (convName.EndsWith("01")) { return; }

		int curChat = -1;

		if (convName.StartsWith("JAKS")) { curChat = 0; } else if
			(convName.StartsWith("WIZ")) { curChat = 1; } else if
			(convName.StartsWith("ANO")) { curChat = 2; } else if
			(convName.StartsWith("GIRL")) { curChat = 3; } else if
			(convName.StartsWith("UNKN")) { curChat = 4; }

		if (curChat > -1) { conversations[curChat].SpawnNewConversationText(); }
	}

	/// <summary>
	/// An unknown prefix leaves curChat at -1, so nothing is added, but the dot check below still
	/// runs. When firstBubble is set, the first bubble's parameters are processed at once.
	/// </summary>
	public void AddConversation(string convName, bool justAdd = true, bool firstBubble = false) {
		int curChat = -1;

		if (convName.StartsWith("JAKS")) {						// .id = 0
			curChat = 0;
		} else if (convName.StartsWith("WIZ")) {				// .id = 1
			curChat = 1;
		} else if (convName.StartsWith("ANO")) {				// .id = 2
			curChat = 2;
		} else if (convName.StartsWith("GIRL")) {				// .id = 3
			curChat = 3;
		} else if (convName.StartsWith("UNKN")) {				// .id = 4
			curChat = 4;
		} else if (convName.StartsWith("CLIENT")) {				// .id = 5
			curChat = 5;
		}

		if (curChat > -1) {
			conversations[curChat].AddConversation(convName, justAdd);

			if (firstBubble) {
				ProcessParameters(conversations[curChat].GetParameters());
			}



			// The "contact added" notice is shown only the first time a contact becomes visible.
			if (PlayerPreferences.pp.chatVisible[curChat] == false) {
				PlayerPreferences.pp.chatVisible[curChat] = true;
				UpdateChatVisibility();
				ShowNotif(LanguageManager.Instance.GetText("GAME_CHAT_CONTACT_ADD"));
			}

			// Records a decision only for base names. "ANO02" equals its base and is recorded,
			// while "ANO02_B" has the base "ANO02" and is not.
			if (BasechatID(convName) == convName) {
				PlayerPreferences.pp.AddDecision(convName, false, true);
			}
		}

		StartblinkingDot();
	}

	/// <summary>
	/// Each icon's unread flag means that conversation still has bubbles left; the header is
	/// refreshed only when a chat is open.
	/// </summary>
	public void UpdateChatVisibility() {
		foreach (ChatVisibility cv in chatIcons) {
			cv.SetVisibility();
			cv.SetUnreadMessages(ChatIsNotComplete(cv.index));
		}

		if (curConversation != null) {
			SetHeader(curConversation.conversationName);
		}
	}

	/// <summary>
	/// Starts the blink when at least one chat is unfinished. It never stops itself;
	/// StopBlinkingDot must be called for that.
	/// </summary>
	public void StartblinkingDot() {
		int numOfUnreadMessages = 0;
		foreach (ChatVisibility cv in chatIcons) {
			if (ChatIsNotComplete(cv.index)) { numOfUnreadMessages++; }
		}

		if (numOfUnreadMessages > 0 && dotCoroutine == null) {
			dotCoroutine = DotAnimation();
			StartCoroutine(dotCoroutine);
		}

	}

	public void StopBlinkingDot() {
		if (dotCoroutine != null) {
			StopCoroutine(dotCoroutine);
			dotCoroutine = null;
		}
	}

	/// <summary>
	/// Each fade changes alpha by 4 per second, so one fade takes about 0.25 s. A cycle is two
	/// blinks (about 1 s) followed by a 3 s pause.
	/// </summary>
	IEnumerator DotAnimation() {
		WaitForSeconds delay = new WaitForSeconds(3f);
		float alpha = 0;

		while (true) {
			while (alpha < 1) {
				alpha += Time.deltaTime * 4;
				foreach (ChatVisibility cv in chatIcons) {
					cv.SetDotAlpha(alpha);
				}

				yield return null;
			}

			// Alpha overshoots past 1 or 0 on the last frame of a fade, so it is snapped back to
			// the bound before the next fade starts.
			alpha = 1;
			while (alpha > 0) {
				alpha -= Time.deltaTime * 4;
				foreach (ChatVisibility cv in chatIcons) {
					cv.SetDotAlpha(alpha);
				}

				yield return null;
			}

			alpha = 0;
			while (alpha < 1) {
				alpha += Time.deltaTime * 4;
				foreach (ChatVisibility cv in chatIcons) {
					cv.SetDotAlpha(alpha);
				}

				yield return null;
			}

			alpha = 1;
			while (alpha > 0) {
				alpha -= Time.deltaTime * 4;
				foreach (ChatVisibility cv in chatIcons) {
					cv.SetDotAlpha(alpha);
				}

				yield return null;
			}

			yield return delay;

		}

	}

	/// <summary>
	/// Returns true while the conversation has bubbles left; any index outside 0–5 counts as
	/// complete.
	/// </summary>
	public bool ChatIsNotComplete(int chatIndex) {
		switch (chatIndex) {
			case 0: return conversations[0].HasConversation(); 
			case 1: return conversations[1].HasConversation();
			case 2: return conversations[2].HasConversation();
			case 3: return conversations[3].HasConversation();
			case 4: return conversations[4].HasConversation();
			case 5: return conversations[5].HasConversation();
			default: return false;
		}
	}

	/// <summary>
	/// Returns the text before the first '_', or the whole name when there is none.
	/// </summary>
	string BasechatID(string chatName) {
		string[] cmdArray = chatName.Split('_');
		return cmdArray[0];
	}

	/// <summary>
	/// Each call starts its own slide coroutine on the same banner, and the text is replaced at
	/// once.
	/// </summary>
	void ShowNotif(string text) {
		notification.transform.GetChild(0).GetComponent<Text>().text = text;
		StartCoroutine(ShowNotifAnim());
	}

	/// <summary>
	/// Slides linearly from y = 40 to 0 over 1 s, holds for 3.5 s, then returns. For example, at
	/// time 0.5 the banner sits at y = 20.
	/// </summary>
	IEnumerator ShowNotifAnim() {
		float time = 0;
		while (time < 1) {
			time += Time.deltaTime;
			if (time > 1) { time = 1; }
			notification.anchoredPosition = new Vector2(0, 40 - 40 * time);
			yield return null;
		}
		notification.anchoredPosition = new Vector2(0, 0);

		yield return new WaitForSeconds(3.5f);

		time = 0;
		while (time < 1) {
			time += Time.deltaTime;
			notification.anchoredPosition = new Vector2(0, 40 * time);
			yield return null;
		}
		notification.anchoredPosition = new Vector2(0, 40);
	}

	/// <summary>
	/// ChosenAnswer must come first so that GetParameters returns the chosen answer's commands.
	/// Clearing waitingForAnswer lets RunChatProcess resume.
	/// </summary>
	public void ChooseAnswer(int answer) {
		curConversation.ChosenAnswer(answer);
		waitingForAnswer = false;

		if (answerWindowShown == true) {
			ShowHideAnswerWindow();
		}

		ProcessParameters(curConversation.GetParameters());

		// Answer 1 is saved as true and any other as false; LoadBubbles maps true back to 1 and
		// false to 2 when replaying.
		PlayerPreferences.pp.AddDecision(curConversation.BasechatID(), (answer == 1 ? true : false), false);
		PlayerPreferences.pp.AddBubble(curConversation.BasechatID(), true);
	}

	/// <summary>
	/// Has three cases: a pending answer opens the choice window, a normal bubble is recorded,
	/// spawned and its commands run, and an empty conversation refreshes the status.
	/// </summary>
	public void SpawnNextBubble() {

		if (waitingForAnswer) { return; }

		bool isAnswer = curConversation.IsNextBubbleAnswer();

		if (isAnswer) {
			waitingForAnswer = true;
			curConversation.SetAnswerText(answer1, answer2);

			if (answerWindowShown == false) {
				ShowHideAnswerWindow();
			}

		} else if (curConversation.HasConversation()) {
			PlayerPreferences.pp.AddBubble(curConversation.BasechatID(), false);
			curConversation.SpawnNextBubble();	
			ProcessParameters(curConversation.GetParameters());
			AudioHandler.ah.PlaySound(E_SoundType.unredMessage);

		} else {
			SetChatStatus();
			// The Client end text slides in once, when the Client conversation runs out.
			if (curConversation.conversationName == "Client" && clientEndTextShown == false) {
				clientEndTextShown = true;
				SetLastMessageIfClient();
			}
		}
	}

	void SetLastMessageIfClient() {

		ShowClientEndText();

	}

	/// <summary>
	/// ShowContent must run first because it sets the curConversation that SetHeader and the line
	/// colours read. waitingForAnswer is rebuilt from the newly opened chat.
	/// </summary>
	public void ShowChat(string chatN) {
		ShowContent(chatN);
		SetHeader(chatN);

		UpdateChatVisibility();

		line1.color = curConversation.conversationColor;
		line2.color = curConversation.conversationColor;

		waitingForAnswer = curConversation.IsNextBubbleAnswer();
	}

	/// <summary>
	/// Acts only when the open chat is Client and it has no bubbles left. It hides the Client icon,
	/// resets the list and end-text positions, and allows the end text again.
	/// </summary>
	public void DeleteAllClientMessages() {
		if (curConversation.conversationName == "Client") {
			if (curConversation.HasConversation() == false) {
				curConversation.DeleteAllClientBubbles();

				PlayerPreferences.pp.chatVisible[5] = false;

				UpdateChatVisibility();

				RectTransform convRT = conversationHolder.GetComponent<RectTransform>();

				convRT.anchoredPosition = new Vector2(0, 0);
				// -160 is the off-screen start used by ShowClientEndTextAnim.
				endTextWindow.anchoredPosition = new Vector2(0, -160);

				clientEndTextShown = false;
			}
		}
	}

	/// <summary>
	/// chatN must match one of the labels below. An unknown label hides every conversation but
	/// keeps the previous curConversation.
	/// </summary>
	void ShowContent(string chatN) {

		HideAllConversations();

		switch (chatN) {
			case "Jaks": curConversation = conversations[0]; conversations[0].gameObject.SetActive(true); break;
			case "Wiz Kid": curConversation = conversations[1]; conversations[1].gameObject.SetActive(true); break;
			case "Anonymous": curConversation = conversations[2]; conversations[2].gameObject.SetActive(true); break;
			case "Jaks Ex-Girlfriend": curConversation = conversations[3]; conversations[3].gameObject.SetActive(true); break;
			case "Unknown Contact": curConversation = conversations[4]; conversations[4].gameObject.SetActive(true); break;
			case "Client": curConversation = conversations[5]; conversations[5].gameObject.SetActive(true); break;
		}

		// The scroll view is pointed at the active conversation's content.
		conversationHolder.content = curConversation.GetComponent<RectTransform>();

		if (curConversation.IsNextBubbleAnswer()) {
			curConversation.SetAnswerText(answer1, answer2);

			waitingForAnswer = true;

			if (answerWindowShown == false) {
				ShowHideAnswerWindow();
			}
		} else {
			HideAnswerWindow();
		}
	}

	void HideAllConversations() {
		foreach (Conversation c in conversations) {
			c.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Snaps into place without animating and leaves animRunning untouched.
	/// </summary>
	public void HideAnswerWindow() {
		RectTransform convRT = conversationHolder.GetComponent<RectTransform>();

		convRT.anchoredPosition = new Vector2(0, 0);
		answerWindow.anchoredPosition = new Vector2(0, -200);

		answerWindowShown = false;
	}

	public void ShowClientEndText() {
		StartCoroutine(ShowClientEndTextAnim());
	}

	/// <summary>
	/// Both branches pass the current state to the animation and then flip the flag. A request made
	/// while a slide is running is ignored.
	/// </summary>
	public void ShowHideAnswerWindow() {
		if (answerWindowShown == true) {
			if (animRunning == false) {
				animRunning = true;
				StartCoroutine(ShowHideAnswerWindowAnim(answerWindowShown));
				answerWindowShown = !answerWindowShown;
			}
		} else {
			if (animRunning == false) {
				animRunning = true;
				StartCoroutine(ShowHideAnswerWindowAnim(answerWindowShown));
				answerWindowShown = !answerWindowShown;
			}
		}
	}

	public void ShowHideTypingWindow(bool curStatusShown) {
		RectTransform convRT = conversationHolder.GetComponent<RectTransform>();

		// Moves the list and the typing indicator between two fixed layouts; SetChatStatus also
		// resets the indicator to y = -145.
		if (curStatusShown == true) {
			convRT.anchoredPosition = new Vector2(0, 0);
			typingtWindow.anchoredPosition = new Vector2(-300, -145);
		} else {
			convRT.anchoredPosition = new Vector2(0, 0 + 99);
			typingtWindow.anchoredPosition = new Vector2(-300, 145);
		}
		
	}

	/// <summary>
	/// time rises by 4 per second and res = time² eases in, so a slide ends after 0.25 s. For
	/// example, at 0.125 s res is 0.25, so a window sliding in sits at -150.
	/// </summary>
	IEnumerator ShowHideAnswerWindowAnim(bool curStatusShown) {
		RectTransform convRT = conversationHolder.GetComponent<RectTransform>();

		float time = 0;
		float res = 0;

		while (res < 1) {

			time += Time.deltaTime * 4;
			res = time * time;

			if (res > 1) { res = 1; }

			if (curStatusShown == false) {
				convRT.anchoredPosition = new Vector2(0, 0 + res * 200);
				answerWindow.anchoredPosition = new Vector2(0, -200 + res * 200);
			} else {
				convRT.anchoredPosition = new Vector2(0, 200 - res * 200);
				answerWindow.anchoredPosition = new Vector2(0, -res * 200);
			}

			yield return null;
		}

		animRunning = false;
	}

	/// <summary>
	/// Uses the same easing as the answer window, over 160 units instead of 200.
	/// </summary>
	IEnumerator ShowClientEndTextAnim() {
		RectTransform convRT = conversationHolder.GetComponent<RectTransform>();

		float time = 0;
		float res = 0;

		while (res < 1) {

			time += Time.deltaTime * 4;
			res = time * time;

			if (res > 1) { res = 1; }

			convRT.anchoredPosition = new Vector2(0, 0 + res * 160);
			endTextWindow.anchoredPosition = new Vector2(0, -160 + res * 160);

			yield return null;
		}

		animRunning = false;
	}

	/// <summary>
	/// chatN only selects the colour; every text comes from curConversation.
	/// </summary>
	void SetHeader(string chatN) {

		SetChatColor(chatN);

		chatDescription.text = curConversation.conversationDescription;
		chatDescription.color = curConversation.conversationColor;

		chatName.text = curConversation.conversationDisplayName;
		chatName.color = curConversation.conversationColor;

		SetChatStatus();
	}

	void SetChatStatus() {
		// The contact shows ONLINE while it has chat pieces and OFFLINE in red-pink when it has
		// none.
		if (curConversation.chatPieces.Count > 0) {
			personStatus.text = "ONLINE";
			personStatus.color = Color.green;
		} else {
			personStatus.text = "OFFLINE";
			personStatus.color = new Color(1, 0.02f, 0.32f);
		}

		typingtWindow.transform.GetChild(0).GetComponent<Image>().color = curConversation.conversationColor;

		// The scroll reset is skipped while an answer is pending and for Client chats, so a raised
		// answer window or end text keeps its offset.
		if (curConversation.HasConversation() && curConversation.IsNextBubbleAnswer()) {
		} else if (!curConversation.conversationName.StartsWith("Client")) {
			conversationHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		}

		typingtWindow.anchoredPosition = new Vector2(-300, -145);
	}

	void SetChatColor(string chatN) {
		switch (chatN) {
			case "Jaks": chatColor = new Color(0.121f, 0.58f, 0.961f); break;
			case "Wiz Kid": chatColor = new Color(0.68f, 0.492f, 0.148f); break;
			case "Anonymous": chatColor = new Color(127.5F / 255f, 127.5F / 255f, 127.5F / 255f); break;
			case "Jaks Ex-Girlfriend": chatColor = new Color(0.723f, 0.336f, 0.68f); break;
			case "Unknown Contact": chatColor = new Color(90.525F / 255f, 162.435F / 255f, 129.54F / 255f); break;
			default: chatColor = Color.white; break;
		}
	}

	/// <summary>
	/// An empty string returns before the save. Unknown commands are ignored, and prefixes are
	/// tested in order. For example, "GL:word|WN:3" unlocks the glossary entry "word" and then news
	/// article index 2.
	/// </summary>
	public void ProcessParameters(string str, Conversation curConv = null) {

		if (str == string.Empty) {
			return;
		}

		// LoadBubbles passes the conversation it is replaying, so KILLCONV hits that one rather
		// than the open chat.
		if (curConv == null) {
			curConv = curConversation;
		}

		string[] param = str.Split('|');

		foreach (string p in param) {
			if (p.StartsWith("GL:")) {
				AddGlossaryWord(p.Substring(3));
			} else if (p.StartsWith("WN:")) {
				AddNewsArticle(p);
			} else if (p.StartsWith("VPN")) {
				ShowVPN();
			} else if (p.StartsWith("UNLOCK:")) {
				UnlockConversation(p);
			} else if (p.StartsWith("KILLCONV")) {
				KillConversation(curConv);
			} else if (p.StartsWith("P:")) {
				UnlockSubConversation(p);
			} else if (p.StartsWith("NAME:")) {
				SetConversationName(p.Substring(5));
			} else if (p.StartsWith("DESC:")) {
				SetConversationDescription(p.Substring(5));
			} else if (p.StartsWith("THEME:")) {
				SwitchSound(p);
			} else if (p.StartsWith("GLITCH:")) {
				// A non-numeric level throws, which stops the remaining commands and the save.
				SetGlitch(int.Parse(p.Substring(7)));
			} else if (p.StartsWith("RESTART")) {
				RestartDeviceAnimation();
			} else if (p.StartsWith("ENDGAME")) {
				PlayEndGameAnim();
			}
		}

		PlayerPreferences.pp.SaveData();
	}

	void KillConversation(Conversation curConv) {
		curConv.KillConversation();
	}

	/// <summary>
	/// Skipped during replay. It marks the game finished (saved by ProcessParameters afterwards),
	/// stops the chat loop and hands over to uiHandler.
	/// </summary>
	void PlayEndGameAnim() {
		if (loadingConversations == true) { return; }

		PlayerPreferences.pp.gameFinished = true;
		StopChat();
		uiHandler.PlayEndAnimation();
	}

	/// <summary>
	/// Skipped during replay. It stops the chat loop, flags a device reset and shows the opaque
	/// restart curtain before fading it to black.
	/// </summary>
	void RestartDeviceAnimation() {
		if (loadingConversations == true) { return; }

		StopChat();
		PlayerPreferences.pp.resetDevice = true;
		restartImg.GetComponent<CanvasGroup>().alpha = 1f;
		restartImg.gameObject.SetActive(true);

		StartCoroutine(TurnScreenOff());
	}

	/// <summary>
	/// Alpha follows time², reaching 1 after 0.5 s. After a further 2 s the flicker stops and the
	/// "Main" scene reloads.
	/// </summary>
	IEnumerator TurnScreenOff() {
		float time = 0;

		// Set curtain 
		while (time < 1) {
			time += Time.deltaTime*2;
			if (time > 1) { time = 1; }

			restartImg.color = new Color(0, 0, 0, time*time);

			yield return null;
		}

		yield return new WaitForSeconds(2);

		fm.StopAnimation();

		SceneManager.LoadScene("Main");
	}

	/// <summary>
	/// Levels 0–4 are kept and anything else becomes 0. Calls during replay are ignored, so
	/// Initialise applies the saved level afterwards.
	/// </summary>
	public void SetGlitch(int disturbance) {
		if (loadingConversations == true) { return; }

		if (disturbance >= 0 && disturbance <= 4) {
			fm.SetDisturbance(disturbance);
			PlayerPreferences.pp.disturbance = disturbance;
		} else {
			fm.SetDisturbance(0);
			PlayerPreferences.pp.disturbance = 0;
		}

		PlayerPreferences.pp.SaveData();
	}

	/// <summary>
	/// "THEME:2" switches to music track 2; a non-numeric track throws.
	/// </summary>
	void SwitchSound(string str) {
		if (loadingConversations == true) { return; }

		string[] seq = str.Split(':');
		AudioHandler.ah.SwitchMusic(int.Parse(seq[1]));
	}
	
	/// <summary>
	/// str is the text after "DESC:", for example "WIZ:text" for index 1. Only the part up to the
	/// next ':' is used, and the prefix must be one of the six.
	/// </summary>
	void SetConversationDescription(string str) {
		if (loadingConversations == true) { return; }

		string[] seq = str.Split(':');

		int chatIDInt = -1;
		if (seq[0].StartsWith("JAKS")) { chatIDInt = 0;							// .id = 0
		} else if (seq[0].StartsWith("WIZ")) { chatIDInt = 1;					// .id = 1
		} else if (seq[0].StartsWith("ANO")) { chatIDInt = 2;					// .id = 2
		} else if (seq[0].StartsWith("GIRL")) { chatIDInt = 3;					// .id = 3
		} else if (seq[0].StartsWith("UNKN")) { chatIDInt = 4;					// .id = 4
		} else if (seq[0].StartsWith("CLIENT")) { chatIDInt = 5; }				// .id = 5

		Conversation changedConv = GetConversation(chatIDInt);
		changedConv.conversationDescription = seq[1];

		PlayerPreferences.pp.chatDescriptions[chatIDInt] = seq[1];

		if (curConversation == changedConv) {
			chatDescription.text = curConversation.conversationDescription;
		}
	}

	/// <summary>
	/// Works like SetConversationDescription but for the display name, which is also saved to
	/// chatNames.
	/// </summary>
	void SetConversationName(string str) {
		if (loadingConversations == true) { return; }

		string[] seq = str.Split(':');

		int chatIDInt = -1;
		if (seq[0].StartsWith("JAKS")) { chatIDInt = 0;							// .id = 0
		} else if (seq[0].StartsWith("WIZ")) { chatIDInt = 1;					// .id = 1
		} else if (seq[0].StartsWith("ANO")) { chatIDInt = 2;					// .id = 2
		} else if (seq[0].StartsWith("GIRL")) { chatIDInt = 3;					// .id = 3
		} else if (seq[0].StartsWith("UNKN")) { chatIDInt = 4;					// .id = 4
		} else if (seq[0].StartsWith("CLIENT")) { chatIDInt = 5; }				// .id = 5

		Conversation changedConv = GetConversation(chatIDInt);
		changedConv.conversationDisplayName = seq[1];

		PlayerPreferences.pp.chatNames[chatIDInt] = seq[1];

		if (curConversation == changedConv) {
			chatName.text = curConversation.conversationDisplayName;
		}
	}

	/// <summary>
	/// Copies the saved name and description onto all six conversations.
	/// </summary>
	void SetChatNamesAndDescriptions() {
		for (int i = 0; i < 6; i++) {
			Conversation curConv = GetConversation(i);
			curConv.conversationDisplayName = PlayerPreferences.pp.chatNames[i];
			curConv.conversationDescription = PlayerPreferences.pp.chatDescriptions[i];
		}
	}

	/// <summary>
	/// "P:ANO03_B" adds "ANO03_B" with justAdd true, but only if the language data holds that
	/// conversation; this is not gated during replay.
	/// </summary>
	void UnlockSubConversation(string cmd) {
		if (LanguageManager.Instance.ChatConversationExists(cmd.Substring(2))) {
			AddConversation(cmd.Substring(2));
		}
	}

	/// <summary>
	/// cmd has the form UNLOCK:&lt;chat&gt;[:&lt;seconds&gt;]. "UNLOCK:WIZ02:120" is scheduled as a
	/// notification (60 s in fast mode), while "UNLOCK:WIZ02:5" or no delay adds the chat now.
	/// </summary>
	void UnlockConversation(string cmd) {
		if (loadingConversations == true) { return; }

		string[] seq = cmd.Split(':');
		string chatToAdd = seq[1];

		// For "ENDING", both the decision key and the chat to add become the chosen ending.
		if (seq[1] == "ENDING") {
			seq[0] = SelectEndingSequence();
			chatToAdd = seq[0];
		}

		if (seq.Length == 3 && int.Parse(seq[2]) >= 10) {
			AddConversationToNotif(chatToAdd, int.Parse(seq[2]));
		} else {
			AddConversation(chatToAdd, false);
			PlayerPreferences.pp.AddDecision(seq[0], false, true);
		}

		UpdateChatVisibility();
	}

	/// <summary>
	/// Zero successes give endings[0] and two or more give endings[4]. With exactly one, success at
	/// clientSuccess[2], [1] or [0] picks endings[1], [2] or [3]; any other single success falls
	/// through to endings[4].
	/// </summary>
	string SelectEndingSequence() {
		int numOfSuccessfulMissions = GetNumberOfSuccessfulMissions();

		switch (numOfSuccessfulMissions) {
			case 0: return endings[0];
			case 1: {
				if (PlayerPreferences.pp.clientSuccess[2]) { return endings[1]; }
				if (PlayerPreferences.pp.clientSuccess[1]) { return endings[2]; }
				if (PlayerPreferences.pp.clientSuccess[0]) { return endings[3]; }	}
				break;
		}

		return endings[4];
	}

	int GetNumberOfSuccessfulMissions() {
		return PlayerPreferences.pp.clientSuccess.Where(a => a == true).Count();
	}

	void AddGlossaryWord(string wordToAdd) {
		ShowGlossaryWord(wordToAdd);
		ShowNotif(wordToAdd + " " + LanguageManager.Instance.GetText("GAME_CHAT_GLOSARY_ADD"));
	}

	/// <summary>
	/// "WN:3" opens article 3 at once, and "WN:3:600" schedules it 600 s later.
	/// </summary>
	void AddNewsArticle(string cmd) {
		if (loadingConversations == true) { return; }

		string[] cmdArray = cmd.Split(':');

		if (cmdArray.Length > 2) { // delayed
			AddNewsArticleDelayed(cmdArray[1], cmdArray[2]);
		} else {
			AddNewsArticleImed(cmdArray[1]);
		}
	}

	/// <summary>
	/// Takes the first run of digits, so "WN5" or "5" gives 5 and opens article index 4. A string
	/// with no digits makes int.Parse throw.
	/// </summary>
	void AddNewsArticleImed(string cmd) {
		string value = Regex.Match(cmd, @"\d+").Value;
		int numberOfArticle = int.Parse(value);

		ShowNews(numberOfArticle);
	}

	/// <summary>
	/// Fast mode caps the delay at 30 s. notifID is one more than the last queued entry's, or 0
	/// when the queue is empty. The entry is saved by ProcessParameters and picked up by
	/// CheckNotifications.
	/// </summary>
	void AddNewsArticleDelayed(string cmd, string time) {
		int seconds;
		seconds = int.Parse(time);

		if (PlayerPreferences.pp.fastMode && seconds > 30) { seconds = 30; }

		int id = 0;
		if (PlayerPreferences.pp.wnUnlocks.Count > 0) {
			id = PlayerPreferences.pp.wnUnlocks[PlayerPreferences.pp.wnUnlocks.Count - 1].notifID + 1;
		}

		PlayerPreferences.pp.wnUnlocks.Add(
			new WNUnlock() {
				id = cmd, notifID = id, time = DateTime.Now.AddSeconds(seconds)
			}
		);
	}

	void ShowVPN() {
		ShowNotif(LanguageManager.Instance.GetText("GAME_CHAT_VPN_ADD"));
		cyberGobler.SetActive(true);
	}

	void ShowGlossaryWord(string str) {
		glossaryController.TurnWordOn(str);
	}

	/// <summary>
	/// Article numbers are 1-based, and the controller receives a 0-based index.
	/// </summary>
	void ShowNews(int number) {
		newsController.TurnArticleOn(number - 1);
	}

	/// <summary>
	/// The flag is raised around the whole replay so the gated commands do not fire again.
	/// </summary>
	void LoadConversations() {
		loadingConversations = true;

		ProcessUnlocks(conversations[0], PlayerPreferences.pp.convJaks);
		ProcessUnlocks(conversations[1], PlayerPreferences.pp.convWizkid);
		ProcessUnlocks(conversations[2], PlayerPreferences.pp.convAnonymous);
		ProcessUnlocks(conversations[3], PlayerPreferences.pp.convGirlfirend);
		ProcessUnlocks(conversations[4], PlayerPreferences.pp.convUnknown);
		ProcessUnlocks(conversations[5], PlayerPreferences.pp.convClient);

		UpdateChatVisibility();

		loadingConversations = false;
	}

	void ProcessUnlocks(Conversation curConv, List<Talks> savedConv) {
		foreach (Talks curSavedAnswers in savedConv) {
			LoadBubbles(curConv, curSavedAnswers);
		}
	}

	/// <summary>
	/// Replays one saved talk: each answer point takes the next saved choice, and once the saved
	/// answers run out, bubblesShown more bubbles are spawned and the replay stops. For example,
	/// answers [true, false] with bubblesShown 2 pick 1, then 2, then spawn two bubbles.
	/// </summary>
	void LoadBubbles(Conversation curConv, Talks curSavedAnswers) {
		curConv.AddConversation(curSavedAnswers.id, false);
		int savedAnswerCounter = 0;

		// The loop also ends early if the conversation runs out before the saved answers are used
		// up.
		while (curConv.HasConversation()) {
			if (savedAnswerCounter >= curSavedAnswers.answers.Count) {
				// Show rest of bubbles
				for (int i = 0; i < curSavedAnswers.bubblesShown; i++) {
					curConv.SpawnNextBubble();
					ProcessParameters(curConv.GetParameters(), curConv);
				}

				break;
			}

			if (curConv.IsNextBubbleAnswer()) {
				curConv.ChosenAnswer(curSavedAnswers.answers[savedAnswerCounter] ? 1 : 2);
				savedAnswerCounter++;
			} else {
				curConv.SpawnNextBubble();
			}
			ProcessParameters(curConv.GetParameters(), curConv);
		}
	}

	/// <summary>
	/// Applies the fixed colours and sprites, then the saved names and descriptions, with this
	/// handler passed in.
	/// </summary>
	void SetupAllConversations() {
		conversations[0].SetupConversation("Jaks", new Color(0.121f, 0.58f, 0.961f),
			"ONLINE", bubbleAnswer, bubbleMine, this, PlayerPreferences.pp.chatNames[0], PlayerPreferences.pp.chatDescriptions[0]);		// Jaks
		conversations[1].SetupConversation("Wiz Kid", new Color(0.68f, 0.492f, 0.148f),
			"ONLINE", bubbleAnswer, bubbleMine, this, PlayerPreferences.pp.chatNames[1], PlayerPreferences.pp.chatDescriptions[1]);				// Wiz Kid
		conversations[2].SetupConversation("Léon", new Color(0.475f, 0.469f, 0.668f),
			"ONLINE", bubbleAnswer, bubbleMine, this, PlayerPreferences.pp.chatNames[2], PlayerPreferences.pp.chatDescriptions[2]);				// Anonymous
		conversations[3].SetupConversation("Jaks Ex-Girlfriend", new Color(0.723f, 0.336f, 0.68f),
			"ONLINE", bubbleAnswer, bubbleMine, this, PlayerPreferences.pp.chatNames[3], PlayerPreferences.pp.chatDescriptions[3]);				// Girlfriend
		conversations[4].SetupConversation("Unknown Contact", new Color(90.525F / 255f, 162.435F / 255f, 129.54F / 255f),
			"ONLINE", bubbleAnswer, bubbleMine, this, PlayerPreferences.pp.chatNames[4], PlayerPreferences.pp.chatDescriptions[4]);				// Unknown Contact
		conversations[5].SetupConversation("Client", new Color(0.5f, 0.5f, 0.5f),
			"ONLINE", bubbleAnswer, bubbleMine, this, PlayerPreferences.pp.chatNames[5], PlayerPreferences.pp.chatDescriptions[5]);				// Client
	}

	/// <summary>
	/// Runs every second. Walking backwards keeps RemoveAt from skipping entries. An unlock due in
	/// under 5 s, or already overdue, is delivered now, its system notification is cancelled and
	/// the data is saved.
	/// </summary>
	void CheckNotifications() {
		DateTime time = DateTime.Now;

		for (int i = PlayerPreferences.pp.chatUnlocks.Count - 1; i >= 0; i--) {
			TimeSpan ts = PlayerPreferences.pp.chatUnlocks[i].time - time;

			if (ts.TotalSeconds < 5) {
				AddNewConversationText(PlayerPreferences.pp.chatUnlocks[i].id);
				AddConversation(PlayerPreferences.pp.chatUnlocks[i].id, false, true);

				int idToCancel = PlayerPreferences.pp.chatUnlocks[i].notifID;

				PlayerPreferences.pp.chatUnlocks.RemoveAt(i);
				notificationHandler.CancelNotification(idToCancel);
				PlayerPreferences.pp.SaveData();

				AudioHandler.ah.PlaySound(E_SoundType.firstMessage);
				UpdateChatVisibility();
			}
		}

		// A due news entry stores only the article id, which AddNewsArticleImed parses.
		for (int i = PlayerPreferences.pp.wnUnlocks.Count - 1; i >= 0; i--) {
			TimeSpan ts = PlayerPreferences.pp.wnUnlocks[i].time - time;

			if (ts.TotalSeconds < 5) {
				AddNewsArticleImed(PlayerPreferences.pp.wnUnlocks[i].id);
				PlayerPreferences.pp.wnUnlocks.RemoveAt(i);
				PlayerPreferences.pp.SaveData();
			}
		}
	}

	/// <summary>
	/// Does nothing when notifications are disabled; fast mode caps the delay at 60 s.
	/// </summary>
	void AddConversationToNotif(string convName, int time) {
		if (PlayerPreferences.pp.notificationsDisabled == false) {

			if (PlayerPreferences.pp.fastMode && time > 60) { time = 60; }

			notificationHandler.AddNotificationForConversation(convName, time, GetRealConversationName(convName));
		}
	}

	public void CancelAllNotifications() {
		notificationHandler.CancelAllNotifications();
	}

	/// <summary>
	/// Registers a notification again for every pending chat unlock.
	/// </summary>
	public void AddAllNotifications() {
		foreach (ChatUnlock chatUnlock in PlayerPreferences.pp.chatUnlocks) {
			notificationHandler.AddNotificationForConversation(chatUnlock, GetRealConversationName(chatUnlock.id));
		}
	}

	/// <summary>
	/// Uses a 3-character prefix, so convID must be at least 3 characters long. It returns an empty
	/// string when the prefix is unknown or the display name has fewer than 2 characters.
	/// </summary>
	string GetRealConversationName(string convID) {
		// For example, "CLIENT02" gives "CLI" and returns "from " plus the Client display name.
		string chatIDStr = convID.Substring(0, 3);
		string conversationName = string.Empty;

		switch (chatIDStr) {
			case "JAK": if (conversations[0].conversationDisplayName.Length > 1) { conversationName = "from " + conversations[0].conversationDisplayName; } break;
			case "WIZ": if (conversations[1].conversationDisplayName.Length > 1) { conversationName = "from " + conversations[1].conversationDisplayName; } break;
			case "ANO": if (conversations[2].conversationDisplayName.Length > 1) { conversationName = "from " + conversations[2].conversationDisplayName; } break;
			case "CLI": if (conversations[5].conversationDisplayName.Length > 1) { conversationName = "from " + conversations[5].conversationDisplayName; } break;
			case "GIR": if (conversations[3].conversationDisplayName.Length > 1) { conversationName = "from " + conversations[3].conversationDisplayName; } break;
			case "UNK": if (conversations[4].conversationDisplayName.Length > 1) { conversationName = "from " + conversations[4].conversationDisplayName; } break;
		}

		return conversationName;
	}
}
