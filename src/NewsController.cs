using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Lists the world news in the news panel, puts the newest unlocked headline on the scroller,
/// shows up to three notification boxes on the login screen and opens an article in the reader.
/// </summary>
public class NewsController : MonoBehaviour
{
    public GameObject newsItem;
    public Transform newsContent;
    public GameObject notifBox;
    public Transform loginScreenHolder;
    public NewsScroller newsScroller;
    public GameObject reader;

    List<GameObject> items = new List<GameObject>();
    List<int> boxes = new List<int>();

    /// <summary>
    /// One item per article (child 0 title, child 1 content), shown only when it is unlocked.
    /// </summary>
    public void Initialise()
    {
        List<int> unlocked = PlayerPreferences.pp.numOfNewsArticlesUnlocked;

        for (int i = 0; i < LanguageManager.Instance.GetNewsLength(); i++)
        {
            WorldNews wn = LanguageManager.Instance.GetNewsItem(i);
            GameObject go = Instantiate(newsItem, newsContent);

            go.transform.GetChild(0).GetComponent<Text>().text = wn.title;
            go.transform.GetChild(1).GetComponent<Text>().text = wn.content;
            go.SetActive(unlocked.Contains(i));

            items.Add(go);
        }

        if (unlocked.Count > 0)
        {
            newsScroller.SetNewsHeader(LanguageManager.Instance.GetNewsItem(unlocked[unlocked.Count - 1]).title);
        }
    }

    public void TurnArticleOn(int index)
    {
        items[index].SetActive(true);

        if (!PlayerPreferences.pp.numOfNewsArticlesUnlocked.Contains(index))
        {
            PlayerPreferences.pp.numOfNewsArticlesUnlocked.Add(index);
            PlayerPreferences.pp.SaveData();
        }

        newsScroller.SetNewsHeader(LanguageManager.Instance.GetNewsItem(index).title);

        AddLoginScreenNotification();
    }

    /// <summary>
    /// Adds a box for each listed article that is not discarded and has none, while fewer than
    /// three boxes show.
    /// </summary>
    public void SetLoginScreenNotifications(List<int> articles)
    {
        foreach (int id in articles)
        {
            if (boxes.FindAll(b => !PlayerPreferences.pp.discarted[b]).Count >= 3) { return; }

            if (!PlayerPreferences.pp.discarted[id] && !boxes.Contains(id))
            {
                NotifBox box = Instantiate(notifBox, loginScreenHolder).GetComponent<NotifBox>();
                box.SetupObject(id, LanguageManager.Instance.GetNewsItem(id).title, this);
                boxes.Add(id);

                StartCoroutine(FadeInBox(box));
            }
        }
    }

    public void AddLoginScreenNotification()
    {
        SetLoginScreenNotifications(PlayerPreferences.pp.numOfNewsArticlesUnlocked);
    }

    /// <summary>
    /// Fades the box in over half a second; it takes taps only after that.
    /// </summary>
    IEnumerator FadeInBox(NotifBox box)
    {
        float time = 0;
        while (time < 1)
        {
            time += Time.deltaTime * 2;
            box.SetCGAlpha(Mathf.Clamp(time, 0, 1));
            yield return null;
        }

        box.SetCGInteractible();
    }

    /// <summary>
    /// Shows the article's title and content in full in the reader (child 0 title, child 1 content).
    /// </summary>
    public void ShowNews(int id)
    {
        WorldNews wn = LanguageManager.Instance.GetNewsItem(id);

        reader.transform.GetChild(0).GetComponent<Text>().text = wn.title;
        reader.transform.GetChild(1).GetComponent<Text>().text = wn.content;
        reader.SetActive(true);
    }
}
