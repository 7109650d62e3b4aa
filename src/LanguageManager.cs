/*
 * LanguageManager is a persistent singleton that parses XML TextAssets into one Language object
 * holding UI key/value strings plus gender-specific glossary, world news and chat scripts.
 * SetLanguage rebuilds curLanguage by first calling LoadGeneralLanguage, which replaces the
 * object, and then LoadChatLanguage, which appends into it; swapping that order would throw the
 * chat data away. The getters then read curLanguage by key, id or index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;
using System.Collections.Generic;
using System;

public class LanguageManager : MonoBehaviour {

    public int currentLanguageID;
    /// <summary>
    /// Holds the first LanguageManager to run Awake; Instance returns it to callers.
    /// </summary>
    private static LanguageManager instance;

	[SerializeField]
	public List<TextAsset> languageFiles = new List<TextAsset>();
	public List<TextAsset> languageChats = new List<TextAsset>();

	public Language curLanguage = new Language();

    public static LanguageManager Instance{

        get { return instance; }
    }

    private void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its own GameObject,
        // so one manager serves every scene.
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }

        // Loads language 0 with the MALE chat file at startup, because SetLanguage chooses FEMALE
        // only for gender 1.
        SetLanguage(0,0);
    }

	private void LoadGeneralLanguage(){
		// Starts from an empty Language, so if no file's ID matches, GetText returns "Undefined"
		// for every key and the chat lists start empty.
		curLanguage = new Language ();
        
		foreach (TextAsset languageFile  in languageFiles) {
			
			XDocument languageXML = XDocument.Parse (languageFile.text);

			Language tmpLang = new Language ();
			// The root must be a Language element with ID and LANG attributes; if either is
			// missing, or ID is not an integer, this throws.
			tmpLang.languageID = int.Parse (languageXML.Element ("Language").Attribute ("ID").Value);
			tmpLang.languageString = languageXML.Element ("Language").Attribute ("LANG").Value;

			if (tmpLang.languageID != currentLanguageID) {
				continue;
			}

			// Each child element becomes one pair, so <X key="a">Hi</X> gives key "a" and value
			// "Hi"; duplicate keys are all kept, and GetText returns the first.
			foreach (XElement textKeyValue in languageXML.Element ("Language").Elements ()) {
				TextKeyValue tv = new TextKeyValue ();
				tv.key = textKeyValue.Attribute ("key").Value;
				tv.value = textKeyValue.Value;

				tmpLang.textKeyValueList.Add (tv);

			}

			curLanguage = tmpLang;

			// Only the first file whose ID matches is used.
			break;
		}
	}

	/// <summary>
	/// Picks the chat file whose root ID equals currentLanguageID and whose GENDER attribute equals
	/// gender, then appends its glossary, news and chats to curLanguage without clearing it first.
	/// </summary>
	private void LoadChatLanguage(string gender){
        
		foreach (TextAsset languageChat  in languageChats) {
			
			XDocument languageXML = XDocument.Parse (languageChat.text);

			Language tmpLang = new Language ();
			tmpLang.languageID = int.Parse(languageXML.Element ("BreacherStories").Attribute ("ID").Value);
			tmpLang.languageString = languageXML.Element ("BreacherStories").Attribute ("GENDER").Value;

			if (currentLanguageID != tmpLang.languageID || !gender.Equals(tmpLang.languageString)) {
				continue;
			}

			foreach (XElement glossaryItem in languageXML.Element ("BreacherStories").Element ("Glossary").Elements ()) {
				int id;
				// TryParse leaves id at 0 when the attribute text is not an integer, but a missing
				// attribute still throws before this point.
				int.TryParse (glossaryItem.Attribute ("id").Value, out id);

				string word = glossaryItem.Element ("word").Value;
				string pos = glossaryItem.Element ("partOfSpeech").Value;
				string exp = glossaryItem.Element ("explanation").Value;

				curLanguage.glossary.Add (new Glossary () {
					id = id,
					word = word,
					partOfSpeech = pos,
					explanation = exp
				});


			}

			foreach (XElement worldNewsItem in languageXML.Element ("BreacherStories").Element ("WorldNews").Elements ()) {
				int id;
				int.TryParse (worldNewsItem.Attribute ("id").Value, out id);

				string title = worldNewsItem.Element ("title").Value;
				string content = worldNewsItem.Element ("content").Value;

				curLanguage.worldNews.Add (new WorldNews () {
					id = id,
					title = title,
					content = content
				});


			}

			foreach (XElement textChatItem in languageXML.Element ("BreacherStories").Element ("Chats").Elements ()) {
				
				string chatId = textChatItem.Attribute ("id").Value;

				Chat c = new Chat();
				c.id = chatId;

				// Every child of a chat element is read as a bubble that needs answer and points
				// attributes and a text child; points stays a string.
				foreach (XElement bubble in textChatItem.Elements ()) {
					int answer;
					int.TryParse (bubble.Attribute ("answer").Value, out answer);

					string points = bubble.Attribute ("points").Value;
					string text = bubble.Element ("text").Value;

					c.bubbles.Add (new Bubble () {
						answer = answer,
						points = points,
						text = text
					});



				}

				curLanguage.chats.Add (c);
			} 


			break;
		}
	}

	/// <summary>
	/// Linear search by exact key, returning the literal "Undefined" when nothing matches.
	/// </summary>
	public string GetText(string key){

		foreach (TextKeyValue tkv in curLanguage.textKeyValueList) {
			if (tkv.key == key) {
				return tkv.value;
			}
		}

		return "Undefined";
	}

	public bool ChatConversationExists(string id){
		foreach (Chat c in curLanguage.chats) {
			if (c.id == id) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null for an unknown id, so callers can check ChatConversationExists first.
	/// </summary>
	public Chat GetChatConversation(string id){
		foreach (Chat c in curLanguage.chats) {
			if (c.id == id) {
				return c;
			}
		}
		return null;
	}

	public int GetGlossaryLength(){

		return curLanguage.glossary.Count;
	}

	public int GetNewsLength(){

		return curLanguage.worldNews.Count;

	}

	/// <summary>
	/// The index must lie in 0 to GetNewsLength() - 1, otherwise the List indexer throws
	/// ArgumentOutOfRangeException; GetGlossaryItem follows the same rule with GetGlossaryLength.
	/// </summary>
	public WorldNews GetNewsItem(int index){

		return curLanguage.worldNews [index];
	}

	public Glossary GetGlossaryItem(int index){

		return curLanguage.glossary[index];
	}

    public int GetLanguage(){
        return currentLanguageID;
    }

    public void SetLanguage(int lang, int gender)
    {
        currentLanguageID = lang;

		LoadGeneralLanguage ();

		// Only 1 selects FEMALE; 0, the unset value -1 and any other number all load MALE.
		if (gender == 1) {
			LoadChatLanguage ("FEMALE");
		} else {
			LoadChatLanguage ("MALE");
		}
    }

	/// <summary>
	/// Writes only PlayerPreferences.pp.languageSelected and neither reloads text nor saves. French
	/// maps to 1, the other listed languages map to 0, and any system language not listed leaves
	/// the stored value as it was.
	/// </summary>
	public void CheckAndSetDefaultLanguage(SystemLanguage systemLanguage){
		switch (systemLanguage) {
		case SystemLanguage.English:
			PlayerPreferences.pp.languageSelected = 0;
			break;
		case SystemLanguage.Czech:
			PlayerPreferences.pp.languageSelected = 0;
			break;
		case SystemLanguage.French:
			PlayerPreferences.pp.languageSelected = 1;
			break;
		case SystemLanguage.German:
			PlayerPreferences.pp.languageSelected = 0;
			break;
		case SystemLanguage.Spanish:
			PlayerPreferences.pp.languageSelected = 0;
			break;
		}
	}

}

/// <summary>
/// One loaded language: its ID and LANG or GENDER string, the UI strings, and the chat-file content
/// appended by LoadChatLanguage.
/// </summary>
[System.Serializable]
public class Language{

	public string languageString;
	public int languageID;

    public List<TextKeyValue> textKeyValueList = new List<TextKeyValue>();

    public List<Glossary> glossary = new List<Glossary> ();
    public List<WorldNews> worldNews = new List<WorldNews> ();
	public List<Chat> chats = new List<Chat>();
}

[System.Serializable]
public class TextKeyValue{

    public string key;
    public string value;

}
