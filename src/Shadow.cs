/*
 * Fades an overlay image toward darkColor and back to clear, activating the image before the fade
 * in and deactivating it once the fade out completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Shadow : MonoBehaviour {
	[SerializeField]
	private Color darkColor;
	[SerializeField]
	private Image shadow;


	public void FadeIn() {
		if (shadow != null) {
			// Only the fade out is tweened with the image as its target, so this kills it and its
			// deactivating callback.
			DOTween.Kill(shadow);
			shadow.gameObject.SetActive(true);
			DOTween.To(() => shadow.color, x => shadow.color = x, darkColor, 0.4f).SetUpdate(true).SetEase(Ease.OutCubic);
		}
	}

	public void FadeOut() {
		if (shadow != null) {
			DOTween.To(() => shadow.color, x => shadow.color = x, Color.clear, 0.2f).SetTarget(shadow).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => { shadow.gameObject.SetActive(false); });
		}
	}
}
