/*
 * Binds one input action either to the gamepad hint list or to a clickable on-screen button,
 * switching whenever gamepad presence changes. On enable the handler subscribes to
 * GamepadControlStateUpdated and applies the current state at once. The IActionControlled
 * component on the same object supplies the ActionSetup for actionName. That setup carries the
 * label, the availability, the message shown when the action is inaccessible, and the callback.
 */
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torretix.Input {
	public class ActionSetup {
		public int name;
		public string description;
		public string inaccessibleMessage;
		public ActionAvailability availability;
		public Action action;
	}

	public class BaseActionHandler : MonoBehaviour {
		[SerializeField]
		protected Button button;
		[SerializeField]
		protected Text buttonLabel;
		[SerializeField]
		protected Color inaccessibleColor = new Color(1f, 1f, 1f, 0.5f);
		[SerializeField, ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int actionName;

		private IActionControlled actionControlled;
		private ActionSetup actionSetup;

		private Image buttonImage;
		private Color normalColor;

		protected virtual void Awake() {
			actionControlled = GetComponent<IActionControlled>();
			if (button != null) {
				buttonImage = button.GetComponent<Image>();
				// The button's own tint is kept so it can be restored after the button has been
				// shown as inaccessible.
				normalColor = buttonImage.color;
			}
		}

		protected virtual void OnEnable() {
			if (InputManager.DoesInstanceExist()) {
				InputManager.GamepadControlStateUpdated += UpdateActionSetup;
			}
			UpdateActionSetup(InputManager.IsGamepadPresent);
		}

		protected virtual void OnDisable() {
			if (InputManager.DoesInstanceExist()) {
				InputManager.GamepadControlStateUpdated -= UpdateActionSetup;
			}
			// Removes the hint from the gamepad list so a disabled handler leaves no stale entry
			// behind.
			GamepadControls.Instance.RemoveAction(actionSetup);
		}

		protected virtual void UpdateActionSetup(bool gamepad) {
			// The setup is fetched again on every update, so changes to its availability or label
			// show up on the next state change.
			actionSetup = actionControlled.GetActionSetup(actionName);
			if (gamepad) {
				if (button != null) {
					button.gameObject.SetActive(false);
				}
				GamepadControls.Instance.AddAction(actionSetup);
				return;
			}
			if (button != null) {
				// Clearing the listeners first keeps repeated updates from stacking click handlers
				// on the button.
				button.onClick.RemoveAllListeners();
				if (actionSetup.availability == ActionAvailability.AVAILABLE) {
					buttonImage.color = normalColor;
					button.onClick.AddListener(() => {
						actionSetup.action();
					});
					button.gameObject.SetActive(true);
				}
				else if (actionSetup.availability == ActionAvailability.INACCESSIBLE) {
					buttonImage.color = inaccessibleColor;
					button.onClick.AddListener(() => {
						InfoMessage.Instance.Show(actionSetup.inaccessibleMessage);
					});
					button.gameObject.SetActive(true);
				}
				else {
					// Any other availability hides the button.
					button.gameObject.SetActive(false);
				}
			}
			if (buttonLabel != null) {
				buttonLabel.text = actionSetup.description;
			}
			// In mouse mode the action is taken off the gamepad list, so it appears only as a
			// button.
			GamepadControls.Instance.RemoveAction(actionSetup);
		}
	}
}
