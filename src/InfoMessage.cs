/*
 * Shows a short text message: Show sets the text and starts a DOTween sequence that fades the
 * canvas group in, waits showTime seconds, fades it out and then hides the view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InfoMessage : SingletonMonoBehaviour<InfoMessage> {

	[SerializeField]
	private Text message;

	[SerializeField]
	private GameObject view;

	[SerializeField]
	private CanvasGroup group;

	[SerializeField]
	private float showTime = 2f;

	private Sequence mySequence;


	public void Show(string messageText) {
		message.text = messageText;
		// A sequence that is still running is killed and its alpha reset to 0, so the new message
		// fades in from invisible rather than from mid-fade.
		if (mySequence != null && mySequence.IsPlaying()) {
			mySequence.Kill();
			group.alpha = 0f;
		}
		FadeSequence();
	}

	private void FadeSequence() {
		view.SetActive(true);
		// SetUpdate(true) runs the sequence on unscaled time, so the message still plays while
		// Time.timeScale is 0.
		mySequence = DOTween.Sequence().SetUpdate(true);
		mySequence.timeScale = 1f;
		mySequence.Append(group.DOFade(1f, 0.2f));
		mySequence.Append(group.DOFade(0f, 0.5f).SetDelay(showTime).OnComplete(()=> {
			view.SetActive(false);
		}));
	}

}
