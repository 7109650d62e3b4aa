/*
 * Plays a named end clip full screen on handheld devices, on a white background with the player
 * controls hidden.
 */
using UnityEngine;
using UnityEngine.Video;

public class PlayVideo : MonoBehaviour
{
    VideoPlayer vidPlayer;

    private void Start()
    {
        vidPlayer = transform.GetChild(0).GetComponent<VideoPlayer>();
    }

    public void PlayVideoSequence()
    {
        Handheld.PlayFullScreenMovie("endclip.mp4", Color.white, FullScreenMovieControlMode.Hidden);
    }
}
