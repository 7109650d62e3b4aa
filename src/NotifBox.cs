using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NotifBox : MonoBehaviour
{
    CanvasGroup cg;

    public Text headerText;
    int newsID;
    NewsController nc;

    /// <summary>
    /// Initialize notification box
    /// </summary>
    public void SetupObject(int id, string header, NewsController nc)
    {
        cg = gameObject.GetComponent<CanvasGroup>();
        // Stays non-interactable until SetCGInteractible, so clicks during fade-in are ignored.
        cg.interactable = false;

        headerText = gameObject.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        headerText.text = header;

        newsID = id;

        this.nc = nc;

        // Child 1 is the dismiss button, child 0 opens the full news item.
        gameObject.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(DiscartNews);
        gameObject.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(ShowNewsText);
    }

    /// <summary>
    /// Set CG alpha for fade in affect
    /// </summary>
    public void SetCGAlpha(float alpha)
    {
        cg.alpha = alpha;
    }

    /// <summary>
    /// Set CG to be interactive
    /// </summary>
    public void SetCGInteractible()
    {
        cg.interactable = true;
    }

    /// <summary>
    /// Show the whole news text
    /// </summary>
    void ShowNewsText()
    {
        Debug.Log("Showing news");

        nc.ShowNews(newsID);
        DiscartNewsImed();

        nc.AddLoginScreenNotification();
    }

    /// <summary>
    /// Discard news immediatly
    /// </summary>
    void DiscartNewsImed()
    {
        Destroy(gameObject);
        // The dismissal is saved, so newsID must be a valid index into discarted.
        PlayerPreferences.pp.discarted[newsID] = true;
        PlayerPreferences.pp.SaveData();
    }

    /// <summary>
    /// Send news to discard with fade effect
    /// </summary>
    public void DiscartNews()
    {
        cg.interactable = false;
        cg.alpha = 0;

        PlayerPreferences.pp.discarted[newsID] = true;
        PlayerPreferences.pp.SaveData();

        StartCoroutine(HideDiscarted());
    }

    /// <summary>
    /// Discard news logic
    /// </summary>
    IEnumerator HideDiscarted()
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        float time = 0;

        // Collapses height from 100 to 0 over about a third of a second (time advances 3 per
        // second).
        while (time < 1)
        {
            time += Time.deltaTime * 3;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 100 - 100 * time);

            //Hide the notification

            yield return null;
        }

        rt.sizeDelta = Vector2.zero;

        Destroy(gameObject);

        // Runs after Destroy is called; the object is removed only at the end of the frame, so
        // this line still runs.
        nc.AddLoginScreenNotification();
    }
}
