/*
 * While Selected, moves the slider with the horizontal axis at speed units per second, ignoring
 * axis values whose magnitude is under 0.4.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderSelector : MonoBehaviour {
	[SerializeField]
	private float speed;

	[SerializeField]
	private Slider slider;

	public bool Selected { get; set; }

	private void Update() {
		if (!Selected) {
			return;
		}

		if (Mathf.Abs(InputManager.Input.GetAxisRaw("Horizontal")) < 0.4f) {
			return;
		}

		slider.value += InputManager.Input.GetAxisRaw("Horizontal") * Time.deltaTime * speed;
	}
}
