/*
 * Drives background and screen glitches at a disturbance level from 0 to 4, and passes that level
 * to the portrait glitch. Initialize must run first, since it caches the background material and
 * builds the single animation iterator that start and stop use. SetDisturbance starts the loop on
 * any non-zero level and stops it at zero. The loop rereads the level on each pass, so a change
 * takes effect after the current wait.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class FlickManager : MonoBehaviour
{
    public PortraitFlick portrait;
    public ScreenFlick screen;
    public ScreenFlick screen2;

    public Image bg;

    int disturbance;
    bool animRunning;
    bool portraitGlitch;
    Material mat;

    IEnumerator animation;

    private void Awake()
    {
        disturbance = 0;
    }

    /// <summary>
    /// Initializes
    /// </summary>
    public void Initialize()
    {
        mat = bg.material;

        portrait.Initialize();

        // Created once, so starting again after a stop continues this same iterator rather than a
        // fresh one.
        animation = FlickAnimation();

        animRunning = false;
        portraitGlitch = false;

        portrait.SetTransparent();
    }

    /// <summary>
    /// Set flick images
    /// </summary>
    public void SetFlickImages()
    {
        portrait.SetCharacter(PlayerPreferences.pp.selectedGender);
    }

    /// <summary>
    /// Start animation
    /// </summary>
    public void StartAnimation()
    {
        animRunning = true;

        StartCoroutine(animation);
    }

    /// <summary>
    /// Stop animation
    /// </summary>
    public void StopAnimation()
    {
        StopCoroutine(animation);

        portrait.StopFlick();
        animRunning = false;
        // Resets the burn value in case the loop was stopped in the middle of a burst.
        mat.SetFloat("_Burn", 1);
    }

    /// <summary>
    /// Set disturbance level
    /// </summary>
    public void SetDisturbance(int disturbance)
    {
        if (disturbance == 0)
        {
            if (animRunning)
            {
                StopAnimation();
            }

            this.disturbance = disturbance;
        }
        else
        {
            this.disturbance = disturbance;

            if (!animRunning)
            {
                StartAnimation();
            }
        }
    }

    /// <summary>
    /// Turn on or off portrait glitch
    /// </summary>
    public void PortraitGlitch(bool value)
    {
        portraitGlitch = value;

        if (!portraitGlitch)
        {
            portrait.SetTransparent();
            portrait.StopFlick();
        }
        else
        {
            portrait.SetColor();
            // The portrait uses the level current at the moment the glitch is turned on.
            portrait.StartFlick(disturbance);
        }       
    }

    IEnumerator FlickAnimation()
    {
        while (true)
        {
            // Integer ranges exclude their maximum: level 1 waits 100 to 139 seconds, and level 3
            // waits only 2 or 3.
            switch (disturbance)
            {
                case 1:
                    yield return new WaitForSeconds(Random.Range(100, 140));
                    break;
                case 2:
                    yield return new WaitForSeconds(Random.Range(50, 70));
                    break;
                case 3:
                    yield return new WaitForSeconds(Random.Range(2, 4));
                    break;
                case 4:
                    yield return new WaitForSeconds(Random.Range(3, 10));
                    break;
                default:
                    yield return new WaitForSeconds(Random.Range(100, 140));
                    break;
            }

            // Level 4 plays no sound or screen flicks and skips the burn block, so the loop only
            // waits.
            if (disturbance != 4)
            {
                AudioHandler.ah.PlaySound(E_SoundType.glitch);

                StartCoroutine(screen.FlickAnimation());
                StartCoroutine(screen2.FlickAnimation());
            }

            if (disturbance > 0 && disturbance < 4)
            {
                // Five random burn values, each held for three frames, give a burst of about
                // fifteen frames before the reset to 1.
                for (int i = 0; i < 5; i++)
                {
                    mat.SetFloat("_Burn", Random.Range(1f, 7f));
                    int framesToSkip = 3;

                    //3 skips of frame
                    while (framesToSkip > 0)
                    {
                        framesToSkip--;

                        yield return 0;
                    }
                }

                mat.SetFloat("_Burn", 1);
            }
        }
    }
}
