/*
 * Plays the button-click sound each time this UI element becomes selected, by default only while a
 * gamepad is present.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectionSound : MonoBehaviour, ISelectHandler {
	public bool gamepadOnly = true;

	public void OnSelect(BaseEventData eventData) {
		if (gamepadOnly && !InputManager.IsGamepadPresent) {
			return;
		}
		MusicController.Instance.PlayOnButtonClickSound();
	}
}
