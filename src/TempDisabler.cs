/*
 * Shows goToEnable while a gamepad is present and goToDisable otherwise, and hides both while the
 * "FuncSellOrder" lock state is false. It re-evaluates on enable and on each gamepad state event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TempDisabler : MonoBehaviour {
	[SerializeField] GameObject goToDisable;
	[SerializeField] GameObject goToEnable;

	void OnEnable() {
		if(InputManager.DoesInstanceExist()) {
			InputManager.GamepadControlStateUpdated += UpdateView;
			UpdateView(false);
		}
	}
	void OnDisable() {
		if(InputManager.DoesInstanceExist()) {
			InputManager.GamepadControlStateUpdated -= UpdateView;
		}
	}

	/// <summary>
	/// The event argument is ignored; the current IsGamepadPresent value is read instead.
	/// </summary>
	void UpdateView(bool state) {
		if (LockManager.Instance.GetLockState("FuncSellOrder") == false)
		{
			goToDisable.SetActive(false);
			goToEnable.SetActive(false);
			return;
		}

		if(InputManager.IsGamepadPresent == true) {
			goToDisable.SetActive(false);
			goToEnable.SetActive(true);
		}
		else {
			goToDisable.SetActive(true);
			goToEnable.SetActive(false);
		}


	}
}
