/*
 * Shows a marker on this button while it is selected with a gamepad and adds a Submit hint,
 * labelled with the localized actionString, to the gamepad controls. Selecting also plays a sound
 * and reports the button to the nearest IHaveIndexElements among its parents. Deselecting hides
 * the marker and removes the hint.
 */
using Torretix.Input;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISelectionSign : MonoBehaviour, ISelectHandler, IDeselectHandler {

	[SerializeField]
	private GameObject selectionSign;

	[SerializeField]
	private string actionString;

	private ISelectable prevSelection;
	private ActionSetup action;
	private Button button;
	private IHaveIndexElements container;

	private void Awake() {
		container = GetComponentInParent<IHaveIndexElements>();
		button = GetComponent<Button>();
		action = new ActionSetup {
			name = RewiredConsts.Action.Submit,
			availability = ActionAvailability.AVAILABLE,
			description = actionString.Localize()
		};
	}


	public void OnSelect(BaseEventData eventData) {
		// The label is localized again on every selection, so the hint follows a language change
		// made after Awake.
		action.description = actionString.Localize();
		AudioController.Play("Selection");
		
		if (InputManager.IsGamepadPresent) {
			prevSelection = SelectionManager.GetCurrentSelection();
			if (prevSelection != null) {
				SelectionManager.ResetCurrentSelection();
			}
			GamepadControls.Instance.AddAction(action);
			selectionSign.SetActive(true);
		}

		if (container != null) {
			container.UpdateCurrSelectedElementIndex(button);
		}
	}

	public void OnDeselect(BaseEventData eventData) {
		selectionSign.SetActive(false);
		GamepadControls.Instance.RemoveAction(action);
	}
}
