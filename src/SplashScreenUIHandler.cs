using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashScreenUIHandler : MonoBehaviour
{
    // Gets canvasGroup and Texts
    public CanvasGroup cg;
    public Text text1, text2, text3, text4, text5;
    

    // Start is called before the first frame update
    void Start()
    {
        // Starts fully transparent so the fade-in begins from nothing.
        cg.alpha = 0f;

        // Runs only on the first launch. The device language is stored once and the flag is saved,
        // so later launches keep the stored choice.
        if(!PlayerPreferences.pp.isNotFirstTimePlayed) // If game has not been played before...
        {
            LanguageManager.Instance.CheckAndSetDefaultLanguage(Application.systemLanguage); // Set device language as selected
            PlayerPreferences.pp.isNotFirstTimePlayed = true; // Mark the game as played
            PlayerPreferences.pp.SaveData(); // Save data to PlayerPrefs
        }

        // Applied on every launch and must run before the ChangeText calls so they pick up this
        // language.
        LanguageManager.Instance.SetLanguage(PlayerPreferences.pp.languageSelected, PlayerPreferences.pp.selectedGender);

        // Change text languages in text objects
        text1.GetComponent<LocalizationUIText>().ChangeText();
        text2.GetComponent<LocalizationUIText>().ChangeText();
        text3.GetComponent<LocalizationUIText>().ChangeText();
        text4.GetComponent<LocalizationUIText>().ChangeText();
        text5.GetComponent<LocalizationUIText>().ChangeText();

        // Start AnimCoroutine
        StartCoroutine(LogoAnim());
    }

    IEnumerator LogoAnim()
    {
        yield return new WaitForSeconds(0.2f);
        float time = 0f;
        while(time < 1f)
        {
            // The factor 2 makes each fade last about half a second. time can overshoot 1, which
            // is why alpha is set exactly once the loop ends.
            time += Time.deltaTime * 2f;
            // Fade the logo in
            cg.alpha = time;
            yield return null;
        }
        cg.alpha = 1f;
        yield return new WaitForSeconds(3f);
        // Fade the logo out, load MainScene
        time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime * 2f;
            cg.alpha = 1f - time;
            yield return null;
        }
        cg.alpha = 0f;
        SceneManager.LoadScene("Main");
    }

}
