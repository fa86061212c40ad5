/*
 * Progress bar whose value is stored by SetProgress and copied into the slider every frame; Setup
 * resets the progress to 0, sizes the slider and tints the fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlicedProgressBar : MonoBehaviour {
	[SerializeField]
	private Slider slider;

	[SerializeField]
	private Image fill;

	private float progress = 0f;

	public void Setup(Vector2 size, Color color) {
		progress = 0f;
		slider.GetComponent<RectTransform>().sizeDelta = size;
		fill.color = color;
	}

	public void SetProgress(float prog) {
		progress = prog;
	}

	public float GetProgress() {
		return progress;
	}

	private void Update() {
		slider.value = progress;
	}

}
