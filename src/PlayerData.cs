/*
 * Serializable save record holding first-run and character choices, six conversation histories,
 * unlock lists, audio and disturbance settings, editable chat names and descriptions, and progress
 * flags, all stored as public fields.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public bool isNotFirstTimePlayed;
    public bool genderSelected;
    public int selectedGender;
    public int languageSelected;

    public List<Talks> convJaks;
    public List<Talks> convWizkid;
    public List<Talks> convAnonymous;
    public List<Talks> convGirlfirend;
    public List<Talks> convUnknown;
    public List<Talks> convClient;
    public List<ChatUnlock> chatUnlocks;
    public List<WNUnlock> wnUnlocks;
    public List<int> numOfNewsArticlesUnlocked;

    public bool soundMusic;
    public bool soundFX;
    public int currenTrack;
    public int disturbance;
    /// <summary>
    /// Starts as 16 false entries, so code indexing it stays within 0 to 15 unless a loaded record
    /// supplies a different array.
    /// </summary>
    public bool[] discarted = new bool[16];

    public List<string> chatNames;
    public List<string> chatDescriptions;

    public bool gameFinished;
    public bool fastMode;
    public bool notRateGame;
    public bool notificationsDisabled;
    public int curProgress;
    public bool freeVersionFinished;
    
}
