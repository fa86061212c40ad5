/*
 * Floating world-space text. Setup writes the text, slides the object by moveAmount over moveTime
 * with the chosen ease, and fades the text colour to transparent white over the same time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    [SerializeField]
    Text notificationText;
    [SerializeField]
    Vector3 moveAmount = new Vector3(0, 0);
    [SerializeField]
    float moveTime = 1;
    [SerializeField]
    Ease easeType = Ease.OutQuad;

    public void Setup(string text)
    {
        notificationText.text = text;
        transform.DOMove(transform.position + moveAmount, moveTime).SetEase(easeType);
        DOTween.To(() => notificationText.color, x => notificationText.color = x, new Color(1, 1, 1, 0), moveTime);
    }
    /// <summary>
    /// The colour is set first so the fade starts from it.
    /// </summary>
    public void Setup(string text, Color color)
    {
        notificationText.color = color;
        Setup(text);
    }
}
