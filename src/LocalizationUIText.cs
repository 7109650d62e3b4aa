/*
 * Fills the attached Text with the current language's string for key, at Start and on every later
 * ChangeText call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizationUIText : MonoBehaviour {
    public string key;

    // Use this for initialization
    void Start () {
        ChangeText();
	}
	
	public void ChangeText () {
        Text theText = GetComponent<Text>();
        theText.text = LanguageManager.Instance.GetText(key);
	}
}
