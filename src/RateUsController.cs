/*
 * Shows a five-star rating, remembers the chosen count and toggles a low-rating message with an
 * email option. Initialize clears the rating, stars, message and email icon, and SetStars colors
 * stars up to the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsController : MonoBehaviour
{
    public Image[] stars;
    public Text badRatingText;
    public Color starColor;
    public Color textColor;

    int starRating;
    public Button emailButton;
    public Image emailImage;

    /// <summary>
    /// Initializes - init
    /// </summary>
    public void Initialize()
    {
        starRating = 0;
        badRatingText.color = textColor;
        badRatingText.text = string.Empty;
        emailImage.color = Color.clear;

        foreach(Image i in stars)
        {
            i.color = Color.white;
        }
    }

    /// <summary>
    /// Set stars colors in order to get the graphical rating
    /// </summary>
    public void SetStars(int numOfStars)
    {
        starRating = numOfStars;
        
        // Needs at least five star images. A count of 3 colors stars 0 to 2 and whitens 3 and 4,
        // and a count above 5 colors all five.
        for (int i = 0; i < 5; i++)
        {
            if (i < numOfStars)
            {
                stars[i].color = starColor;
            }
            else
            {
                stars[i].color = Color.white;
            }
        }
    }

    /// <summary>
    /// Get the star rating number
    /// </summary>
    public int GetRating()
    {
        return starRating;
    }

    /// <summary>
    /// Show text message
    /// </summary>
    public void ShowMessage(string msg)
    {
        badRatingText.text = msg;
    }

    public void ShowBadRatingMessage()
    {
        ShowMessage(LanguageManager.Instance.GetText("GAME_RATE_BUTTON_RATE_LOW"));

        emailButton.interactable = true;
        emailImage.color = textColor;
    }

    /// <summary>
    /// Only clears the text; the email button and its icon stay as they were.
    /// </summary>
    public void HideBadRatingMessage()
    {
        badRatingText.text = string.Empty;
    }
}
