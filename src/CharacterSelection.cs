/*
 * Holds the one selected character and sends it on gamepad input. SelectCharacter waits to the end
 * of the frame and replaces any earlier selection. It then registers the Employee with
 * SelectionManager, selects the character's cell or room in InputManager, shows its context panel
 * and adds a deselect prompt. Each frame, Submit makes the character respond to the UI-selected
 * room or cell, and Cancel drops the selection. DeselectCurrentCharacter undoes the panel, HUD and
 * prompt steps, and it also runs when gamepad control is turned off.
 */
using System.Collections;
using Torretix.UI;
using Torretix.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CharacterSelection : SingletonMonoBehaviour<CharacterSelection> {

	public Character selectedCharacter;

	private Cell selectedCell;

	private ActionSetup moveAction;
	private ActionSetup deselectAction;

	public bool IsCharacterSelected() {
		return selectedCharacter != null;
	}

	/// <summary>
	/// Sets the field only, with no panel, HUD or gamepad prompt, unlike SelectCharacter.
	/// </summary>
	public void RegisterCharacter( Character character ) {
		selectedCharacter = character;
	}

	/// <summary>
	/// Built once, so the same deselectAction instance is added on selection and removed on
	/// deselection.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		moveAction = new ActionSetup();
		moveAction.name = ButtonEnum.Submit;
		moveAction.action = null;
		moveAction.description = "ui_go_move".Localize();
		moveAction.availability = ActionAvailability.AVAILABLE;

		deselectAction = new ActionSetup();
		deselectAction.name = ButtonEnum.Cancel;
		deselectAction.action = null;
		deselectAction.description = "ui_deselect_character".Localize();
		deselectAction.availability = ActionAvailability.AVAILABLE;
	}

	public ActionSetup GetMoveAction() {
		return moveAction;
	}
	
	public void OnEnable() {
		InputManager.GamepadControlDisabled += ResetSelection;
	}

	public void OnDisable() {
		InputManager.GamepadControlDisabled -= ResetSelection;
	}

	/// <summary>
	/// Also clears SelectionManager's selection, but only when a character was selected.
	/// </summary>
	private void ResetSelection() {
		if ( selectedCharacter == null ) {
			return;
		}

		DeselectCurrentCharacter();
		SelectionManager.ResetCurrentSelection();
	}

	public void SelectCharacter( Character character ) {
		StartCoroutine( SelectCharacterCoroutine(character) );
	}
	
	/// <summary>
	/// The checks run after the wait, so they see the end-of-frame state; selecting the current
	/// character again does nothing.
	/// </summary>
	IEnumerator SelectCharacterCoroutine( Character character ) {
		// without this wait, character sometimes cannot be selected next frame..
		yield return new WaitForEndOfFrame();

		if ( character == null ) {
			yield break;
		}

		if ( selectedCharacter == character ) {
			yield break;
		}

		if ( selectedCharacter != null ) {
			DeselectCurrentCharacter();
		}

		SelectionManager.RegisterSelection(character.GetComponent<Employee>());

		selectedCharacter = character;
		selectedCell = character.GetCurrentCell();

		// A room cell selects its room's object instead of the cell's.
		InputManager.Select(selectedCell is RoomCell ? ( selectedCell as RoomCell ).GetRoom().gameObject : selectedCell.gameObject);
		character.GetComponent<CharacterHUD>().OnSelect();

		ContextPanelController.Instance.Show(character.GetComponent<Employee>());

		GamepadControls.Instance.AddAction(deselectAction);
	}
	
	public void DeselectCurrentCharacter() {

		if ( selectedCharacter == null ) {
			return;
		}

		ContextPanelController.Instance.Hide(selectedCharacter.GetComponent<Employee>());
		selectedCharacter.GetComponent<CharacterHUD>().OnDeselect();

		selectedCharacter = null;

		GamepadControls.Instance.RemoveAction(deselectAction);
	}

	private void DeselectCurrentRoom() {
		if ( EventSystem.current.currentSelectedGameObject == null ) {
			return;
		}

		SelectableCell selectableCell = EventSystem.current.currentSelectedGameObject.GetComponent<SelectableCell>();
		Room room = EventSystem.current.currentSelectedGameObject.GetComponent<Room>();

		if( selectableCell != null)
		{
			selectableCell.OnDeselect();
		}

		if( room != null )
		{
			room.OnDeselect();
		}
	}

	protected void Update() {
		

		// Submit and Cancel are acted on only while a character is selected.
		if ( IsCharacterSelected() && IsAnyRoomCellSelected() && InputManager.Input.GetButtonDown("Submit") ) {
			MoveCharacter();
		}

		if (IsCharacterSelected() && IsAnyRoomCellSelected() && InputManager.Input.GetButtonDown("Cancel"))
		{
			DeselectCurrentCharacter();
			DeselectCurrentRoom();
		}
	}

	/// <summary>
	/// Reads the UI's current selection, and a Room takes priority over a cell. The target is
	/// deselected after the order, and the move arrow is cleared in every case.
	/// </summary>
	private void MoveCharacter() {
		Cell selectedCell = EventSystem.current.currentSelectedGameObject.GetComponent<Cell>();
		Room selectedRoom = EventSystem.current.currentSelectedGameObject.GetComponent<Room>();
		Employee character = selectedCharacter.GetComponent<Employee>();

		if ( selectedRoom != null ) {
			character.TryRespond(selectedRoom);
			selectedRoom.OnDeselect();
		} else if ( selectedCell is VisibleCell ) {
			character.TryRespond(selectedCell as SelectableCell);
			(selectedCell as SelectableCell).OnDeselect();
		}

		DeselectCurrentCharacter();
		CursorManager.Instance.ClearArrow();
	}

	private bool IsAnyRoomCellSelected() {
		return true;
	}
}
