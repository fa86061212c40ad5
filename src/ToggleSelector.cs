/*
 * While Selected, a full left push on the horizontal axis or a Left press turns the toggle off and
 * sets the slider to 0; a full right push or a Right press turns the toggle on and sets the slider
 * to 1. Either target may be left unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSelector : MonoBehaviour {
	[SerializeField]
	private Toggle toggle = null;

	[SerializeField]
	private Slider slider = null;

	public bool Selected { get; set; }

	private void Update() {
		if (!Selected) {
			return;
		}

		if (InputManager.Input.GetAxis("Horizontal") <= -1 || InputManager.Input.GetButtonDown("Left")) {
			if (toggle != null) {
				toggle.isOn = false;
			}
			if (slider != null) {
				slider.value = 0f;
			}
		}
		if (InputManager.Input.GetAxis("Horizontal") >= 1 || InputManager.Input.GetButtonDown("Right")) {
			if (toggle != null) {
				toggle.isOn = true;
			}
			if (slider != null) {
				slider.value = 1f;
			}
		}
	}
}
