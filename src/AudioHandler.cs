using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Singleton that survives scene loads. Audio sources 0 and 1 are the two music channels that
/// crossfade; every source from index 2 onward is used in rotation for FX.
/// </summary>
public class AudioHandler : MonoBehaviour {

    public static AudioHandler ah;

    AudioSource[] audioSources;

    public AudioClip[] themeMusic;
    public AudioClip unreadMessage;
    public AudioClip firstMessage;
	public AudioClip rebootSound;
    public List<AudioClip> glitch;

    /// <summary>
    /// Is music enabled.
    /// </summary>
    bool sound;
    /// <summary>
    /// Are FX active.
    /// </summary>
    bool fx;

    /// <summary>
    /// Index of the audio source used for the next FX sound, starting from 2
    /// </summary>
    int counter;

    /// <summary>
    /// Index of currently played track
    /// </summary>
    int curTrack;

    /// <summary>
    /// Index of the last requested track, which the music ends on once the queued fades finish
    /// </summary>
    int requestedTrack;

    bool firstIsPlaying = true;

    IEnumerator curTransition;

    List<IEnumerator> transitionList;
    
    void Awake() {
        if (ah == null) {
            DontDestroyOnLoad(gameObject);
            ah = this;
        }
        else if (ah != this)
        {
            Destroy(gameObject);
        }

        // Needs at least two AudioSource components on this object for music, and at least three
        // before any FX can play.
        audioSources = GetComponents<AudioSource>();
        //Setting the Music source to loop, prevents gaps
        audioSources[0].loop = true;
        audioSources[1].loop = true;
        counter = 2;

        transitionList = new List<IEnumerator>();
    }

    /// <summary>
    /// Applies preferences and starts the music.
    /// </summary>
    public void Start() {
        sound = PlayerPreferences.pp.soundMusic;
        fx = PlayerPreferences.pp.soundFX;
        curTrack = PlayerPreferences.pp.currenTrack;     
        requestedTrack = curTrack;
        PlayMusic();
    }

    /// <summary>
    /// Does the switch of the track with an animated transition.
    /// Fades out the old theme and fades in the new one.
    /// </summary>
    /// <param name="trackIndex">Track index.</param>
    public void SwitchMusic(int trackIndex) {
        // With music off, the track is only stored and the sources are stopped, with no fade and
        // no index check.
        if ( !sound) {
            curTrack = trackIndex;
            requestedTrack = trackIndex;
            PlayerPreferences.pp.currenTrack = trackIndex;
            PlayerPreferences.pp.SaveData();
            PlayMusic();
            return;
        }

        if (trackIndex >= themeMusic.Length) {
            Debug.LogError("Index of the theme song is invalid");
            return;
        }

        // Compared against the last requested track, so switching back during a fade is queued.
        if (trackIndex == requestedTrack) {
            return;
        }
        requestedTrack = trackIndex;

        // Only one fade runs at a time. Requests made during a fade are queued and started when it
        // ends.
        if (curTransition == null) {
            curTransition = SwitchMusicTransition(trackIndex);
            StartCoroutine(curTransition);
        }
        else {
            transitionList.Add(SwitchMusicTransition(trackIndex));
        }
    }

    /// <summary>
    /// Fades from whichever channel is playing to the other over about one second.
    /// </summary>
    IEnumerator SwitchMusicTransition(int trackIndex) {
        AudioSource toFadeOut;
        AudioSource toFadeIn;

        if (firstIsPlaying) {
            toFadeOut = audioSources[0];
            toFadeIn = audioSources[1];
        }
        else {
            toFadeOut = audioSources[1];
            toFadeIn = audioSources[0];
        }
        //Preparing new music
        toFadeIn.clip = themeMusic[trackIndex];
        toFadeIn.volume = 0;
        toFadeIn.Play(); 
        //Sets the animation
        float time = 0;
        float curVolume = toFadeOut.volume;
        while (time < 1) {
            time += Time.deltaTime;
            // Linear fade from the starting volume, e.g. starting at 0.8, at time 0.5 the old
            // track is at 0.4 and the new one at 0.5.
            toFadeOut.volume = curVolume - (curVolume * time);
            toFadeIn.volume = time;
            yield return null;
        }

        toFadeOut.Stop();
        toFadeOut.volume = 0;
        PlayerPreferences.pp.currenTrack = trackIndex;
        curTrack = trackIndex;
        PlayerPreferences.pp.SaveData();
        
        // The channel just faded in becomes the one faded out on the next switch.
        firstIsPlaying = !firstIsPlaying;

        //If new theme song was loaded, runs that transition
        curTransition = null;
        if (transitionList.Count > 0) {
            // The oldest queued request runs next, so the music ends on the latest choice.
            curTransition = transitionList[0];
            StartCoroutine(curTransition);
            transitionList.RemoveAt(0);
        }
    }

