/*
 * Fades the BlurOptimized effect on this object in and out by tweening its blur size. The tweens
 * use unscaled time, so they also run while Time.timeScale is zero.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

[RequireComponent(typeof(BlurOptimized))]
public class BackgroundBlur : SingletonMonoBehaviour<BackgroundBlur>
{
    private BlurOptimized blurEffect;
    
    protected override void Awake()
    {
        base.Awake();
        
        blurEffect = GetComponent<BlurOptimized>();
    }

    public void EnableBlur()
    {
        blurEffect.enabled = true;
        DOTween.To(() => blurEffect.blurSize, x => blurEffect.blurSize = x, 4, 0.4f).SetUpdate(true).SetEase(Ease.OutCubic);
    }

    public void DisableBlur()
    {
        // The blur is switched off only after its size reaches 0. The check skips this if the
        // component was destroyed during the fade.
        DOTween.To(() => blurEffect.blurSize, x => blurEffect.blurSize = x, 0, 0.2f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => {
            if (blurEffect)
                blurEffect.enabled = false;
        });
    }
}
