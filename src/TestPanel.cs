/*
 * Slides a test panel between hidden (x -360) and shown (x 0) positions, starts a ChatHandler
 * conversation named by the input field, and toggles the fast-mode preference and saves it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestPanel : MonoBehaviour
{
	private bool windowOpen;
	private RectTransform rt;
	public ChatHandler chh;
	public InputField inputF;

	void Awake()
    {
		windowOpen = false;
		rt = this.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(-360f, -110f);
    } // Awake

	public void ShowHidePanel()
	{
		if(windowOpen) 
		{
			windowOpen = false;
			rt.anchoredPosition = new Vector2(-360f, -110f);
		}
		else
		{
			windowOpen = true;
			rt.anchoredPosition = new Vector2(0f, -110f);
		}
	} // ShowHidePanel

	public void GetChatName()
    {
		Debug.Log(inputF.text);
		chh.AddConversation(inputF.text, true, false);
    } // GetChatName

	public void SwitchOnOffFastModeTest()
    {
		PlayerPreferences.pp.fastMode = !PlayerPreferences.pp.fastMode;
		PlayerPreferences.pp.SaveData();
    } // SwitchOnOffFastMode
} // TestPanel class
