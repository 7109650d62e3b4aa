using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Expects child 0 to hold the bubble Image, with the Text as its own first child.
/// </summary>
public class ChatBubble : MonoBehaviour {

	Text content;
	RectTransform bubbleRT;
	RectTransform contentRT;
	Image bubbleImg;

	float borderSize = 35f;

	public float bubbleHeight;

	void Awake() {
		bubbleRT = transform.GetChild (0).GetComponent<RectTransform> ();
		bubbleImg = transform.GetChild (0).GetComponent<Image> ();
		contentRT = transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ();
		content = transform.GetChild (0).GetChild (0).GetComponent<Text> ();
	}

    /// <summary>
    /// Sets the text and positions the chatbubble
    /// </summary>
    /// <param name="text">Text the chatbubble should contain</param>
    /// <param name="reply">If set to <c>true</c> reply.</param>
    /// <param name="image">Background Image the chatBubble should have</param>
    /// <param name="col">Color of image the chatBubble should have</param>
    public float SetBubble(string text, bool reply, Sprite image, Color col) {

		content.text = text;
		// Preferred width of the text on a single unwrapped line.
		float textWidth = LayoutUtility.GetPreferredWidth (content.GetComponent<RectTransform> ());

        // Long text is wrapped inside a 450-wide box; short text gets 52 units of padding.
        if (textWidth > 450)
        {
            //Sets boundaries of the textObject
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(450f, 200f);
        }
        else {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(textWidth + 52, 200);
        }
        // Measured after the width is set, so the height includes the wrapped lines.
        float textHeight = LayoutUtility.GetPreferredHeight(content.GetComponent<RectTransform>());

		bubbleImg.sprite = image;
		bubbleImg.color = col;
		bubbleImg.type = Image.Type.Sliced;

		// E.g. text height 60 gives a bubble of 95, a container of 125 and a return value of 105.
		float height = textHeight + borderSize;

		bubbleHeight = height +  30;

		// Replies hang from the top-left corner. Sent messages hang from the top-right, with the
		// text moved 10 right.
		if (reply) {
            //Sets the image and content position
            bubbleRT.pivot = new Vector2 (0, 1);
		} else {
			bubbleRT.pivot = new Vector2 (1, 1);

			bubbleRT.anchorMin = new Vector2 (1, 1);
			bubbleRT.anchorMax = new Vector2 (1, 1);
			content.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (10, 0);
		}

		bubbleRT.anchoredPosition = new Vector2 (0, 0);
        //Scales the image to fit the content
        if (textWidth > 450) {
			bubbleRT.sizeDelta = new Vector2 (500, height );
		} else {
			bubbleRT.sizeDelta = new Vector2 (textWidth + 52, height);
		}


        return height +10;
	}

    /// <summary>
    /// Adjusts chatbubble container instantly to fit the full size of the chatbubble
    /// </summary>
    public void ShowBubbleImed() {
		RectTransform boxRT = GetComponent<RectTransform> ();
		boxRT.sizeDelta = new Vector2 (boxRT.sizeDelta.x, bubbleHeight);
	}

    /// <summary>
    /// Scales chatbubble container along with the frac
    /// Then scales the chatbubble to the correct size after animation finishes
    /// </summary>
    /// <param name="frac">Fractional timer ranging from 0 to 1</param>
    public void ShowBubbleAnim(float frac) {
		RectTransform boxRT = GetComponent<RectTransform> ();
		// The clamp keeps the container between zero and its full height; the width is left as it
		// is.
		boxRT.sizeDelta = new Vector2 (boxRT.sizeDelta.x, bubbleHeight * (Mathf.Clamp(frac, 0f, 1f)));
	}

}
