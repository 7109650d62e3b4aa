/*
 * Builds one glossary entry per item from the language manager under the content object. It then
 * shows only the entries the player has unlocked, plus three words that are always visible.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GlossaryController : MonoBehaviour
{
    public GameObject glossaryItem;
    public List<GameObject> words;

    private void Start()
    {
        words = new List<GameObject>();

        Transform content = transform.GetChild(1).GetChild(0);
        int wordCount = LanguageManager.Instance.GetGlossaryLength();

        for (int i = 0; i < wordCount; i++)
        {
            GameObject go = Instantiate(glossaryItem);

            Glossary g = LanguageManager.Instance.GetGlossaryItem(i);

            // The object name holds the word so TurnWordOn(string) can find it later.
            go.name = g.word;

            go.transform.GetChild(0).GetComponent<Text>().text = g.word;
            go.transform.GetChild(1).GetComponent<Text>().text = g.partOfSpeech;
            go.transform.GetChild(2).GetComponent<Text>().text = g.explanation;

            go.transform.SetParent(content);
            go.GetComponent<RectTransform>().localScale = Vector3.one;

            words.Add(go);
        }

        SetWordVisibility();
    }

    /// <summary>
    /// Set visibility of the words
    /// </summary>
    public void SetWordVisibility()
    {
        // Entries are matched to the unlocked flags by position, so the flag array needs at least
        // as many entries as there are words.
        bool[] unlocked = PlayerPreferences.pp.glossaryWordUnlocked;

        int i = 0;

        foreach (GameObject go in words)
        {
            go.SetActive(unlocked[i]);

            i++;
        }

        // Applied after the flags, so these three stay visible even when locked.
        TurnWordOn("Cracker");
        TurnWordOn("Phreaker");
        TurnWordOn("Code Cowboy");
    }

    /// <summary>
    /// Turn on a specific word with index
    /// </summary>
    public void TurnWordOn(int index)
    {
        words[index].SetActive(true);
    }

    /// <summary>
    /// Turn on a specific world that contains a string passed as argument
    /// </summary>
    public void TurnWordOn(string str)
    {
        // Matching is a case-sensitive substring test on the name, and every entry whose name
        // contains the string is shown.
        foreach (GameObject go in words)
        {
            if (go.name.Contains(str))
            {
                go.SetActive(true);
            }
        }
    }
}
