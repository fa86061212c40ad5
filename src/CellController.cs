/*
 * Holds the per-cell settings read from streamed data, plus a static factory that builds cell and
 * room GameObjects under a building's view. UpgradeCell swaps a cell for a new type in place. The
 * new cell keeps the old id and position, takes over the neighbour links in both directions and
 * takes the old cell's slot in layout.cells. Then the neighbours and the new cell refresh their
 * connections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class CellSettings : StreamedSettings
{
	public Type cellType;
	public bool ignored;

	public string baseSpriteName;
	public string groupSpriteName;

	[JsonIgnore]
	public string groupSpriteNameOld => baseSpriteName.GetBetweenOrItself("_");

	/// <summary>
	/// groupSpriteName wins when set, so "stone" gives "brush_stone"; otherwise the name derived
	/// from baseSpriteName is used.
	/// </summary>
	[JsonIgnore]
	public string brushSpriteName => "brush_" + (string.IsNullOrEmpty(groupSpriteName) ? groupSpriteNameOld : groupSpriteName);
}

public static class CellFactory
{
    public static T CreateCell<T>(CellSettings settings, Building building, int id, Vector3 pos)
        where T : Cell
    {
        var go = new GameObject();

        // RoomCell and GroundCell objects get no Selectable component. All other cell types get
        // one.
        if(typeof(T) != typeof(RoomCell) && typeof(T) != typeof(GroundCell))
        {
            go.AddComponent<Selectable>();
        }
        
        var content = go.AddComponent<T>();

        content.name = typeof(T).ToString();

        content.transform.position = pos;
        content.transform.parent = building.buildingView.transform;

        content.building = building;
        content.id = id;

        // Init runs last, after building, id and transform are set, because overrides such as
        // HollowedCell.Init read building.layout.
        content.Init(settings);

        return content;
    }

	public static Room CreateRoom(Building building, Vector3 pos, RoomData roomData, List<RoomCell> cells, bool immediate)
	{
		var go = new GameObject();
		go.AddComponent<Selectable>();
        var content = go.AddComponent<Room>();

		// Components are set up from roomData before Setup, so Setup can already use them.
		roomData.SetupComponents(content);

		content.transform.position = pos;
        content.transform.parent = building.buildingView.transform;

		content.Setup(roomData, building, cells, immediate);

		return content;
	}

    public static T UpgradeCell<T>(Cell cell, CellSettings settings, bool immediate = false)
        where T : Cell
    {
        BuildingLayout layout = cell.building.layout;

        T newCell = CreateCell<T>(settings, cell.building, cell.id, cell.transform.position);

        newCell.neighbours = cell.neighbours;

        if (newCell.leftNeighbour)
            newCell.leftNeighbour.rightNeighbour = newCell;

        if (newCell.rightNeighbour)
            newCell.rightNeighbour.leftNeighbour = newCell;

        if (newCell.topNeighbour)
            newCell.topNeighbour.bottomNeighbour = newCell;

        if (newCell.bottomNeighbour)
            newCell.bottomNeighbour.topNeighbour = newCell;

        // Removing and inserting at the same index keeps every other cell's position in the list.
        // This relies on cell.id matching its index in layout.cells.
        layout.cells.RemoveAt(cell.id);

        if (layout.selectables.Contains(cell.GetComponent<Selectable>()))
        {
            layout.selectables.Remove(cell.GetComponent<Selectable>());
        }

        UnityEngine.Object.Destroy(cell.gameObject);

        layout.cells.Insert(newCell.id, newCell);

        // we need to refresh all neighbours connections after this cell was updated
        foreach(Cell c in newCell.neighbours)
        {
            if(c)
            {
                c.UpdateConnection();
            }
        }

        // The new cell refreshes its own connection after its neighbours have pointed back to it.
        newCell.UpdateConnection();

        return newCell;
    }
}
