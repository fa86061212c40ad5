/*
 * A cell that can be walked through. On init, cells below the upper floor get a fog view and
 * optionally a dig tile, while upper-floor cells are tagged "Basement". Each connection update
 * rebuilds the door group from the current right neighbour and destroys any roof object. The fog
 * toggles act only on cells outside the upper floor.
 */
using System;
using UnityEngine;

public class WalkableCell : Cell
{
	protected SpriteRenderer fogView;
	protected GameObject roof;
	protected GameObject doorGroup;

	public override void Init(CellSettings s)
	{
		base.Init(s);
		// Upper-floor cells never get a fogView, which is why EnableFog and DisableFog repeat this
		// check before touching it.
		if (base.building.layout.IsInUpperFloor(this.id))
		{
			base.tag = "Basement";
		}
		else
		{
			this.fogView = GameobjectHelpers.AttachGameObject(this.gameObject, "fogView").GetComponent<SpriteRenderer>();
			// Fog starts hidden for buildings whose fraction is not 1.
			if (this.building.fraction != 1)
			{
				this.DisableFog();
			}
			if (WorldEditor.Instance || LockManager.Instance.GetLockState("FuncMutable"))
			{
				GameObject digTileView = GameobjectHelpers.AttachGameObject(this.gameObject, "digTileView");
				digTileView.GetComponent<SpriteRenderer>().sprite = Database<NamedSprite>.GetInstance().GetItem(Location.Instance.currentLocationSettings.background.groundDigTile).sprite;
				digTileView.transform.localPosition = new Vector3(-0.325f, -0.325f, 0f);
			}
		}
	}

	public override void UpdateConnection()
	{
		base.UpdateConnection();
		// The new door group is built before the old one is destroyed, and then replaces it.
		GameObject newDoorGroup = this.PlaceDoors();
		if (this.doorGroup != null)
		{
			UnityEngine.Object.Destroy(this.doorGroup);
			this.doorGroup = null;
		}
		this.doorGroup = newDoorGroup;
		if (this.roof != null)
		{
			UnityEngine.Object.Destroy(this.roof);
		}
	}

	public GameObject PlaceDoors()
	{
		GameObject group = GameobjectHelpers.AttachEmpty(this.gameObject);
		group.name = "DoorGroup";
		// A door goes only on the right side, so each shared wall is handled by its left cell. It
		// is skipped when both cells are RoomCells of the same room.
		if (this.rightNeighbour is WalkableCell && !(this is RoomCell && this.rightNeighbour is RoomCell && (this as RoomCell).GetRoom() == (this.rightNeighbour as RoomCell).GetRoom()))
		{
			GameobjectHelpers.AttachGameObject(group, "slideDoorView").transform.localPosition = new Vector3(0.2f, 0f, 0f);
		}
		return group;
	}

	public void EnableFog()
	{
		if (!base.building.layout.IsInUpperFloor(this.id))
		{
			this.fogView.gameObject.SetActive(true);
		}
	}

	public void DisableFog()
	{
		if (!base.building.layout.IsInUpperFloor(this.id))
		{
			this.fogView.gameObject.SetActive(false);
		}
	}
}
