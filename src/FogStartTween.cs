/*
 * Hides the image as transparent white in Awake, then tweens it to opaque white over one second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class FogStartTween : MonoBehaviour
{
    [SerializeField]
    private Image sprite;
    
    private void Awake()
    {
        sprite.color = new Color(1f, 1f, 1f, 0f);
    }
    
    void Start () {
        DOTween.To(() => sprite.color, x => sprite.color = x, Color.white, 1f);
    }
}
