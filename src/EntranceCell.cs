/*
 * An entrance cell that attaches a door object and forwards move and attack clicks to its
 * building's BuildingView. Whether the entrance means move or attack depends only on whether the
 * building's fraction is 1. The availability checks add fight and lock-state conditions on top of
 * that split.
 */
using System;
using Torretix.Input;

public class EntranceCell : SelectableCell
{
	private EntranceDoor door;

	public override void Init(CellSettings s)
	{
		base.Init(s);
		spriteView.sprite = SpriteBase.GetSprite(settings.baseSpriteName);
		door = GameobjectHelpers.AttachGameObject(base.gameObject, "entranceDoor").GetComponent<EntranceDoor>();
	}

	public void ToggleDoor()
	{
		// The door method name is used exactly as EntranceDoor declares it.
		door.ToogleDoor();
	}

	public override Type GetAssociatedType()
	{
		return typeof(EntranceCell);
	}

	public void Move()
	{
		Location.Instance.layout.GetBuildingView(building).GetComponent<BuildingView>().MoveHereClicked();
	}

	public void Attack()
	{
		Location.Instance.layout.GetBuildingView(building).GetComponent<BuildingView>().OnAttackClicked();
	}

	public bool IsMove()
	{
		return building.fraction == 1;
	}

	public bool IsAttack()
	{
		return !IsMove();
	}

	public ActionAvailability IsMoveAvailable()
	{
                // Move is available only for a fraction 1 building that is not fighting and whose
                // "FuncMoveEmployees" lock state is true.
                return building.fraction == 1 && !building.fightingManager.IsFighting() && LockManager.Instance.GetLockState("FuncMoveEmployees") ? ActionAvailability.AVAILABLE : ActionAvailability.UNAVAILABLE;
	}

	public ActionAvailability IsAttackAvailable()
	{
		// Attack is offered for any building whose fraction is not 1, gated only by the
		// "FuncAttackBuilding" lock state.
		return building.fraction != 1 && LockManager.Instance.GetLockState("FuncAttackBuilding") ? ActionAvailability.AVAILABLE : ActionAvailability.UNAVAILABLE;
	}
}
