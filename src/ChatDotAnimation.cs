/*
 * Animates a typing indicator on the label two children down: each second one dot is appended, and
 * once the label passes three characters it resets to a single dot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ChatDotAnimation : MonoBehaviour
{
    Text textToAnim;

    private void Awake()
    {
        textToAnim = transform.GetChild(0).GetChild(0).GetComponent<Text>();

        StartCoroutine(DotAnim());
    }

    private IEnumerator DotAnim()
    {
        WaitForSeconds delayOneSec = new WaitForSeconds(1);

        while (true)
        {
            yield return delayOneSec;

            textToAnim.text += ".";

            if (textToAnim.text.Length > 3)
            {
                textToAnim.text = ".";
            }
        }
    }
}
