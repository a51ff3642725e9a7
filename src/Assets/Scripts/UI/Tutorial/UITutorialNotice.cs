/*
 * Shows or hides a tutorial notice box with a message and an optional next indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITutorialNotice : MonoBehaviour
{
    public GameObject           next;
    public Text                 message;

    public void ShowView(string message, bool showNext = true)
    {
        this.message.text = message;
        this.gameObject.SetActive(true);
        next.SetActive(showNext);
    }

    public void HideView()
    {
        // Deactivates only the box; the next indicator keeps its last state.
        this.gameObject.SetActive(false);
    }
}
