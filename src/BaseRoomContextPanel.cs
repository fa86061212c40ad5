/*
 * Context panel shared by room types. Show stores the room, sets the caption and picture, then
 * runs the base Show. UpdateActions refreshes the upgrade and delete actions registered in Awake
 * with the room's current availability, messages and selling price. While the panel is enabled,
 * the caption is localised again whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;
using Torretix.Input;

public class BaseRoomContextPanel : BaseContextPanel {

	[SerializeField] protected Text caption;
	[SerializeField] protected Image roomImage;
	[SerializeField] protected Button assignedEmployee;

	protected Room room;
	protected ActionSetup upgradeAction = new ActionSetup { name = GameActions.UPGRADE };
	protected ActionSetup deleteAction = new ActionSetup { name = GameActions.DELETE };

	public override void Show(IContextual contextual) {

		// The contextual must be a Room for the calls below.
		room = contextual as Room;

		// Localize ignores its language argument, so passing an empty string just refreshes the
		// caption now.
		Localize(string.Empty);

		roomImage.sprite = SpriteBase.GetSprite(room.GetRoomData().squareSpriteName);
		base.Show(contextual);
	}

	public void SelectAssignedEmployee()
	{
		// Needs an assignable room with an employee in slot 0; otherwise it does nothing.
		if (!room.GetRoomData().isAssignable || !room.HasAssignedEmployee(0)) {
			return;
		}

		EmployeeManager.Instance.SelectEmployee(room.GetAssignedEmployees()[0].GetEmployeeData());
	}

	protected override void Awake() {

		base.Awake();
		actions.Add(upgradeAction.name, upgradeAction);
		actions.Add(deleteAction.name, deleteAction);
	}

	protected void OnEnable() {

		LocalizationManager.Instance.OnLanguageChanged += Localize;
	}

	protected void OnDisable() {

		LocalizationManager.Instance.OnLanguageChanged -= Localize;
	}

	protected virtual void Localize(string lang) {

		caption.text = room.GetRoomData().nameKey.Localize();
	}


	protected override void UpdateActions() {

		base.UpdateActions();

		upgradeAction.name = GameActions.UPGRADE;
		upgradeAction.action = UpgradeRoom;
		upgradeAction.availability = room.IsUpgradeAvailable();
		upgradeAction.inaccessibleMessage = "nt_room_upgrade_inaccessible".Localize();
		upgradeAction.description = "ui_upgrade".Localize();

		deleteAction.name = GameActions.DELETE;
		deleteAction.action = DeleteRoom;
		deleteAction.availability = room.IsDeleteAvailable();
		deleteAction.inaccessibleMessage = "nt_room_delete_inaccessible".Localize();
		// A zero price shows the demolish label; any other price is appended to the sell label, so
		// a price of 150 gives the "ui_sell_for" text followed by 150.
		if(room.GetRoomData().SellingPrice == 0 )
		{
			deleteAction.description = "ui_demolish".Localize();
		} else {
			deleteAction.description = "ui_sell_for".Localize() + room.GetRoomData().SellingPrice;
		}

		if (assignedEmployee != null && room.GetAssignedEmployees().Count > 0) {
			assignedEmployee.gameObject.SetActive(room.HasAssignedEmployee(0)); // Por enquanto trabalhos são apenas para exatamente uma pessoa por vez.
		}
	}

	private void DeleteRoom() {

		room.DeleteRoom();
	}

	private void UpgradeRoom() {

        SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<RoomUpgradesWindow>().SetRoom(room);
	}
}
