using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One queued chat plus how many of its bubbles have been shown; bubbleCount indexes the next
/// bubble to spawn.
/// </summary>
[System.Serializable]
public class ChatPiece
{
    public Chat chat;
    public int bubbleCount;

    public ChatPiece(Chat chatToAdd)
    {
        chat = chatToAdd;
        bubbleCount = 0;
    }
}

/// <summary>
/// Shows one chat thread. The piece at the end of chatPieces is the current one, so both Add and
/// Insert(0) decide play order.
/// </summary>
public class Conversation : MonoBehaviour
{
    public string conversationName;
    public string conversationDisplayName;
    public string conversationDescription;
    public Color conversationColor;
    public string conversationStatus;

    public GameObject bubble;
    public GameObject newConversationText;

    public ProgressHandler ph;

    private Sprite bubbleAnswer, bubbleMine;
    private string bubbleParameters = string.Empty;

    public List<ChatPiece> chatPieces;

    ChatHandler chatH;

    /// <summary>
    /// Sets up conversation
    /// </summary>
    public void SetupConversation(string convName, Color convColor, string convStatus, Sprite bubbleAnsw, Sprite bubbleM, ChatHandler chat, string convDisplayName, string convDesc)
    {
        conversationName = convName;
        conversationColor = convColor;
        bubbleAnswer = bubbleAnsw;
        bubbleMine = bubbleM;
        chatH = chat;

        // Null display name and description become empty strings so UI text never receives null.
        if (convDisplayName == null)
        {
            conversationDisplayName = string.Empty;
        }
        else
        {
            conversationDisplayName = convDisplayName;
        }

        if (convDesc == null)
        {
            conversationDescription = string.Empty;
        }
        else
        {
            conversationDescription = convDesc;
        }
    }

    /// <summary>
    /// Returns true if this conversation's chat pieces are not empty
    /// </summary>
    public bool HasConversation()
    {
        return chatPieces.Count > 0;
    }

    /// <summary>
    /// Adds a new conversation, at the end of the queue or in its first index
    /// </summary>
    public void AddConversation(string convName, bool justAdd)
    {
        if (justAdd)
        {
            chatPieces.Add(new ChatPiece(LanguageManager.Instance.GetChatConversation(convName)));
        }
        else
        {
            // Inserting at index 0 puts the chat behind everything already queued. It only spawns
            // at once when it is the sole piece and its first bubble is not a player choice.
            chatPieces.Insert(0, new ChatPiece(LanguageManager.Instance.GetChatConversation(convName)));

            if (chatPieces.Count == 1 && !IsNextBubbleAnswer())
            {
                SpawnNextBubble();
            }
        }
    }

