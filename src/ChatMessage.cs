using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of a dialog: a text bubble, or a choice when its button is used. The text types itself
/// out when the text object carries an AutoTypeText.
/// </summary>
public class ChatMessage : MonoBehaviour
{
    public Button button;

    [SerializeField] private Text messageText;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// needToAnimate overrides whether the text types itself out; null keeps the typer's own
    /// setting.
    /// </summary>
    public void SetMessageText(string text, bool? needToAnimate = null)
    {
        AutoTypeText typer = messageText.GetComponent<AutoTypeText>();
        if (typer != null)
        {
            typer.SetText(text, needToAnimate);
        }
        else
        {
            messageText.text = text;
        }
    }
}
