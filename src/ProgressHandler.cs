using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds up the percent of the finished chats and shows the total as "N%" on its Text.
/// </summary>
public class ProgressHandler : MonoBehaviour {

	int progress = 0;

	public void AddProgress(int percent) {
		progress += percent;
		GetComponent<Text>().text = progress + "%";
	}
}
