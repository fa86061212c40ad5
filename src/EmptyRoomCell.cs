/*
 * An empty room slot that offers a build action. Init picks the sprite and prepares a reusable
 * Submit action once. OnSelect shows that action on the shared RoomActionButton only when every
 * condition holds. Running the action opens the room shop bound to this cell.
 */
using System;
using Torretix.Input;
using UnityEngine;
using UnityEngine.UI;

public class EmptyRoomCell : HollowedCell
{
	private ActionSetup action;

	public override void Init(CellSettings s)
	{
		base.Init(s);
		// Cells on the upper floor use a variant sprite whose name has "_hall" replaced by
		// "_hall-upper".
		if (building.layout.IsInUpperFloor(id))
		{
			spriteView.sprite = SpriteBase.GetSprite(settings.baseSpriteName.Replace("_hall", "_hall-upper"));
		}
		else
		{
			spriteView.sprite = SpriteBase.GetSprite(settings.baseSpriteName);
		}
		action = new ActionSetup();
		action.name = RewiredConsts.Action.Submit;
		action.action = delegate
		{
			// Toggles the room shop window, hands it this cell, then closes the floating action
			// button.
			SingletonMonoBehaviour<Torretix.UI.UIManager>.Instance.ToggleWindow<RoomShopWindow>().SetBuildingCell(this);
			RoomActionButton.Instance.Close();
		};
		action.availability = ActionAvailability.AVAILABLE;
	}

	public override void OnSelect()
	{
		// Unity's overloaded equality makes this true once the component is destroyed, so
		// selecting a destroyed cell does nothing.
		if (this == null)
		{
			return;
		}
		base.OnSelect();
		if (SingletonMonoBehaviour<CharacterSelection>.Instance.IsCharacterSelected())
		{
			return;
		}
		if (!LockManager.Instance.GetLockState("FuncRoomConstruction"))
		{
			return;
		}
		// The build button appears only for a fraction 1 building that is not fighting, when this
		// cell has no progress view, and when the current location defines at least one room.
		if (building.fraction == 1 && !building.fightingManager.IsFighting() && cellProgressView == null && Location.Instance.currentLocationSettings.rooms.Count > 0)
		{
			action.description = LocalizationExtensions.Localize("ui_action_build");
			RoomActionButton.Instance.SetAction(action, base.transform.position + Vector3.up * 0.22f, Database<KeyColorPair>.GetInstance().GetItem("roombutton_normal").color);
		}
	}

	public override Type GetAssociatedType()
	{
		return typeof(EmptyRoomCell);
	}
}
