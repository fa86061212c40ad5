/*
 * While Selected, horizontal input sends a submit event to the left or right button, as if that
 * button had been pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TwoButtonSelector : MonoBehaviour {
	[SerializeField]
	private Button leftButton, rightButton;

	/// <summary>
	/// Time of the last submitted change; a full axis push fires again only after more than 0.3
	/// seconds have passed since this time.
	/// </summary>
	private float lastChangeTime;

	public bool Selected { get; set; }

	private void Update() {
		if (!Selected) {
			return;
		}

		if (Time.time - lastChangeTime > 0.3f &&
			InputManager.Input.GetAxis("Horizontal") <= -1 || InputManager.Input.GetButtonDown("Left")) {
			ExecuteEvents.Execute(leftButton.gameObject, null, ExecuteEvents.submitHandler);
			lastChangeTime = Time.time;
		}
		if (Time.time - lastChangeTime > 0.3f && 
			InputManager.Input.GetAxis("Horizontal") >= 1 || InputManager.Input.GetButtonDown("Right")) {
			ExecuteEvents.Execute(rightButton.gameObject, null, ExecuteEvents.submitHandler);
			lastChangeTime = Time.time;
		}
	}
}
