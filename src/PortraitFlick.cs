/*
 * Glitches a character portrait by swapping it through random sprites from a male or female set
 * while raising a burn value on its material. Initialize must run before the other calls, since it
 * caches the image and material and selects the set. StartFlick builds a fresh animation at any
 * non-zero level, and StopFlick halts it and restores the first sprite and burn 1. The loop reads
 * the level on every pass, so SetDisturbance changes timing from the next cycle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PortraitFlick : MonoBehaviour
{
    public List<Sprite> flickImgsMale;
    public List<Sprite> flickImgsFemale;
    public List<Sprite> flickImgs;

    Image portrait;
    int numOfFlickImages;
    IEnumerator anim;
    public Sprite[] images;
    int disturbance;

    Material mat;

    /// <summary>
    /// Initializes.
    /// </summary>
    public void Initialize()
    {
        disturbance = 0;
        
        portrait = GetComponent<Image>();
        mat = GetComponent<Image>().material;
        anim = FlickAnimation();

        SetCharacter(PlayerPreferences.pp.selectedGender);
    }

    /// <summary>
    /// Set character (gender)
    /// </summary>
    public void SetCharacter(int character)
    {
        // Gender 0 picks the male set and any other value the female set. The chosen list must
        // hold at least one sprite, as index 0 is the resting image.
        if (character == 0)
        {
            flickImgs = flickImgsMale;
        }
        else
        {
            flickImgs = flickImgsFemale;
        }

        numOfFlickImages = flickImgs.Count;

        portrait.sprite = flickImgs[0];
    }

    /// <summary>
    /// Start animation with set disturbance
    /// </summary>
    public void StartFlick(int disturb)
    {
        disturbance = disturb;

        if (disturb > 0)
        {
            anim = FlickAnimation();
            StartCoroutine(anim);
        }
    }

    /// <summary>
    /// Stop glitching
    /// </summary>
    public void StopFlick()
    {
        StopCoroutine(anim);

        portrait.sprite = flickImgs[0];
        mat.SetFloat("_Burn", 1);
    }

    /// <summary>
    /// Set disturbance
    /// </summary>
    public void SetDisturbance(int disturb)
    {
        disturbance = disturb;
    }

    /// <summary>
    /// sets the image to be transparent making it unseeable
    /// </summary>
    public void SetTransparent()
    {
        mat.SetFloat("_Burn", 1);
        portrait.enabled = false;
    }

    public void SetColor()
    {
        portrait.enabled = true;
    }

    /// <summary>
    /// Glitch animation for the portrait
    /// </summary>
    public IEnumerator FlickAnimation()
    {
        int filterImg = 0;

        // The first glitch comes after 2 to 14 whole seconds.
        yield return new WaitForSeconds(Random.Range(2, 15));

        while (true)
        {
            // At level 2 or lower the last sprite is left out of the random pick; once set, it
            // stays excluded for the life of this iterator.
            if (disturbance <= 2)
            {
                filterImg = 1;
            }

            int numOfSwaps = Random.Range(5, 9);
            int count = 0;

            AudioHandler.ah.PlaySound(E_SoundType.glitch);

            while (count < numOfSwaps)
            {
                // With six sprites and the last excluded, indexes 0 to 4 are drawn; each of the
                // five to eight swaps holds for three frames.
                portrait.sprite = flickImgs[Random.Range(0, numOfFlickImages - filterImg)];
                mat.SetFloat("_Burn", Random.Range(1f, 1.9f));

                int framesToSkip = 3;

                //3 skips of frame
                while (framesToSkip > 0)
                {
                    framesToSkip--;

                    yield return 0;
                }

                count++;
            }

            portrait.sprite = flickImgs[0];
            mat.SetFloat("_Burn", 1);

            // Higher levels mostly shorten the pause: level 3 waits 4 to 9 seconds, while level 0
            // or 1 waits 15 to 19.
            switch (disturbance)
            {
                case 0:
                    yield return new WaitForSeconds(Random.Range(15, 20));
                    break;
                case 1:
                    yield return new WaitForSeconds(Random.Range(15, 20));
                    break;
                case 2:
                    yield return new WaitForSeconds(Random.Range(8, 15));
                    break;
                case 3:
                    yield return new WaitForSeconds(Random.Range(4, 10));
                    break;
                case 4:
                    yield return new WaitForSeconds(Random.Range(6, 15));
                    break;
                default:
                    yield return new WaitForSeconds(Random.Range(6, 15));
                    break;
            }
        }
    }
}
