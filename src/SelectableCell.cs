/*
 * Makes a visible cell selectable by gamepad focus and touch. Init builds two highlight objects
 * and a collider. OnSelect shows the move-target highlight when a character is selected on
 * gamepad, or otherwise the general highlight and the context panel; OnDeselect undoes both. While
 * enabled, the cell listens to SelectionManager's event so it can take input focus when it is
 * chosen.
 */
using Torretix;
using Torretix.Input;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectableCell : VisibleCell, ISelectable, IContextual, ITouchable {
    
    #region fields

    /// <summary>
    /// Both highlights are created in Init, so Init must run before OnSelect can show either one.
    /// </summary>
    private GameObject selection, selectionForCharacter;

    #endregion

    #region methods

    public override void Init(CellSettings s) {
        base.Init(s);
        selection = GameobjectHelpers.AttachGameObject(gameObject, "roomSelection");
        selection.transform.localScale *= .01f;
        selectionForCharacter = GameobjectHelpers.AttachGameObject(gameObject, "roomSelectionForCharacter");
        gameObject.AddComponent<BoxCollider>().size = new Vector3(.4f, .4f, 0f);
    }

    private void OnEnable() {
        SelectionManager.selectedEvent += SelectAfterRegistration;
    }

    private void OnDisable() {
        SelectionManager.selectedEvent -= SelectAfterRegistration;
    }

    private void SelectAfterRegistration(ISelectable ise) {
        // Reacts only to events for this cell. It skips the call while the event system is already
        // selecting, so taking focus does not start a second selection.
        if (ReferenceEquals(ise, this) && !EventSystem.current.alreadySelecting) {
            InputManager.Select(gameObject);
        }
    }

    #endregion

    #region ISelectable implementation
    
    public void OnSelect(BaseEventData eventData) {
        // Gamepad focus is registered with SelectionManager only if this cell is not already the
        // current selection, so it is not registered twice.
        if (InputManager.IsGamepadPresent && !ReferenceEquals(SelectionManager.GetCurrentSelection(), this)) {
            SelectionManager.RegisterSelection(this);
        }
    }
    
    public virtual void OnSelect() {
        // Unity's null check is true once the component is destroyed, so late calls do nothing.
        if (this == null) {
            return;
        }
        if (SingletonMonoBehaviour<CharacterSelection>.Instance.IsCharacterSelected() && InputManager.IsGamepadPresent) {
            // Only characters whose fraction is 1 can use the cell as a move target. For any other
            // character the cell shows no highlight.
            if (SingletonMonoBehaviour<CharacterSelection>.Instance.selectedCharacter.GetData().fraction != 1) {
                return;
            }
            selectionForCharacter.gameObject.SetActive(true);
            ActionSetup actionSetup = SingletonMonoBehaviour<CharacterSelection>.Instance.GetMoveAction();
            actionSetup.description = "ui_go_move".Localize();
            SingletonMonoBehaviour<GamepadControls>.Instance.AddAction(actionSetup);
        } else {
            selection.gameObject.SetActive(true);
            SingletonMonoBehaviour<ContextPanelController>.Instance.Show(this);
        }
    }
    
    public virtual void OnDeselect() {
        if (this == null) {
            return;
        }
        if (selection && selection.gameObject) {
            selection.gameObject.SetActive(false);
        }
        if (selectionForCharacter && selectionForCharacter.gameObject) {
            selectionForCharacter.gameObject.SetActive(false);
        }
        SingletonMonoBehaviour<GamepadControls>.Instance.RemoveAction(SingletonMonoBehaviour<CharacterSelection>.Instance.GetMoveAction());
        if (SingletonMonoBehaviour<ContextPanelController>.DoesInstanceExist()) {
            SingletonMonoBehaviour<ContextPanelController>.Instance.Hide(this);
        }
    }

    #endregion

    #region ITouchable implementation

    public virtual bool TryRespond(ITouchable touchable) {
        return false;
    }

    public virtual void ProcessTouch(Vector3 pos) {
        // If SelectionManager gives no response to the touch, the touch toggles selection: an
        // unselected cell is registered, and a selected one clears the current selection.
        if (!SelectionManager.TryGetResponse(this)) {
            if (!SelectionManager.IsCurrentlySelected(this)) {
                SelectionManager.RegisterSelection(this);
            } else {
                SelectionManager.ResetCurrentSelection();
            }
        }
    }

    #endregion

    #region IContextual implementation

    public virtual System.Type GetAssociatedType() {
        return typeof(SelectableCell);
    }

    #endregion
}
