/*
 * A staff list entry that passes user actions to the StaffManagementWindow. A double click or
 * submit selects the employee, and the Option2 input fires them. When the entry is selected, the
 * navigation bar highlights that employee's building.
 */
using Torretix.UI;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class StaffMangementInfoItem : BaseCharacterManagementWindowItem, IOption2Handler {
    public override void Setup(EmployeeData data)
    {
        // The owning window is assigned before base setup runs.
        myWindow = UIManager.Instance.GetWindow<StaffManagementWindow>();

        base.Setup(data);
    }

    private void SetupButton(Button button, UnityAction onClickAction)
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(onClickAction);
    }

    public override void OnPointerClick(PointerEventData eventData) {
        base.OnPointerClick(eventData);

        // A single click gets only the base behaviour; a second click in quick succession also
        // selects the employee.
        if(eventData.clickCount == 2) {
            ((myWindow as StaffManagementWindow)).SelectEmployee();
        }
    }

    public override void OnSelect(BaseEventData eventData) {
        base.OnSelect(eventData);

        // Clears earlier highlights first, so only this employee's building stays marked.
        if(SingletonMonoBehaviour<NavigationBar>.DoesInstanceExist()) {
            NavigationBar.Instance.ResetHighlights();
            NavigationBar.Instance.Highlight(data.building);
        }
    }

    public void OnOption2(BaseEventData eventData)
    {
        (myWindow as StaffManagementWindow).FireEmployee();
    }

    public override void OnSubmit(BaseEventData eventData) {
        base.OnSubmit(eventData);

        (myWindow as StaffManagementWindow).SelectEmployee();
    }
}
