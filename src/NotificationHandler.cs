using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the delayed chat unlocks in PlayerPreferences.chatUnlocks and the phone notifications
/// that announce them. ChatHandler.CheckNotifications unlocks the chat when its time comes.
/// </summary>
public class NotificationHandler {

	/// <summary>
	/// notifID is one more than the last entry's, or 0 for an empty list.
	/// </summary>
	public void AddNotificationForConversation(string convName, int seconds, string from) {
		List<ChatUnlock> chatUnlocks = PlayerPreferences.pp.chatUnlocks;

		int id = 0;
		if (chatUnlocks.Count > 0) {
			id = chatUnlocks[chatUnlocks.Count - 1].notifID + 1;
		}

		chatUnlocks.Add(new ChatUnlock() { id = convName, notifID = id, time = DateTime.Now.AddSeconds(seconds) });
		PlayerPreferences.pp.SaveData();

		SendNotification(id, seconds, from);
	}

	/// <summary>
	/// Schedules again the notification of a pending unlock, for the time it has left.
	/// </summary>
	public void AddNotificationForConversation(ChatUnlock chatUnlock, string from) {
		double seconds = Math.Max(0, (chatUnlock.time - DateTime.Now).TotalSeconds);
		SendNotification(chatUnlock.notifID, (long)seconds, from);
	}

	public void CancelNotification(int id) {
		LocalNotification.CancelNotification(id);
	}

	public void CancelAllNotifications() {
		foreach (ChatUnlock chatUnlock in PlayerPreferences.pp.chatUnlocks) {
			CancelNotification(chatUnlock.notifID);
		}
	}

	void SendNotification(int id, long seconds, string from) {
		string title = LanguageManager.Instance.GetText("GAME_NOTIFICATION_TITLE");
		string message = (LanguageManager.Instance.GetText("GAME_NOTIFICATION_TEXT") + " " + from).Trim();
		LocalNotification.SendNotification(id, seconds, title, message);
	}
}
