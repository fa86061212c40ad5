/*
 * On submit, starts a movement transaction that moves the selected characters to the target
 * building and closes the window, or shows a notice when no character is selected.
 */
using Rewired;

public class MoveCharactersWindow : BaseCharactersTransitionWindow {
    protected override void Submit(InputActionEventData data) {
        base.Submit(data);
        if(charactersList.Count > 0) {
            new CharacterMovementTransaction(charactersList, targetBuilding);
            SingletonMonoBehaviour<Torretix.UI.UIManager>.Instance.CloseActiveWindow(dropFocus: true);
        } else {
            SingletonMonoBehaviour<InfoMessage>.Instance.Show(LocalizationExtensions.Localize("nt_select_characters_first"));
        }
    }
}
