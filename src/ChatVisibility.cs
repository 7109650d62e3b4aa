/*
 * Shows or hides one chat group entry from its per-index flag in the player preferences, and
 * switches its read and unread indicator children. Awake caches the third child's image and its
 * starting color before Start applies visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatVisibility : MonoBehaviour
{
    Image dot;

    public int index;
    private Color curCol;

    private void Awake()
    {
        dot = gameObject.transform.GetChild(2).gameObject.GetComponent<Image>();
        curCol = dot.color;
    }

    private void Start()
    {
        SetVisibility();
    }

    /// <summary>
    /// Set visibility of the chat group
    /// </summary>
    public void SetVisibility()
    {
        if (PlayerPreferences.pp.chatVisible[index])
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Set unread messages indicator
    /// </summary>
    public void SetUnreadMessages(bool unread)
    {
        // Unread shows children 1 and 2 and hides child 0; read does the reverse.
        if (unread)
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            gameObject.transform.GetChild(1).gameObject.SetActive(true);
            gameObject.transform.GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
            gameObject.transform.GetChild(1).gameObject.SetActive(false);
            gameObject.transform.GetChild(2).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the unread message indicator
    /// </summary>
    public void SetDotAlpha(float alpha)
    {
        // Alpha is also the blend factor: 0 gives the cached color fully transparent, and 1 gives
        // opaque white.
        Color col = Color.Lerp(curCol, Color.white, alpha);

        col.a = alpha;
        dot.color = col;
    }
}
