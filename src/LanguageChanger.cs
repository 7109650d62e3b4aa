/*
 * Refreshes each listed LocalizationUIText so its label shows the currently loaded language's
 * string.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageChanger : MonoBehaviour {

	public List<LocalizationUIText> texts;

	public void ChangeLanguageOnTexts(){

		foreach (LocalizationUIText luit in texts) {
			luit.ChangeText();
		}


	}

}
