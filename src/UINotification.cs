/*
 * Canvas-space counterpart of Notification. Setup sets the text, slides the object by moveAmount
 * over moveTime and fades the colour to transparent white, applying the ease to both tweens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour
{
    [SerializeField]
    Text textMesh;
    [SerializeField]
    Vector3 moveAmount = new Vector3(0, 0);
    [SerializeField]
    float moveTime = 1;
    [SerializeField]
    Ease easeType = Ease.OutQuad;

    public void Setup(string text)
    {
        textMesh.text = text;
        transform.DOMove(transform.position + moveAmount, moveTime).SetEase(easeType);
        DOTween.To(() => textMesh.color, x => textMesh.color = x, new Color(1, 1, 1, 0), moveTime).SetEase(easeType);
    }
    public void Setup(string text, Color color)
    {
        textMesh.color = color;
        Setup(text);
    }
}
