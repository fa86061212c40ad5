/*
 * Serializable containers for a building's layout, characters and decor, each with a Clone that
 * builds a new instance from lists returned by HelperClass.CloneSettings or HelperClass.Clone.
 * Decor data is kept as three parallel lists in which one index names one decor item's position,
 * id and flip. The reorder and remove methods edit all three lists at the same index so they stay
 * aligned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingLayoutData
{
	public BuildingLayoutData()
	{
		this.cellSettings = new List<CellSettings>();
		this.roomData = new List<RoomData>();
	}

	public BuildingLayoutData Clone()
	{
		return new BuildingLayoutData
		{
			cellSettings = HelperClass.CloneSettings<CellSettings>(this.cellSettings),
			roomData = HelperClass.CloneSettings<RoomData>(this.roomData)
		};
	}

	public List<CellSettings> cellSettings;

	public List<RoomData> roomData;
}

[Serializable]
public class BuildingCharacterData
{
	public BuildingCharacterData()
	{
		this.charData = new List<CharacterData>();
		this.charAssignments = new List<int>();
		this.charPositions = new List<Vector3>();
	}

	public BuildingCharacterData Clone()
	{
		return new BuildingCharacterData
		{
			charData = HelperClass.CloneSettings<CharacterData>(this.charData),
			charAssignments = HelperClass.Clone<int>(this.charAssignments),
			charPositions = HelperClass.Clone<Vector3>(this.charPositions)
		};
	}

	public List<CharacterData> charData;

	public List<int> charAssignments;

	public List<Vector3> charPositions;
}

[Serializable]
public class BuildingDecorData
{
	public BuildingDecorData()
	{
		this.decorPos = new List<Vector3>();
		this.decorId = new List<string>();
		this.decorFlip = new List<bool>();
	}

	public BuildingDecorData Clone()
	{
		return new BuildingDecorData
		{
			decorId = HelperClass.Clone<string>(this.decorId),
			decorPos = HelperClass.Clone<Vector3>(this.decorPos),
			decorFlip = HelperClass.Clone<bool>(this.decorFlip)
		};
	}

	public void Flip(int index)
	{
		// Toggles the flip flag for one decor item; position and id stay as they are.
		this.decorFlip[index] = !this.decorFlip[index];
	}

	public void MoveUp(int index)
	{
		// Index 0 is already first, so nothing moves. For example, MoveUp(2) takes item 2 out and
		// reinserts it at 1, and the old item 1 shifts to 2.
		if (index > 0)
		{
			Vector3 pos = this.decorPos[index];
			// Each list is moved by the same remove-then-insert step; skipping any one of them
			// would pair a position with another item's id or flip.
			this.decorPos.RemoveAt(index);
			this.decorPos.Insert(index - 1, pos);
			string id = this.decorId[index];
			this.decorId.RemoveAt(index);
			this.decorId.Insert(index - 1, id);
			bool flip = this.decorFlip[index];
			this.decorFlip.RemoveAt(index);
			this.decorFlip.Insert(index - 1, flip);
		}
	}

	public void MoveDown(int index)
	{
		// The last item can't go further down. For example, with 3 items MoveDown(2) does nothing,
		// while MoveDown(1) swaps items 1 and 2.
		if (index < this.decorPos.Count - 1)
		{
			Vector3 pos = this.decorPos[index];
			this.decorPos.RemoveAt(index);
			this.decorPos.Insert(index + 1, pos);
			string id = this.decorId[index];
			this.decorId.RemoveAt(index);
			this.decorId.Insert(index + 1, id);
			bool flip = this.decorFlip[index];
			this.decorFlip.RemoveAt(index);
			this.decorFlip.Insert(index + 1, flip);
		}
	}

	public void Remove(int index)
	{
		// An out-of-range index makes this first RemoveAt throw before any list changes, so the
		// lists stay aligned.
		this.decorPos.RemoveAt(index);
		this.decorId.RemoveAt(index);
		this.decorFlip.RemoveAt(index);
	}

	/// <summary>
	/// Entry i here, in decorId and in decorFlip all describe the same decor item.
	/// </summary>
	public List<Vector3> decorPos;

	public List<string> decorId;

	public List<bool> decorFlip;
}
