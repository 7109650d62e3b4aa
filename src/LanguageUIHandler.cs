/*
 * Applies the chosen language with the saved gender, stores and saves that choice, then reloads
 * the Main scene so the texts rebuild.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class LanguageUIHandler : MonoBehaviour {
	public void ChangeLanguage(int languageID){
		LanguageManager.Instance.SetLanguage (languageID, PlayerPreferences.pp.selectedGender);
		PlayerPreferences.pp.languageSelected = languageID;
		PlayerPreferences.pp.SaveData ();
		SceneManager.LoadScene ("Main");
	}
}
