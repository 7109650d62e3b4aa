/*
 * Flickers a full-screen image through random sprites and settles on the first one. Each
 * FlickAnimation call returns a new iterator, which the flick manager starts for each glitch.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScreenFlick : MonoBehaviour
{
    public List<Sprite> flickImgs;

    Image portrait;
    int numOfFlickImages;
    IEnumerator anim;

    private void Awake()
    {
        portrait = GetComponent<Image>();

        numOfFlickImages = flickImgs.Count;

        anim = FlickAnimation();
    }

    private void StartFlick()
    {
        StartCoroutine(anim);
    }

    private void StopFlick()
    {
        StopCoroutine(anim);
        portrait.sprite = flickImgs[0];
    }

    public IEnumerator FlickAnimation()
    {
        // Five to eight swaps, each held two frames, so a flicker lasts ten to sixteen frames.
        int numOfSwaps = Random.Range(5, 9);
        int count = 0;

        while (count < numOfSwaps)
        {
            portrait.sprite = flickImgs[Random.Range(0, numOfFlickImages)];

            int framesToSkip = 2;

            //2 skips of frame
            while (framesToSkip > 0)
            {
                framesToSkip--;

                yield return 0;
            }

            count++;
        }

        portrait.sprite = flickImgs[0];
    }
}