    /// <summary>
    /// Returns true if the next bubble is a player choice
    /// </summary>
    public bool IsNextBubbleAnswer()
    {
        // Reads the current bubble of the last piece; with no pieces it reports false rather than
        // indexing an empty list.
        ChatPiece piece;

        if (HasChat())
        {
            piece = chatPieces[chatPieces.Count - 1];
        }
        else
        {
            return false;
        }

        // answer is 0 for a plain line and 1 or 2 for a choice, so any non-zero value is a choice.
        if (System.Convert.ToBoolean(piece.chat.bubbles[piece.bubbleCount].answer))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Spawn a new convesration (chat) text bubble
    /// </summary>
    public void SpawnNewConversationText()
    {
        GameObject go = Instantiate(newConversationText, new Vector3(0, 0, 0), Quaternion.identity);
        go.transform.GetChild(0).GetComponent<Text>().color = conversationColor;
        go.transform.SetParent(transform);
        go.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    /// <summary>
    /// Spawn the next bubble (player or client)
    /// </summary>
    public void SpawnNextBubble()
    {
        if (HasChat())
        {
            // Order matters: the bubble is spawned, then bubbleCount advances, then a finished
            // piece is removed so its progress is credited once.
            ChatPiece piece = chatPieces[chatPieces.Count - 1];

            string text = piece.chat.bubbles[piece.bubbleCount].text;
            bool answer;

            if (System.Convert.ToBoolean(piece.chat.bubbles[piece.bubbleCount].answer))
                answer = true;
            else
                answer = false;

            bubbleParameters = piece.chat.bubbles[piece.bubbleCount].points;

            // SpawnBubble takes true for the other side's bubble, so a player answer flag is
            // inverted here.
            SpawnBubble(text, !answer);

            piece.bubbleCount++;

            if (IsLastBubble())
            {
                RemoveLastChat();
            }
        }
    }

    /// <summary>
    /// Returns bubble parameters
    /// </summary>
    public string GetParameters()
    {
        // Parameters are read once: the stored value is cleared so a second call returns an empty
        // string.
        string parameters = bubbleParameters;
        bubbleParameters = string.Empty;

        return parameters;
    }

    /// <summary>
    /// Spawn bubble
    /// </summary>
    public void SpawnBubble(string text, bool answer)
    {
        GameObject go = Instantiate(bubble, new Vector3(0, 0, 0), Quaternion.identity);

        if (answer)
        {
            go.GetComponent<ChatBubble>().SetBubble(text, true, bubbleAnswer, conversationColor);
        }
        else
        {
            go.GetComponent<ChatBubble>().SetBubble(text, false, bubbleMine, conversationColor);
        }

        go.transform.SetParent(transform);
        go.GetComponent<RectTransform>().localScale = Vector3.one;

        go.GetComponent<ChatBubble>().ShowBubbleImed();
    }

    /// <summary>
    /// Return true if this is the last bubble in the chat piece
    /// </summary>
    bool IsLastBubble()
    {
        // True once bubbleCount has passed the final bubble, e.g. 3 bubbles are done when
        // bubbleCount reaches 3.
        return chatPieces[chatPieces.Count-1].bubbleCount >= chatPieces[chatPieces.Count - 1].chat.bubbles.Count;
    }

    /// <summary>
    /// Return true if there are chat PIECES to show
    /// </summary>
    bool HasChat()
    {
        return chatPieces.Count > 0;
    }

    /// <summary>
    /// Remove the last chat piece from the list
    /// </summary>
    void RemoveLastChat()
    {
        if (HasChat())
        {
            string chatID = chatPieces[chatPieces.Count - 1].chat.id;

            // Progress is credited only when the id has no "_x" suffix, e.g. "CLIENT1" counts but
            // "CLIENT1_2" does not.
            if (chatID == BasechatID())
            {
                int percent = 0;
                Debug.Log("Adding progress to chat: " + chatID);
                // An id missing from the table leaves percent at 0, so nothing is added.
                Progress.percentages.TryGetValue(chatID, out percent);
                ph.AddProgress(percent);

                // Only ids whose base starts with "CLIENT" also add to saved player progress.
                if (chatID.Split('_')[0].StartsWith("CLIENT"))
                {
                    PlayerPreferences.pp.curProgress += percent;
                    PlayerPreferences.pp.SaveData();
                }
            }

            chatPieces.RemoveAt(chatPieces.Count - 1);
        }
    }

    /// <summary>
    /// Set answer text, based on what story we are playing
    /// </summary>
    public void SetAnswerText(Text answerOne, Text answerTwo)
    {
        ChatPiece piece = chatPieces[chatPieces.Count - 1];
        int bubbleCount = piece.bubbleCount;

        answerOne.text = piece.chat.bubbles[bubbleCount].text;
        // Two choices are stored as consecutive bubbles, so bubbleCount + 1 must exist in the
        // chat.
        answerTwo.text = piece.chat.bubbles[bubbleCount + 1].text;
    }

    /// <summary>
    /// Player chose an answer A: 1; B: 2;
    /// </summary>
    public void ChosenAnswer(int answer)
    {
        // Answer 1 shows the first option and skips the second; answer 2 skips the first and shows
        // the second. In both cases both choice bubbles are consumed, and a piece that ends with
        // them is removed.
        if (answer == 1)
        {
            SpawnNextBubble();
            chatPieces[chatPieces.Count - 1].bubbleCount++;
            if (IsLastBubble())
            {
                RemoveLastChat();
            }
        }
        else
        {
            chatPieces[chatPieces.Count - 1].bubbleCount++;
            SpawnNextBubble();
        }
    }

    /// <summary>
    /// Kills the current conversation.
    /// </summary>
    public void KillConversation()
    {
        if (chatPieces.Count == 0)
            return;

        string convName = chatPieces[chatPieces.Count - 1].chat.id;

        // Walks backwards so RemoveAt does not shift indexes still to be visited. Every piece of
        // the same base id is removed, the base chat and its suffixed branches.
        for (int i = chatPieces.Count - 1; i >= 0; i--)
        {
            if (convName.Split('_')[0] == chatPieces[i].chat.id.Split('_')[0])
                chatPieces.RemoveAt(i);
        }

        int percent = 0;
        // Progress for the base id is credited even if no piece was removed.
        Progress.percentages.TryGetValue(convName.Split('_')[0], out percent);
        ph.AddProgress(percent);

        if (convName.Split('_')[0].StartsWith("CLIENT"))
        {
            PlayerPreferences.pp.curProgress += percent;
            PlayerPreferences.pp.SaveData();
        }
    }

    /// <summary>
    /// Returns the PARENT chat without any [_x] addition to the ID
    /// </summary>
    public string BasechatID()
    {
        if (HasConversation())
        {
            return chatPieces[chatPieces.Count - 1].chat.id.Split('_')[0];
        }

        return string.Empty;
    }

    /// <summary>
    /// Deletes all client bubbles
    /// </summary>
    public void DeleteAllClientBubbles()
    {
        // Only the conversation named "Client" can be cleared; any other name makes this do
        // nothing.
        if (conversationName == "Client")
        {
            foreach (Transform t in transform)
            {
                Destroy(t.gameObject);
            }

            PlayerPreferences.pp.RemoveClientConv();
        }
    }
}
