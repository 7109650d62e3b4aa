/*
 * PlayerPreferences is a persistent singleton that holds player progress: gender, language,
 * per-character conversation histories, unlocks and settings. Awake sets defaults, then LoadData
 * overwrites them from a binary save file, or from a save found under the demo's data path, and
 * SetVisibleChats works out which of six chat threads are shown. AddDecision and AddBubble route
 * by id prefix to one of six Talks lists. SaveData copies every persisted field into a PlayerData
 * object and writes it with BinaryFormatter. ResetData clears progress, cancels scheduled
 * notifications, saves, and reloads the Main scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using System.Linq;

public class PlayerPreferences : MonoBehaviour {

	/// <summary>
	/// The single live instance, assigned in Awake and read by other scripts.
	/// </summary>
	public static PlayerPreferences pp;

	public bool isNotFirstTimePlayed = false;

	public bool genderSelected = false;
	public int selectedGender;
	public int languageSelected;// 0 => English, 1 => French;
	/// <summary>
	/// Starts as a one-element list holding 0, both in Awake and in ResetData.
	/// </summary>
	public List<int> numOfNewsArticlesUnlocked;


	public bool[] glossaryWordUnlocked;

	/// <summary>
	/// Indexed 0 to 5 in the thread order listed below; it must already hold at least six entries,
	/// because SetVisibleChats writes those indexes directly.
	/// </summary>
	public bool[] chatVisible;

	/// <summary>
	/// Always 25 entries when created here and in ResetData; a loaded save replaces the array with
	/// whatever length was stored.
	/// </summary>
	public bool[] discarted = new bool[25];

	public bool[] clientSuccess;
	
	// 0 - Jaks
	// 1 - Wizkid
	// 2 - Anonymous
	// 3 - Girlfriend
	// 4 - Unknown
	// 5 - Client
	public List<Talks> convJaks;
	public List<Talks> convWizkid;
	public List<Talks> convAnonymous;
	public List<Talks> convGirlfirend;
	public List<Talks> convUnknown;
	public List<Talks> convClient;

	public bool soundMusic = true;
	public bool soundFX = true;

	public List<ChatUnlock> chatUnlocks;
	public List<WNUnlock> wnUnlocks;

	public int currenTrack;


	public int disturbance; 

	/// <summary>
	/// One slot per chat thread, so six entries, initialised to empty strings.
	/// </summary>
	public List<string> chatNames;
	public List<string> chatDescriptions;

	public bool gameFinished; //when user finishes the game
	public bool fastMode; // fast text

	public bool notRateGame; //default => user is eligible to rate the game


	public bool notificationsDisabled = false;

	public int curProgress = 0;

	public bool freeVersionFinished;

	/// <summary>
	/// resetDevice and ratingPanelShown are never written by SaveData, so they start false on every
	/// launch.
	/// </summary>
	public bool resetDevice = false;

	public bool ratingPanelShown = false;


	/// <summary>
	/// The defaults apply only when no save file is found; otherwise UpdateData overwrites every
	/// persisted field, replacing these lists with the stored ones.
	/// </summary>
	private void Awake(){

		notificationsDisabled = false;

		resetDevice = false;
		genderSelected = false;
		gameFinished = false;
		fastMode = false;
		notRateGame = false;
		ratingPanelShown = false;
		freeVersionFinished = false;
	

		// -1 means no gender chosen yet; LanguageManager.SetLanguage treats it as male.
		selectedGender = -1;
		curProgress = 0;
		numOfNewsArticlesUnlocked = new List<int>();
		numOfNewsArticlesUnlocked.Add(0);

		convJaks = new List<Talks>();
		convWizkid = new List<Talks>();
		convAnonymous = new List<Talks>();
		convGirlfirend = new List<Talks>();
		convUnknown = new List<Talks>();
		convClient = new List<Talks>();

		chatUnlocks = new List<ChatUnlock>();

		chatNames = new List<string>();
		chatDescriptions = new List<string>();
		// Six slots, matching the six conversation lists.
		for (int i = 0; i < 6; i++) {
			chatDescriptions.Add(string.Empty);
			chatNames.Add(string.Empty);
		}


		if(pp == null) {
			DontDestroyOnLoad(gameObject);
			pp = this;
		} else if (pp != this) {
			Destroy(gameObject);
		}

		// Load runs before SetVisibleChats so that visibility reflects the loaded conversation
		// lists rather than the empty defaults.
		LoadData();
		SetVisibleChats ();
	}

	/// <summary>
	/// Marks thread i visible when its conversation list is non-empty, e.g. one entry in convWizkid
	/// sets chatVisible[1] to true.
	/// </summary>
	public void SetVisibleChats(){

		if (convJaks.Count > 0) {
			chatVisible[0] = true;
		} else {
			chatVisible[0] = false;
		}

		if (convWizkid.Count > 0) {
			chatVisible[1] = true;
		} else {
			chatVisible[1] = false;
		}

		if (convAnonymous.Count > 0) {
			chatVisible[2] = true;
		} else {
			chatVisible[2] = false;
		}

		if (convGirlfirend.Count > 0) {
			chatVisible[3] = true;
		} else {
			chatVisible[3] = false;
		}

		if (convUnknown.Count > 0) {
			chatVisible[4] = true;
		} else {
			chatVisible[4] = false;
		}

		if (convClient.Count > 0) {
			chatVisible[5] = true;
		} else {
			chatVisible[5] = false;
		}
	}

	/// <summary>
	/// Routes by id prefix, checked in order, and ignores ids matching none of them. With newConv
	/// the conversation is registered with no answer; otherwise val is appended as an answer.
	/// Nothing is saved here, so the change is persisted only by the next SaveData call.
	/// </summary>
	public void AddDecision(string convName, bool val, bool newConv){

		if (convName.StartsWith ("JAKS")) {
			if (newConv) {
				AddConversation (convJaks, convName);
			} else {
				AddDecisionToList (convJaks, val, convName);
			}
		} else if(convName.StartsWith("WIZ")) {
			if (newConv) {
				AddConversation (convWizkid, convName);
			} else {
				AddDecisionToList (convWizkid, val, convName);
			}
		} else if(convName.StartsWith("ANO")) {
			if (newConv) {
				AddConversation (convAnonymous, convName);
			} else {
				AddDecisionToList (convAnonymous, val, convName);
			}
		} else if(convName.StartsWith("GIRL")) {
			if (newConv) {
				AddConversation (convGirlfirend, convName);
			} else {
				AddDecisionToList (convGirlfirend, val, convName);
			}
		} else if(convName.StartsWith("UNKN")) {
			if (newConv) {
				AddConversation (convUnknown, convName);
			} else {
				AddDecisionToList (convUnknown, val, convName);
			}
		} else if(convName.StartsWith("CLIENT")) {
			if (newConv) {
				AddConversation (convClient, convName);
			} else {
				AddDecisionToList (convClient, val, convName);
			}
		}

	}

	/// <summary>
	/// reset sets the thread's bubble count to 0, otherwise it adds one; ids with an unknown prefix
	/// are ignored.
	/// </summary>
	public void AddBubble(string convName, bool reset){

		if (convName.StartsWith ("JAKS")) {
			AddBubbleCount (convJaks, reset, convName);
		} else if(convName.StartsWith("WIZ")) {
			AddBubbleCount (convWizkid, reset, convName);
		} else if(convName.StartsWith("ANO")) {
			AddBubbleCount (convAnonymous, reset, convName);
		} else if(convName.StartsWith("GIRL")) {
			AddBubbleCount (convGirlfirend, reset,convName);
		} else if(convName.StartsWith("UNKN")) {
			AddBubbleCount (convUnknown, reset,convName);
		}else if(convName.StartsWith("CLIENT")) {
			AddBubbleCount (convClient, reset,convName);
		}

	}

	/// <summary>
	/// chatVisible is not updated here; it changes only when SetVisibleChats runs again.
	/// </summary>
	public void RemoveClientConv(){
		convClient = new List<Talks> ();
		SaveData ();
	}

	/// <summary>
	/// Searches from the end for the id; if none is found it creates the Talks entry and counts the
	/// first bubble, so a first call for a new id leaves bubblesShown at 1. Every path saves.
	/// </summary>
	public void AddBubbleCount(List<Talks> list, bool reset, string id){
		for (int i = list.Count - 1; i >= 0; i--) {
			if (list [i].id == id) {
				if (reset) {
					list [i].bubblesShown = 0;
				} else {
					list [i].bubblesShown++;
				}
				SaveData ();
				return;
			}
		}

		AddConversation (list, id);
		list [list.Count - 1].bubblesShown++;
		SaveData ();
	}

	/// <summary>
	/// Duplicate ids are ignored; a new entry starts with an empty answers list and bubblesShown 0.
	/// </summary>
	public void AddConversation(List<Talks> list, string id){
		for (int i = 0; i < list.Count; i++) {
			if (list [i].id == id) {
				return;
			}
		}
		list.Add (new Talks (id));
	}

	/// <summary>
	/// When no entry has this id, a new Talks is created with decision as its first answer.
	/// </summary>
	public void AddDecisionToList(List<Talks> list, bool decision, string id){
		for (int i = list.Count - 1; i >= 0; i--) {
			if (list [i].id == id) {
				list [i].answers.Add(decision);
				return;
			}
		}
		list.Add (new Talks (id, decision));
	}


	/// <summary>
	/// File.Create truncates any existing save, so each call writes a full snapshot of the fields
	/// copied below.
	/// </summary>
	public void SaveData(){
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/breacherstories.dat");

		PlayerData data = new PlayerData ();

		data.isNotFirstTimePlayed = isNotFirstTimePlayed;

		data.genderSelected = genderSelected;
		data.selectedGender = selectedGender;
		data.convJaks = convJaks;
		data.convWizkid = convWizkid;
		data.convAnonymous = convAnonymous;
		data.convGirlfirend = convGirlfirend;
		data.convUnknown = convUnknown;
		data.convClient = convClient;
		data.chatUnlocks = chatUnlocks;
		data.wnUnlocks = wnUnlocks;
		data.discarted = discarted;
		data.numOfNewsArticlesUnlocked = numOfNewsArticlesUnlocked;

		data.soundMusic = soundMusic;
		data.soundFX = soundFX;
		data.currenTrack = currenTrack;

		data.disturbance = disturbance;
		data.chatNames = chatNames;
		data.chatDescriptions = chatDescriptions;
		data.gameFinished = gameFinished;
		data.fastMode = fastMode;
		data.notRateGame = notRateGame;

		data.notificationsDisabled = notificationsDisabled;
		data.curProgress = curProgress;

		data.languageSelected = languageSelected;

		data.freeVersionFinished = freeVersionFinished;

		bf.Serialize (file, data);
		file.Close ();

	}

	/// <summary>
	/// Reads the game's own save if it exists; otherwise it looks for the demo's save and, when
	/// found, imports it and writes it to the game's own path, so later launches take the first
	/// branch.
	/// </summary>
	public void LoadData(){

		if (File.Exists (Application.persistentDataPath + "/breacherstories.dat")) {
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Open (Application.persistentDataPath + "/breacherstories.dat", FileMode.Open);
			PlayerData data = (PlayerData)bf.Deserialize (file);
			file.Close ();

			UpdateData (data);

		} else {

			/*Check for previous saves from demo*/
			string baseDir = Application.persistentDataPath;

			// If the path does not contain the replaced segment, Replace returns it unchanged, so
			// demoSavePath equals the main path already found missing and nothing is imported.
			baseDir = baseDir.Replace ("com.Dalretix.BreacherStory1", "com.Dalretix.BreacherStory1Demo");

			string demoSavePath = baseDir + "/breacherstories.dat";



			if (File.Exists (demoSavePath)) {
				BinaryFormatter bf = new BinaryFormatter ();
				FileStream file = File.Open (baseDir + "/breacherstories.dat", FileMode.Open, FileAccess.Read);
				PlayerData data = (PlayerData)bf.Deserialize (file);
				file.Close ();

				UpdateData (data);
				// Cleared after the import, so a rating opt-out stored in the demo save is not
				// carried over.
				notRateGame = false;
				SaveData ();
			}

		}


	}

	/// <summary>
	/// Assigns the stored references directly, so the loaded lists replace the default ones created
	/// in Awake.
	/// </summary>
	private void UpdateData(PlayerData data){
		isNotFirstTimePlayed = data.isNotFirstTimePlayed;
		genderSelected = data.genderSelected;
		selectedGender = data.selectedGender;
		convJaks = data.convJaks;
		convWizkid = data.convWizkid;
		convAnonymous = data.convAnonymous;
		convGirlfirend = data.convGirlfirend;
		convUnknown = data.convUnknown;
		convClient = data.convClient;
		chatUnlocks = data.chatUnlocks;
		wnUnlocks = data.wnUnlocks;
		discarted = data.discarted;
		numOfNewsArticlesUnlocked = data.numOfNewsArticlesUnlocked;

		soundMusic = data.soundMusic;
		soundFX = data.soundFX;
		currenTrack = data.currenTrack;

		disturbance = data.disturbance;
		chatNames = data.chatNames;
		chatDescriptions = data.chatDescriptions;
		gameFinished = data.gameFinished;
		fastMode = data.fastMode;
		notRateGame = data.notRateGame;

		notificationsDisabled = data.notificationsDisabled;
		curProgress = data.curProgress;

		languageSelected = data.languageSelected;

		freeVersionFinished = data.freeVersionFinished;
	}

	/// <summary>
	/// Clears story progress but keeps settings and flags such as sound, fastMode, language,
	/// notificationsDisabled, currenTrack, gameFinished and isNotFirstTimePlayed.
	/// </summary>
	public void ResetData(){
		
		resetDevice = false;
		numOfNewsArticlesUnlocked = new List<int>();
		numOfNewsArticlesUnlocked.Add(0);
	
		genderSelected = false;
		selectedGender = -1;
		curProgress = 0;

		freeVersionFinished = false;

		convJaks = new List<Talks>();
		convWizkid= new List<Talks>();
		convAnonymous= new List<Talks>();
		convGirlfirend= new List<Talks>();
		convUnknown= new List<Talks>();
		convClient= new List<Talks>();

		// Notifications must be cancelled before chatUnlocks is replaced, because their notifIDs
		// are stored only in that list.
		foreach (ChatUnlock cu in chatUnlocks) {
			LocalNotification.CancelNotification (cu.notifID);
		}

		chatUnlocks = new List<ChatUnlock> ();
		wnUnlocks = new List<WNUnlock> ();
		discarted = new bool[25];

		chatNames = new List<string> ();
		chatDescriptions = new List<string> ();
		for (int i = 0; i < 6; i++) {
			chatDescriptions.Add(string.Empty);
			chatNames.Add(string.Empty);
		}
		disturbance = 0;


		// Saves and refreshes visibility before the Main scene loads, so the new scene reads the
		// cleared state.
		SaveData ();

		SetVisibleChats ();

		UnityEngine.SceneManagement.SceneManager.LoadScene("Main");

		AudioHandler.ah.SwitchMusic (0);



	}

}

/// <summary>
/// One conversation thread: its id, the player's answers in order, and how many bubbles have been
/// shown.
/// </summary>
[System.Serializable]
public class Talks{
	public string id;
	public List<bool> answers;
	public int bubblesShown;

	public Talks(string id){
		this.id = id;
		answers = new List<bool>();
	}
	public Talks(string id, bool decision){
		this.id = id;
		answers = new List<bool>();
		answers.Add (decision);
	}
}

/// <summary>
/// Pending chat unlock; ResetData passes notifID to LocalNotification.CancelNotification.
/// </summary>
[System.Serializable]
public class ChatUnlock{

	public int notifID;
	public string id;
	public System.DateTime time;
}

[System.Serializable]
public class WNUnlock{

	public int notifID;
	public string id;
	public System.DateTime time;
}

public class Types{
	public Types(){
	}
}
