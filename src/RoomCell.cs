/*
 * Walkable cell that stores the Room it belongs to, set with SetRoom and read with GetRoom.
 */
using UnityEngine;

public class RoomCell : WalkableCell
{
	private Room room;

	public Room GetRoom()
	{
		return this.room;
	}

	public void SetRoom(Room r)
	{
		this.room = r;
	}
}