    public void SetSound(bool val) {
        sound = val;
        PlayerPreferences.pp.soundMusic = sound;
        PlayerPreferences.pp.SaveData();

        PlayMusic();
    }

    public void SetFX(bool val) {
        fx = val;
        PlayerPreferences.pp.soundFX = fx;
        PlayerPreferences.pp.SaveData();
    }

    /// <summary>
    /// Changes state of the sound and saves.
    /// </summary>
    public void ChangeSound() {
        sound = !sound;
        PlayerPreferences.pp.soundMusic = sound;
        PlayerPreferences.pp.SaveData();

        PlayMusic();
    }

    /// <summary>
    /// Changes state of the fx and saves.
    /// </summary>
    public void ChangeFX() {
        fx = !fx;
        PlayerPreferences.pp.soundFX = fx;
        PlayerPreferences.pp.SaveData();
    }

    /// <summary>
    /// Play the current track.
    /// </summary>
    public void PlayMusic() {
        // Restarts the current track from the beginning on source 0 at full volume; source 0 is
        // then the channel faded out on the next switch.
        if (sound) {
            audioSources[0].clip = themeMusic[curTrack];
            audioSources[0].volume = 1;
            audioSources[0].Play();
            audioSources[1].Stop();
            firstIsPlaying = true;
        }
        else {
            audioSources[0].clip = themeMusic[curTrack];
            audioSources[0].Stop();
            audioSources[1].Stop();
        }
    }

    /// <summary>
    /// Stops the music sources
    /// </summary>
    public void StopMusic() {
        audioSources[0].clip = themeMusic[curTrack];
        audioSources[0].Stop();
        audioSources[1].Stop();

    }

    /// <summary>
    /// Sets the volume to zero, to mute music
    /// </summary>
    public void MuteMusic() {
        // Only silences the sources; the music setting and saved preferences are unchanged.
        audioSources[0].volume = 0;
        audioSources[1].volume = 0;
    }

    /// <summary>
    /// Sets the volume of the music sources back to full
    /// </summary>
    public void UnMuteMusic() {
        audioSources[0].volume = 1;
        audioSources[1].volume = 1;
    }

    /// <summary>
	/// First finds if the fx is enabled then assigns audio source to sound and plays it;
	/// </summary>
    /// <param name="soundType">Sound type. Type must be within the given enum list</param>
    public void PlaySound(E_SoundType soundType) {
		if(fx) {
            PlayFXSound(soundType);
        }
    }

    /// <summary>
    /// First assigns audio source to sound, then plays it.
    /// Rotates the audio sources index from two to the length of the audio source to prevent cutting the sounds
	/// off when played
    /// </summary>
    /// <param name="soundType">Sound type.</param>
    void PlayFXSound(E_SoundType soundType) {
        // A sound type not listed here replays whatever clip this source last held.
        switch (soundType) {
            case E_SoundType.unredMessage:
                audioSources[counter].clip = unreadMessage;
                break;
            case E_SoundType.firstMessage:
                audioSources[counter].clip = firstMessage;
                break;
            case E_SoundType.glitch:
                // The upper bound is exclusive, so any glitch clip can be picked.
                audioSources[counter].clip = glitch[UnityEngine.Random.Range(0, glitch.Count)];
                break;
            case E_SoundType.reboot:
                audioSources[counter].clip = rebootSound;
                break;
        }
        PlayGivenSound();
    }

    void PlayGivenSound() {
        audioSources[counter].Play();
        counter++;
        // Wraps back to the first FX source, e.g. with five sources the order is 2, 3, 4, 2.
        if (counter + 1 > audioSources.Length) {
            counter = 2;
        }
    }

}
