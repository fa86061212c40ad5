using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the editor's brush palette (the sub bar that WorldEditorTopBar.FillSubBar fills):
/// a cell type, room, character, decor sprite or building preset. Clicking it makes it the
/// current selection; while selected, a touched editor cell is painted with it (cells and rooms)
/// or gets a character, and decor and buildings are placed with the PlacingPreview. Room and
/// employee presets open their context panel, which edits the preset through GetAssociatedData.
/// </summary>
public class WorldEditorBrush : MonoBehaviour, IUIContainerItem, ISelectable, IContextual
{
	[SerializeField]
	private Text label;

	[SerializeField]
	private Image image;

	[SerializeField]
	private GameObject selection;

	private Settings data;

	public object GetAssociatedData()
	{
		return data;
	}

	public Type GetAssociatedType()
	{
		return data.GetType();
	}

	public void Setup(object itemData, IUIContainer container)
	{
		data = itemData as Settings;
		UpdateState();
	}

	public void UpdateState()
	{
		label.text = data.key;
		Sprite sprite = null;
		if (data is CellSettings)
		{
			sprite = SpriteBase.GetSprite((data as CellSettings).baseSpriteName);
		}
		else if (data is RoomData)
		{
			sprite = SpriteBase.GetSprite((data as RoomData).squareSpriteName);
		}
		else if (data is CharacterData)
		{
			sprite = SpriteBase.GetSprite((data as CharacterData).Preview);
		}
		else if (data is NamedSprite)
		{
			sprite = (data as NamedSprite).sprite;
		}
		image.gameObject.SetActive(sprite != null);
		image.sprite = sprite;
		selection.SetActive(SelectionManager.IsCurrentlySelected(this));
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	/// <summary>
	/// The palette button: selects this brush, or drops it when it is already selected.
	/// </summary>
	public void OnClick()
	{
		if (SelectionManager.IsCurrentlySelected(this))
		{
			SelectionManager.ResetCurrentSelection();
		}
		else
		{
			SelectionManager.RegisterSelection(this);
		}
	}

	/// <summary>
	/// A brush destroyed while selected (its palette cleared) is deselected first, so its context
	/// panel closes with it: SelectionManager drops a destroyed selection without deselecting it.
	/// </summary>
	private void OnDestroy()
	{
		if (SelectionManager.IsCurrentlySelected(this))
		{
			SelectionManager.ResetCurrentSelection();
		}
	}

	#region ISelectable implementation

	public void OnSelect()
	{
		selection.SetActive(true);
		if ((data is RoomData || data is EmployeeData) && ContextPanelController.DoesInstanceExist())
		{
			ContextPanelController.Instance.Show(this);
		}
		else if (data is NamedSprite)
		{
			// Decor goes on the building the camera is over, at the offset the preview reports.
			GameObject view = WorldEditor.Instance.layout.GetBuildingView(Camera.main.transform.position);
			if (view != null)
			{
				string key = data.key;
				WorldEditorBuildingView buildingView = view.GetComponent<WorldEditorBuildingView>();
				PlacingPreview.Setup(view.transform, (data as NamedSprite).sprite, false, (pos, flip) => buildingView.PlaceDecor(pos, key, flip));
			}
		}
		else if (data is BuildingSettings)
		{
			// Buildings stand on the ground line, at the x the preview reports.
			string key = data.key;
			PlacingPreview.Setup(WorldEditor.Instance.transform, null, false, (pos, flip) => WorldEditor.Instance.layout.PlaceBuilding(new Vector3(pos.x, 0f, 0f), key));
		}
	}

	public void OnDeselect()
	{
		selection.SetActive(false);
		if ((data is RoomData || data is EmployeeData) && ContextPanelController.DoesInstanceExist())
		{
			ContextPanelController.Instance.Hide(this);
		}
		else if ((data is NamedSprite || data is BuildingSettings) && PlacingPreview.Instance != null)
		{
			PlacingPreview.Reset();
		}
	}

	/// <summary>
	/// A touched editor cell is painted with a cell type or room (a room of size n takes n cells of
	/// the row from the touched one rightwards), or gets a character placed on it.
	/// </summary>
	public bool TryRespond(ITouchable touchable)
	{
		WorldEditorCell cell = touchable as WorldEditorCell;
		if (cell == null)
		{
			return false;
		}
		if (data is CharacterData)
		{
			cell.building.buildingView.GetComponent<WorldEditorBuildingView>().PlaceCharacter(cell, data as CharacterData);
		}
		else if (data is RoomData)
		{
			PaintRoom(cell, data as RoomData);
		}
		else if (data is CellSettings)
		{
			ClearRoomAt(cell);
			cell.SetCellType(data);
		}
		else
		{
			return false;
		}
		return true;
	}

	#endregion

	private void PaintRoom(WorldEditorCell cell, RoomData room)
	{
		int width = cell.building.buildingSettings.horizontalSize;
		// The room must fit in the touched cell's row.
		if (cell.id % width + room.size > width)
		{
			Debug.LogWarning("[WorldEditorBrush] room " + room.key + " does not fit at cell " + cell.id);
			return;
		}
		WorldEditorCell c = cell;
		for (int i = 0; i < room.size; i++)
		{
			ClearRoomAt(c);
			c = c.rightNeighbour as WorldEditorCell;
		}
		cell.SetCellType(room);
		c = cell;
		for (int i = 1; i < room.size; i++)
		{
			c = c.rightNeighbour as WorldEditorCell;
			c.SetCellType(Database<CellSettings>.GetInstance().GetItem("room_cell"));
		}
	}

	/// <summary>
	/// When cell is part of a room (its first cell holds the RoomData, the others "room_cell"),
	/// turns the whole room back into ground, so no room is left cut.
	/// </summary>
	private static void ClearRoomAt(WorldEditorCell cell)
	{
		WorldEditorCell first = cell;
		while (first != null && !(first.GetCellData() is RoomData) && IsRoomPart(first))
		{
			first = first.leftNeighbour as WorldEditorCell;
		}
		if (first == null || !(first.GetCellData() is RoomData))
		{
			return;
		}
		int size = (first.GetCellData() as RoomData).size;
		CellSettings ground = Database<CellSettings>.GetInstance().GetItem("ground_cell");
		WorldEditorCell c = first;
		for (int i = 0; i < size && c != null; i++)
		{
			WorldEditorCell next = c.rightNeighbour as WorldEditorCell;
			c.SetCellType(ground);
			c = next;
		}
	}

	private static bool IsRoomPart(WorldEditorCell cell)
	{
		CellSettings settings = cell.GetCellData() as CellSettings;
		return settings != null && settings.cellType == typeof(RoomCell);
	}
}
