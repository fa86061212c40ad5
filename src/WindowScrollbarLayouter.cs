/*
 * Widens the window by 8 units while this object is enabled and narrows it by 8 again when it is
 * disabled, keeping the current anchors.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowScrollbarLayouter : MonoBehaviour {
	public RectTransform window;

	private void OnEnable() {
		window.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, window.rect.width + 8);
	}

	private void OnDisable() {
		window.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, window.rect.width - 8);
	}
}
