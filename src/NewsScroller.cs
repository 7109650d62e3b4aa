/*
 * Scrolls a news header leftward across its first child label in an endless loop. Start waits one
 * frame to measure the text width, then runs the scroll. SetNewsHeader swaps the text, jumps back
 * to the start and measures again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NewsScroller : MonoBehaviour
{
    Text scrollText;
    RectTransform scrollTextRT;

    float textLength;

    private void Awake()
    {
        scrollText = transform.GetChild(0).GetComponent<Text>();
        scrollTextRT = scrollText.GetComponent<RectTransform>();
    }

    private void Start()
    {
        StartCoroutine(GetTextWidth());
    }

    /// <summary>
    /// Set scroller text
    /// </summary>
    public void SetNewsHeader(string header)
    {
        // The padding counts toward preferredWidth, so it lengthens each pass before the reset.
        string newText = "                                                                        " + header + "           ";

        scrollText.text = newText;
        scrollTextRT.anchoredPosition = Vector2.zero;

        textLength = scrollText.preferredWidth;
    }

    /// <summary>
    /// Gets the width of the text and starts animation
    /// </summary>
    IEnumerator GetTextWidth()
    {
        // Waiting one frame lets the layout settle before preferredWidth is read.
        yield return 0;

        textLength = scrollText.preferredWidth;
        StartCoroutine(RunScrollAnim());
    }

    /// <summary>
    /// Animates the text
    /// </summary>
    IEnumerator RunScrollAnim()
    {
        scrollTextRT.anchoredPosition = Vector2.zero;

        while (true)
        {
            Vector2 v = scrollTextRT.anchoredPosition;
            float curPos = v.x;

            yield return null;

            //left
            while (curPos > -textLength)
            {
                // Moves 80 units per second, so a text 800 units wide takes ten seconds before
                // snapping back to zero.
                scrollTextRT.anchoredPosition += Vector2.left  * 80 * Time.deltaTime;
                curPos = scrollTextRT.anchoredPosition.x;

                yield return null;
            }

            scrollTextRT.anchoredPosition = Vector2.zero;
        }
    }
}
