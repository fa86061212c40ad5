using System;
using UnityEngine;

/// <summary>
/// One grid square of a building: 0.4 wide, floors 0.42 apart, transform.position at its centre
/// (see BuildingLayout.Init). CellFactory sets building and id, then calls Init with the settings.
/// neighbours holds the linked cells: 0 top, 1 right, 2 bottom, 3 left.
/// </summary>
public class Cell : MonoBehaviour
{
	public const float SIZE = 0.4f;
	public const float FLOOR_HEIGHT = 0.42f;

	[NonSerialized]
	public Building building;
	public int id;
	[NonSerialized]
	public CellSettings settings;
	[NonSerialized]
	public Cell[] neighbours = new Cell[4];

	public Cell topNeighbour
	{
		get { return neighbours[0]; }
		set { neighbours[0] = value; }
	}

	public Cell rightNeighbour
	{
		get { return neighbours[1]; }
		set { neighbours[1] = value; }
	}

	public Cell bottomNeighbour
	{
		get { return neighbours[2]; }
		set { neighbours[2] = value; }
	}

	public Cell leftNeighbour
	{
		get { return neighbours[3]; }
		set { neighbours[3] = value; }
	}

	public virtual void Init(CellSettings s)
	{
		settings = s;
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// Called after a neighbour link changed; subclasses refresh their doors and views.
	/// </summary>
	public virtual void UpdateConnection()
	{
	}

	/// <summary>
	/// Where a character stands in this cell: the centre at floor height (the floor is half a cell
	/// below the centre, lifted by BuildingLayout.FLOOR_OFFSET), as rooms and garages place theirs.
	/// </summary>
	public Vector3 CharacterPosition()
	{
		return transform.position + Vector3.down * (SIZE * 0.5f - BuildingLayout.FLOOR_OFFSET);
	}

	/// <summary>
	/// CharacterPosition moved by a random x inside the cell, so characters do not stack.
	/// </summary>
	public Vector3 CharacterPositionXRandomized()
	{
		return CharacterPosition() + Vector3.right * UnityEngine.Random.Range(-SIZE * 0.35f, SIZE * 0.35f);
	}

	/// <summary>
	/// True when p lies in this cell's square: x within half a cell of the centre, y within half a
	/// floor, so the cells of a building cover it without gaps.
	/// </summary>
	public bool ContainsPoint(Vector3 p)
	{
		Vector3 centre = transform.position;
		return Mathf.Abs(p.x - centre.x) <= SIZE * 0.5f && Mathf.Abs(p.y - centre.y) <= FLOOR_HEIGHT * 0.5f;
	}
}
