/*
 * Models item storage as grids of capped cells, each holding one item type, and draws one sprite
 * per stored item. StorageCell raises its event with the new count on every update.
 * StorageCellView listens to that event and adds or removes sprites to match, and StorageView
 * builds one such view per model cell. StorageManager sums stock across storage rooms, fills and
 * drains rooms in list order, and subtracts per-type reservations from what callers may take.
 * ScheduledEvent and TimeManagerData hold timing values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StorageCell
{
	/// <summary>
	/// Raised by UpdateQuantity with the new count.
	/// </summary>
	public event System.Action<int> cellModifiedEvent;
	public StoragableType itemType;
	public int cellLimit;
	public int itemCount;

	public StorageCell(int limit)
	{
		cellLimit = limit;
		itemType = StoragableType.Empty;
	}

	public int GetFreeSpace()
	{
		return cellLimit - itemCount;
	}

	public int GetItemCount()
	{
		return itemCount;
	}

	/// <summary>
	/// Setting zero also marks the cell Empty so that any type can claim it. A nonzero value keeps
	/// the current type, so callers set itemType first when filling an empty cell.
	/// </summary>
	public void UpdateQuantity(int quantity)
	{
		if (quantity == 0)
		{
			itemType = StoragableType.Empty;
		}
		itemCount = quantity;
		if (cellModifiedEvent != null)
		{
			cellModifiedEvent(quantity);
		}
	}
}


public class StorageCellView
{
	GameObject parent;
	Vector3 position;
	int orderLayer;
	float viewOffset;
	int viewCount;
	int quantity;
	string sortingLayerName;
	StorageCell cell;

	List<GameObject> views;

	/// <summary>
	/// Subscribes to the cell and syncs at once. Because quantity starts at 0, a cell that already
	/// holds 3 items gets 3 sprites right away.
	/// </summary>
	public StorageCellView(GameObject parentGO, float x, float y, int order, float offset, string sortingLayer, StorageCell c)
	{
		views = new List<GameObject>();
		parent = parentGO;
		position = new Vector3(x, y, 0.0f);
		orderLayer = order;
		viewOffset = offset;
		sortingLayerName = sortingLayer;
		cell = c;
		cell.cellModifiedEvent += UpdateQuantity;
		UpdateQuantity(cell.GetItemCount());
	}

	public List<SpriteRenderer> GetViews()
	{
		List<SpriteRenderer> renderers = new List<SpriteRenderer>();
		foreach (GameObject go in views)
		{
			renderers.Add(go.GetComponent<SpriteRenderer>());
		}

		return renderers;
	}

	public GameObject CreateStorageItemView(StoragableType type, int sortingOrder = 1)
	{
		var cellViewPrefab = Database<NamedGameObject>.GetInstance().GetItem("storagableCellView").gameObject;

		GameObject go = GameObject.Instantiate(cellViewPrefab);
		go.name = type.ToString();
		// The sprite is looked up by the lowercased type name.
		go.GetComponent<SpriteRenderer>().sprite = SpriteBase.GetSprite(type.ToString().ToLower());
		return go;
	}

	/// <summary>
	/// Only the difference is applied: going from 2 to 5 adds 3 sprites, and going from 5 to 1
	/// removes 4 from the end.
	/// </summary>
	public void UpdateQuantity(int newQuantity)
	{
		if (newQuantity > quantity)
		{
			Add(newQuantity - quantity);
			quantity = newQuantity;
		}
		else if (newQuantity < quantity)
		{
			Remove(quantity - newQuantity);
			quantity = newQuantity;
		}
	}

	void Add(int val)
	{
		for (int i = 0; i < val; i++)
		{
			GameObject go = CreateStorageItemView(cell.itemType);
			go.transform.parent = parent.transform;
			// Each new sprite is shifted by viewOffset for every sprite already present, and 0.01
			// lower on z. With an offset of 0.1, the third sprite sits 0.2 to the right and 0.02
			// lower.
			go.transform.localPosition = new Vector3(position.x + views.Count * viewOffset, position.y, position.z - views.Count * .01f);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			SpriteRenderer renderer = go.GetComponentInChildren<SpriteRenderer>();
			renderer.gameObject.layer = parent.layer;
			renderer.sortingOrder = orderLayer;
			renderer.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
			SpriteHelpers.Highlight(renderer, .4f, .5f);
			views.Add(go);
		}
	}

	void Remove(int val)
	{
		for (int i = 0; i < val; i++)
		{
			// Sprites are removed newest first.
			GameObject go = views[views.Count - 1];
			views.RemoveAt(views.Count - 1);
			GameObject.Destroy(go);
		}
	}

	/// <summary>
	/// Stops listening to the cell; sprites already created stay in the scene.
	/// </summary>
	public void Dispose()
	{
		cell.cellModifiedEvent -= UpdateQuantity;
	}
}

public class StorageManager
{
    List<StorageRoom> storageRooms;
    /// <summary>
    /// Reserved amounts per type, indexed by the type's numeric value minus one, so only types
    /// valued 1 to 4 fit.
    /// </summary>
    int[] reservation = new int[4];

    public StorageManager()
    {
        storageRooms = new List<StorageRoom>();
    }

    public List<StorageRoom> GetStorageRooms()
    {
        return storageRooms;
    }

    public void AddStorage(StorageRoom storage)
    {
        storageRooms.Add(storage);
    }

    public void RemoveStorage(StorageRoom storage)
    {
        if (storageRooms.Contains(storage))
        {
            storageRooms.Remove(storage);
        }
    }

    /// <summary>
    /// Adds each type's planned amount to its reservation; load needs at least four entries in the
    /// same type order. DeregisterPlannedTransaction subtracts the same way.
    /// </summary>
    public void RegisterPlannedTransaction(int[] load)
    {
        for (int i = 0; i < reservation.Length; i++)
        {
            reservation[i] += load[i];
        }
    }

    public void DeregisterPlannedTransaction(int[] load)
    {
        for (int i = 0; i < reservation.Length; i++)
        {
            reservation[i] -= load[i];
        }
    }

    /// <summary>
    /// Rooms are filled in list order, and each returns what it could not take. Items placed before
    /// a shortfall stay stored. With no rooms the result is false, even for a count of 0.
    /// </summary>
    public bool TryAddItem(StoragableType type, int count)
    {
        foreach (StorageRoom room in storageRooms)
        {
            count = room.TryAddItem(type, count);
            if (count == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks raw stock, reserved items included, then releases count from the reservation before
    /// taking, so the take is measured against unreserved stock. Example: with 10 stored, 6
    /// reserved and 6 requested, the reservation drops to 0 and all 10 count as available.
    /// </summary>
    public bool TryGetReservedItem(StoragableType type, int count)
    {
        if (GetRawCount(type) >= count)
        {
            reservation[(int)type - 1] -= count;
            return TryGetItem(type, count);
        }

        return false;
    }

    public bool TryGetItem(StoragableType type, int count)
    {
        // Only unreserved stock counts here, so unplanned requests cannot take reserved items.
        if (GetCount(type) < count) return false;
        foreach (StorageRoom room in storageRooms)
        {
            count = room.TryGetItem(type, count);
            if (count == 0)
            {
                return true;
            }
        }

        return false;
    }

    public int GetTotalCount()
    {
        int count = 0;

        foreach(StorageRoom room in storageRooms)
        {
            count += room.GetStorageData().storage.GetTotalCount();
        }

        return count;
    }

    /// <summary>
    /// Counts only fully empty cells; partly filled cells add nothing.
    /// </summary>
    public int GetFreeSpace()
    {
        int count = 0;

        foreach (StorageRoom room in storageRooms)
        {
            count += room.GetStorageData().storage.GetFreeSpace();
        }

        return count;
    }

    public int GetCapacity()
    {
        int count = 0;

        foreach (StorageRoom room in storageRooms)
        {
            count += room.GetStorageData().storage.GetCapacity();
        }

        return count;
    }

    public int GetAvailableSpace(StoragableType type)
    {
        int count = 0;

        foreach (StorageRoom room in storageRooms)
        {
            count += room.GetStorageData().storage.GetAvailableStorageFor(type);
        }

        return count;
    }

    public int GetRawCount(StoragableType type)
    {
        int count = 0;

        foreach(StorageRoom room in storageRooms)
        {
            count += room.GetStorageData().storage.GetCount(type);
        }

        return count;
    }

    public int GetCount(StoragableType type)
    {
        // Stock minus reservations; the result is negative when more is reserved than stored.
        return GetRawCount(type) - reservation[(int)type - 1];
    }
}

[System.Serializable]
public class StorageModel
{
    public List<StorageCell> cells;

    public StorageModelSettings settings;

    public StorageModel()
    {
        cells = new List<StorageCell>();
    }

    /// <summary>
    /// Creates rows times collumns cells, each with the same limit and the Empty type.
    /// </summary>
    public StorageModel(StorageModelSettings modelSettings)
    {
        settings = modelSettings;
        cells = new List<StorageCell>();

        for (int i = 0; i < settings.rows * settings.collumns; i++)
        {
            cells.Add(new StorageCell(settings.cellLimit));
        }
    }

    /// <summary>
    /// Zeroes each cell first so that subscribed views drop their sprites, then removes the cells
    /// and the settings. Clean only zeroes the cells and keeps both.
    /// </summary>
    public void Clear() 
    {
        if (cells != null) {
            foreach (StorageCell cell in cells) {
                cell.UpdateQuantity(0);
            }
            
            cells.Clear();
        }

        settings = null;
    }

    public void Clean()
    {
        foreach(StorageCell cell in cells)
        {
            cell.UpdateQuantity(0);
        }
    }

    public int GetTotalCount()
    {
        int count = 0;
        for (int i = 0; i < cells.Count; i++)
        {
            if (cells[i].itemType != StoragableType.Empty)
            {
                count += cells[i].GetItemCount();
            }
        }

        return count;
    }

    public StorageCell GetUnemptyCell()
    {
        foreach(StorageCell cell in cells)
        {
            if(cell.itemType != StoragableType.Empty)
            {
                return cell;
            }
        }

        return null;
    }
     
    /// <summary>
    /// Starts from the last non-empty cell and moves only to cells with a strictly smaller nonzero
    /// count. It empties that cell and returns a detached copy with limit 0 that holds the cell's
    /// type and count. Example: counts 5, 2, 0, 3 pick index 1; if all cells are empty, index 0 is
    /// used.
    /// </summary>
    public StorageCell CleanLighterRack()
    {
        int position = 0;

        for(int i = settings.collumns*settings.rows - 1; i >= 0; i--)
        {
            if(cells[i].GetItemCount() > 0)
            {
                position = i;
                break;
            }
        }

        for(int i = 0; i < settings.collumns*settings.rows; i++)
        {
            if(cells[i].GetItemCount() < cells[position].GetItemCount() && cells[i].GetItemCount() != 0)
            {
                position = i;
            }
        }

        StorageCell tempCell = new StorageCell(0);
        tempCell.itemCount = cells[position].itemCount;
        tempCell.itemType = cells[position].itemType;

        cells[position].UpdateQuantity(0);

        return tempCell;
    }

    /// <summary>
    /// Tops up cells that already hold the type before claiming Empty cells, and returns what did
    /// not fit. Example: with a limit of 10 and cells holding 7 of the type, then two empty cells,
    /// adding 15 puts 3 in the first cell and 10 and 2 in the empty ones, and returns 0.
    /// </summary>
    public int AddItem(StoragableType type, int quantity)
    {
        for (int i = 0; i < settings.collumns * settings.rows && quantity > 0; i++)
        {
            if (cells[i].itemType == type)
            {
                int min = Mathf.Min(cells[i].GetFreeSpace(), quantity);
                cells[i].UpdateQuantity(cells[i].GetItemCount() + min);
                quantity -= min;
            }
        }

        for (int i = 0; i < settings.collumns * settings.rows && quantity > 0; i++)
        {
            if (cells[i].itemType == StoragableType.Empty)
            {
                cells[i].itemType = type;
                int freeSpace = cells[i].GetFreeSpace();
                int min = Mathf.Min(freeSpace, quantity);
                cells[i].UpdateQuantity(cells[i].GetItemCount() + min);
                quantity -= min;
            }
        }

        return quantity;
	}

    public int RemoveItem(StoragableType type, int quantity)
    {
		// Drains from the last cell backwards and returns the amount it could not remove. Cells
		// emptied here become Empty through UpdateQuantity.
		for (int i = cells.Count - 1; i>= 0 && quantity > 0; i--)
		{
			if (cells[i].itemType == type)
			{
				int min = Mathf.Min(cells[i].GetItemCount(), quantity);
				cells[i].UpdateQuantity(cells[i].GetItemCount() - min);
				quantity -= min;
			}
		}

		return quantity;
	}

    /// <summary>
    /// Space the type could use: free room in cells of that type plus a full limit for each Empty
    /// cell, matching what AddItem can place.
    /// </summary>
    public int GetAvailableStorageFor(StoragableType type)
    {
        int total = 0;

        for (int i = 0; i < settings.collumns * settings.rows; i++)
        {
            if (cells[i].itemType == type)
            {
                total += cells[i].GetFreeSpace();
            }
            else if(cells[i].itemType == StoragableType.Empty)
            {
                total += settings.cellLimit;
            }
        }

        return total;
    }

    public int GetCapacity()
    {
        return settings.collumns * settings.rows * settings.cellLimit;
    }

    public int GetFreeSpace()
    {
        int total = 0;
        for(int i = 0; i < settings.collumns*settings.rows; i++)
        {
            if(cells[i].itemType == StoragableType.Empty)
            {
                total += settings.cellLimit;
            }
        }
        return total;
    }

    public int GetCount(StoragableType type)
    {
        int count = 0;

        for (int i = 0; i < settings.collumns * settings.rows; i++)
        {
            if (cells[i].itemType == type)
            {
                count += cells[i].GetItemCount();
            }
        }

        return count;
    }
}
[System.Serializable]
public class StorageModelSettings
{
    public int rows;

    public int collumns;
    
    public int cellLimit;

    public int GetCapacity()
    {
        return rows * collumns * cellLimit;
    }
}

public class StorageView
{
	public List<StorageCellView> views;

	public StorageView()
	{

	}

	/// <summary>
	/// Creates one cell view per model cell, placed at cellsX[i], cellsY[i], so both arrays need at
	/// least as many entries as the model has cells. The parameterless constructor leaves views
	/// null.
	/// </summary>
	public StorageView(StorageViewSettings viewSettings, StorageModel storage, GameObject gameObject)
	{
		
		views = new List<StorageCellView>();
		for (int i = 0; i < storage.cells.Count; i++)
		{
			views.Add(new StorageCellView(gameObject, viewSettings.cellsX[i], viewSettings.cellsY[i], viewSettings.sortingOrder, viewSettings.viewOffset, viewSettings.sortingLayer, storage.cells[i]));
		}
	}

	public List<SpriteRenderer> GetSpriteViews()
	{
		List<SpriteRenderer> renderers = new List<SpriteRenderer>();
		foreach (StorageCellView cell in views)
		{
			renderers.AddRange(cell.GetViews());
		}

		return renderers;
	}
}
public class StorageViewSettings : StreamedSettings
{
	public StorageModelSettings storageModelSettings;
	public float[] cellsX;
	public float[] cellsY;
	public int sortingOrder;
	public float viewOffset;
	public string sortingLayer;
}

public class ScheduledEvent
{
	public bool repeat;
	public DateTime nextOccurancy;
	public TimeSpan deltaTime;
	public Action action;

	/// <summary>
	/// nextOccurancy is not set here and keeps its default value until it is assigned.
	/// </summary>
	public ScheduledEvent(TimeSpan waitPeriod, Action func, bool repeating)
	{
		repeat = repeating;
		deltaTime = waitPeriod;
		action = func;
	}
}

[Serializable]
public class TimeManagerData
{
	public DateTime currentDate;
	public DateTime startDate;

	/// <summary>
	/// Both dates start at time, so GetSpanSinceBeginning is zero until currentDate changes.
	/// </summary>
	public TimeManagerData(DateTime time)
	{
		currentDate = time;
		startDate = time;
	}

	public TimeSpan GetSpanSinceBeginning()
	{
		return currentDate - startDate;
	}
}
