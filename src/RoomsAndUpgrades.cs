/*
 * Defines data and behaviour for storage, training and unlock rooms, upgrade settings, and a
 * manager that spreads money across money storages. Each room data class's SetupComponents adds
 * its matching behaviour component to the room's game object. Unlock rooms switch LockManager keys
 * on and off, using their lock data and the property changes of their current and changed
 * upgrades. MoneyStorageManager keeps a list whose first entry is the default storage made in its
 * constructor. Deposits fill that default storage first, withdrawals drain the other storages
 * first, and the Wallet's cap and balance change as storages are added or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Torretix.Input;


/// <summary>
/// Data of a storage room with an initial number of products.
/// </summary>
[System.Serializable]
public class StorageRoomData : BaseStorageRoomData, IDataChangeEvent
{
	/// <summary>
	/// Raised when data changes.
	/// </summary>
	public event System.Action OnDataChanged = () => { };

	/// <summary>
	/// The initial amount of brown product.
	/// </summary>
	[Header("Initial products")]
	[SerializeField] private int brown;

	/// <summary>
	/// The initial amount of green product.
	/// </summary>
	[SerializeField] private int green;

	/// <summary>
	/// The initial amount of purple product
	/// </summary>
	[SerializeField] private int purple;

	/// <summary>
	/// The initial amount of white product.
	/// </summary>
	[SerializeField] private int white;

	/// <summary>
	/// Each setter below raises OnDataChanged after storing the value, even when the new value
	/// equals the old one; writing the private fields directly does not raise the event.
	/// </summary>
	public int Brown
	{
		get { return brown; }
		set
		{
			brown = value;
			OnDataChanged();
		}
	}

	public int Green
	{
		get { return green; }
		set
		{
			green = value;
			OnDataChanged();
		}
	}

	public int Purple
	{
		get { return purple; }
		set
		{
			purple = value;
			OnDataChanged();
		}
	}

	public int White
	{
		get { return white; }
		set
		{
			white = value;
			OnDataChanged();
		}
	}

	/// <summary>
	/// Attaches a storage room.
	/// </summary>
	/// <param name="r">Room to operate on.</param>
	public override void SetupComponents(Room r)
	{
		// The base setup runs first, then the StorageRoom behaviour is added to the same game
		// object.
		base.SetupComponents(r);

		r.gameObject.AddComponent<StorageRoom>();
	}
}
/// <summary>
/// Trains employees who stand in the room. Each room cell has its own progress bar and progress
/// value, indexed like the room's present-employee list, and a full bar calls GainExperience with
/// trainingKey.
/// </summary>
public class TrainingRoom : RoomBehaviour
{
	SlicedProgressBar[] progressBar;
	float[] currentTrainingProgress;

	bool gotAssignmentFlag;

	private TrainingRoomData trainingRoomData
	{
		get { return room.GetRoomData() as TrainingRoomData; }
	}

	/// <summary>
	/// Deletion is refused outright while the FuncMutable lock is off. Otherwise it is allowed only
	/// when building.fraction is exactly 1 and the room is not under construction, and is reported
	/// as inaccessible in every other case.
	/// </summary>
	public override ActionAvailability IsDeleteAvailable()
	{
		if (LockManager.Instance.GetLockState("FuncMutable") == false)
		{
			return ActionAvailability.UNAVAILABLE;
		}

		bool fractionFree = room.building.fraction == 1;
		bool notBeingBuilt = !room.IsBuilding();
		if (fractionFree && notBeingBuilt)
		{
			return ActionAvailability.AVAILABLE;
		}
		else
		{
			return ActionAvailability.INACCESSIBLE;
		}
	}

	protected override void OnRoomBuild()
	{
		base.OnRoomBuild();

		// The arrays are sized by the room data's size, one slot per room cell; Update indexes
		// them by present-employee position, so that list must not be longer than size.
		currentTrainingProgress = new float[trainingRoomData.size];
		progressBar = new SlicedProgressBar[trainingRoomData.size];
		for (int i = 0; i < trainingRoomData.size; i++)
		{
			// Each bar is attached to its cell's object, raised 0.16 units, set to 32 by 3 and
			// hidden until an employee trains in that cell.
			progressBar[i] = GameobjectHelpers.AttachGameObject(room.GetRoomCell(i).gameObject, "progressBar").GetComponentInChildren<SlicedProgressBar>();
			progressBar[i].transform.localPosition = Vector3.up * .16f;
			progressBar[i].Setup(new Vector2(32, 3), Color.white);
			progressBar[i].gameObject.SetActive(false);
		}
	}

	protected override void OnEmployeeReachedRoomCell(int index)
	{
		base.OnEmployeeReachedRoomCell(index);

		// index serves both as the cell index and as the position in the present-employee list.
		Employee e = room.GetPresentEmployees()[index];
		e.SetEmployeeState(CharacterState.Assigned);
		e.animator.SetBool(trainingRoomData.assignedAnimationKey, true);
	}

	protected override void OnEmployeeLeavesRoomCell(int index)
	{
		base.OnEmployeeLeavesRoomCell(index);

		Employee e = room.GetPresentEmployees()[index];
		e.animator.SetBool(trainingRoomData.assignedAnimationKey, false);
	}

	void Update()
	{
		if (!room.IsBuilding())
		{
			for (int i = 0; i < room.GetPresentEmployees().Count; i++)
			{
				Employee e = room.GetPresentEmployees()[i];
				if (e != null)
				{
					if (e.CanGainExperience(trainingRoomData.trainingKey))
					{
						progressBar[i].gameObject.SetActive(true);
						// Progress grows by the frame's time divided by trainingTime, slowed to
						// 30% at low stamina. Example: trainingTime 10 and deltaTime 0.5 add 0.05
						// per frame, or 0.015 at low stamina, so a bar fills in roughly 20 frames,
						// or 67.
						currentTrainingProgress[i] += TimeManager.deltaTime / trainingRoomData.trainingTime * (e.IsLowStamina() ? 0.3f : 1f);
						progressBar[i].SetProgress(currentTrainingProgress[i]);
						// Completion needs progress strictly above 1. Resetting to 0 discards the
						// overshoot, and CheckStats then runs on the employee.
						if (currentTrainingProgress[i] > 1)
						{
							e.GainExperience(trainingRoomData.trainingKey);
							currentTrainingProgress[i] = 0;
							e.CheckStats(out gotAssignmentFlag);
						}
					}
					else
					{
						// An employee who can no longer gain this experience gets a red notice
						// above them and is sent out by clearing their assignment and presence.
						NotificationManager.ShowNotification("nt_cant_train".Localize(),
							e.transform.position + Vector3.up * .5f, Color.red, false);
						e.ResetAssignment();
						e.ResetPresence();
					}
				}
				else
				{
					// An empty slot hides its bar and drops partial progress, so the next employee
					// in that cell starts from zero.
					progressBar[i].gameObject.SetActive(false);
					currentTrainingProgress[i] = 0;
				}
			}
		}
	}
}
[System.Serializable]
public class TrainingRoomData : RoomData
{
	public float trainingTime;
	public string trainingKey;

	/// <summary>
	/// Adds the TrainingRoom behaviour; this override does not call base SetupComponents.
	/// </summary>
	public override void SetupComponents(Room r)
	{
		r.gameObject.AddComponent<TrainingRoom>();
	}
}
public class UnlockRoom : RoomBehaviour
{
	/// <summary>
	/// Uses the same delete rules as TrainingRoom: UNAVAILABLE while FuncMutable is locked, and
	/// AVAILABLE only when fully built and not building.
	/// </summary>
	public override ActionAvailability IsDeleteAvailable()
	{
		if (LockManager.Instance.GetLockState("FuncMutable") == false)
		{
			return ActionAvailability.UNAVAILABLE;
		}

		bool fractionFree = room.building.fraction == 1;
		bool notBeingBuilt = !room.IsBuilding();
		if (fractionFree && notBeingBuilt)
		{
			return ActionAvailability.AVAILABLE;
		}
		else
		{
			return ActionAvailability.INACCESSIBLE;
		}
	}

	protected override void OnRoomUnlock()
	{
		// Unlocking switches on the key from lockData and subscribes to upgrade changes. It also
		// switches on the key of each property change of the current upgrade, if one is set.
		LockManager.Instance.ChangeLockState((room.GetRoomData() as UnlockRoomData).lockData.key, true);
		room.GetRoomData().OnUpgradeChanged += OnUpgradeChanged;

		if (!string.IsNullOrEmpty(room.GetRoomData().currentUpgrade))
		{
			foreach (var w in Database<RoomUpgrade>.GetInstance().GetItem(room.GetRoomData().currentUpgrade).propertyChanges)
			{
				LockManager.Instance.ChangeLockState(w.key, true);
			}
		}
	}

	/// <summary>
	/// Keys of removed upgrades are switched off before keys of added ones are switched on, so a
	/// key found in both lists ends up on.
	/// </summary>
	protected void OnUpgradeChanged(List<string> added, List<string> removed)
	{
		foreach (var i in removed)
		{
			foreach (var w in Database<RoomUpgrade>.GetInstance().GetItem(i).propertyChanges)
			{
				LockManager.Instance.ChangeLockState(w.key, false);
			}
		}

		foreach (var i in added)
		{
			foreach (var w in Database<RoomUpgrade>.GetInstance().GetItem(i).propertyChanges)
			{
				LockManager.Instance.ChangeLockState(w.key, true);
			}
		}
	}

	protected override void OnRoomLock()
	{
		// Unsubscribing first stops later upgrade changes from switching this room's keys. The
		// room's key and its current upgrade's keys are then switched off, mirroring OnRoomUnlock.
		room.GetRoomData().OnUpgradeChanged -= OnUpgradeChanged;
		LockManager.Instance.ChangeLockState((room.GetRoomData() as UnlockRoomData).lockData.key, false);

		if (!string.IsNullOrEmpty(room.GetRoomData().currentUpgrade))
		{
			foreach (var w in Database<RoomUpgrade>.GetInstance().GetItem(room.GetRoomData().currentUpgrade).propertyChanges)
			{
				LockManager.Instance.ChangeLockState(w.key, false);
			}
		}
	}
}
[System.Serializable]
public class UnlockRoomData : RoomData
{
	public Lock lockData;

	public override void SetupComponents(Room r)
	{
		base.SetupComponents(r);

		r.gameObject.AddComponent<UnlockRoom>();
	}
}
/// <summary>
/// One effect of an upgrade; UnlockRoom uses its key as a LockManager key that it switches on or
/// off.
/// </summary>
[System.Serializable]
public class UpgradePropertyChange : Settings
{
	public string nameKey;
	public string descKey;
	public UpgradePropertyChangeType type;
	public float val;
	public bool swappedSign;
}
/// <summary>
/// Contains settings for an upgrade of a room.
/// </summary>
[System.Serializable]
public class RoomUpgrade : BaseUpgrade
{
	public int electricityConsumption;
}
[System.Serializable]
public class BaseUpgrade : Settings
{
	[LocalizeString] public string nameKey;
	[LocalizeString] public string descKey;
	public string viewName;
	public int price;
	public UpgradePropertyChange[] propertyChanges;

	/// <summary>
	/// JsonIgnore keeps SellPrice out of Newtonsoft JSON. The integer division rounds down, so a
	/// price of 75 sells for 37.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public int SellPrice { get { return price / 2; } }
}

/// <summary>
/// Keeps money spread over money storage rooms and mirrors their total cap in the Wallet.
/// storages[0] is the default storage from the constructor, and transaction splitting treats every
/// later entry as an extra storage.
/// </summary>
public class MoneyStorageManager
{
    public event Action<MoneyStorageRoomData> OnStorageAdded = delegate { };
    public event Action<MoneyStorageRoomData> OnStorageRemoved = delegate { };
    public event Action<bool, int> OnTransactionComplete = delegate { };

    private readonly List<MoneyStorageRoomData> storages = new List<MoneyStorageRoomData>();
    public MoneyStorageRoomData defaultMoneyStorage;

    /// <summary>
    /// Seconds of real time between storage-full warnings. Because the last notification time
    /// starts at 0, no warning appears in the first 30 seconds after startup.
    /// </summary>
    private const float delayBetweenNotifications = 30;
    private float timeSinceLastNotification = 0;

    public MoneyStorageManager()
    {
        // The default storage is built and added here, so it is first in the list, and its cap and
        // any stored money reach the Wallet through AddMoneyStorage.
        defaultMoneyStorage = new MoneyStorageRoomData();

        defaultMoneyStorage.storageViewConfigName = "money_storage";
        defaultMoneyStorage.MoneyCap = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().defaultMoneyStorageCap;
        defaultMoneyStorage.storage = new StorageModel(defaultMoneyStorage.storageViewConfig.storageModelSettings);

        AddMoneyStorage(defaultMoneyStorage);
    }

    public int StoragesCount
    {
        get { return storages.Count; }
    }

    private int TotalFreeSpace
    {
        get { return storages.Sum(storage => storage.FreeSpace); }
    }

    private int TotalFilledSpace
    {
        get { return storages.Sum(storage => storage.FilledSpace); }
    }

    public bool TryProccessTransaction(int amount)
    {
        UnityEngine.Debug.Log("[Money::MoneyStorageManager]: TryProcessTransaction amount: " + amount);
        bool result = false;

        // Deposits need some free space and withdrawals need some stored money; otherwise result
        // stays false. An amount of zero always succeeds.
        if (amount > 0 && TotalFreeSpace > 0)
        {
            if (TotalFreeSpace < amount && UnityEngine.Time.realtimeSinceStartup - timeSinceLastNotification > delayBetweenNotifications)
            {
                NotificationManager.AddInteractiveNotification(new SelfDestroyingNotificationModel("alarm", "nt_money_storages_is_full", "close", 0.1f , true, NotificationStyle.Warning));
                timeSinceLastNotification = UnityEngine.Time.realtimeSinceStartup;
            }

            // Deposits are clamped to total free space. With 100 free and an amount of 150, 100 is
            // stored, yet OnTransactionComplete still receives 150.
            result = TryProccessTransactionInStorages(TotalFreeSpace >= amount ? amount : TotalFreeSpace,
                storageData => storageData.FreeSpace);
        }

        if (amount < 0 && TotalFilledSpace > 0)
        {
            // Withdrawals are clamped to what is stored: with 40 filled, an amount of -70
            // withdraws 40.
            result = TryProccessTransactionInStorages(TotalFilledSpace >= -amount ? amount : -TotalFilledSpace,
                storageData => storageData.FilledSpace);
        }

        if (amount == 0)
        {
            result = true;
        }

        OnTransactionComplete(result, amount);
        UnityEngine.Debug.LogFormat("[Money::MoneyStorageManager]: TryProcessTransaction result: {0} amount: {1}", result, amount);
        return result;
    }

    /// <summary>
    /// Registers the storage and raises the Wallet cap by its MoneyCap. For a new game rather than
    /// a loaded save, it also credits the storage's stored money to the Wallet.
    /// </summary>
    public void AddMoneyStorage(MoneyStorageRoomData storage)
    {
        UnityEngine.Debug.Log("[Money::MoneyStorageManager]: AddMoneyStorage " + storage.key);

        storages.Add(storage);
        Wallet.Instance.IncreaseMoneyCap(storage.MoneyCap);

        if (!GameUtilities.FromSave())
        {
            Wallet.Instance.AddMoney(storage.FilledSpace);
        }

        // If the Wallet holds less than this storage contains, the storage is emptied and then
        // refilled with the Wallet balance. Example: a storage at 500 with a Wallet at 300 ends at
        // 300; a Wallet at 0 or below leaves it empty.
        if (Wallet.Instance.Money < storage.FilledSpace)
        {
            if (Wallet.Instance.Money <= 0)
            {
                storage.TryProcessTransaction(-storage.FilledSpace);
            }
            else
            {
                storage.TryProcessTransaction(-storage.FilledSpace);
                storage.TryProcessTransaction(Wallet.Instance.Money);
            }
        }
        
        OnStorageAdded(storage);
    }

    /// <summary>
    /// Removes the storage and lowers the Wallet cap by its MoneyCap. With distributeMoney, the
    /// storage's contents are re-deposited into the remaining storages through
    /// TryProccessTransaction, which also raises OnTransactionComplete; the removed storage's own
    /// contents are not changed here.
    /// </summary>
    public void RemoveMoneyStorage(MoneyStorageRoomData storage, bool distributeMoney = true)
    {
        if (!storages.Contains(storage))
        {
            UnityEngine.Debug.LogWarningFormat("[Money::MoneyStorageManager]: RemoveMoneyStorage {0} is not in storages list!", storage.key);
            return;
        }

        storages.Remove(storage);
        Wallet.Instance.DecreaseMoneyCap(storage.MoneyCap);

        if (distributeMoney && !TryProccessTransaction(storage.FilledSpace))
            UnityEngine.Debug.LogWarning("[Money::MoneyStorageManager]:  maybe not enough space to allocate money after money storage removing/locking.");

        if (storages.Count == 0)
            UnityEngine.Debug.LogWarning("[Money::MoneyStorageManager]: deleting the last money storage.");

        OnStorageRemoved(storage);
    }

    /// <summary>
    /// Applies an amount that is already clamped. Deposits fill the default storage first and pass
    /// the rest to the others; withdrawals take from the others first, and the default storage
    /// covers any shortfall. What remains is split by MathExtensions.Allocate, using the
    /// pickingAttribute values of storages[1..] as ratios.
    /// </summary>
    private bool TryProccessTransactionInStorages(int amount, PickingAttribute pickingAttribute)
    {
        UnityEngine.Debug.LogFormat("[Money::MoneyStorageManager]: TryProccessTransactionInStorages: amount: {0} pick: {1}", amount, pickingAttribute.GetType().Name);
        
        if (amount == 0)
        {
            return true;
        }

        if (amount > 0)
        {
            int diff = defaultMoneyStorage.FreeSpace - amount;
            UnityEngine.Debug.Log("[Money::MoneyStorageManager]: + diff " + diff);
            if (diff >= 0)
            {
                defaultMoneyStorage.TryProcessTransaction(amount);
                return true;
            }
            else
            {
                amount = amount - defaultMoneyStorage.FreeSpace;
                UnityEngine.Debug.Log("[Money::MoneyStorageManager]: + rest amount " + amount);
                defaultMoneyStorage.TryProcessTransaction(defaultMoneyStorage.FreeSpace);
            }
        }

        // For a withdrawal, over is the money in the non-default storages plus amount; a negative
        // value means they cannot cover it. Example: with 30 in the others and an amount of -60,
        // over is -30, so the default storage gives 30 and the others give the remaining 30.
        // Deposits give a non-negative over and skip this step.
        int over = TotalFilledSpace - defaultMoneyStorage.FilledSpace + amount;
        UnityEngine.Debug.Log("[Money::MoneyStorageManager]: over " + over);
        if (over < 0)
        {
            amount = amount - over;
            UnityEngine.Debug.Log("[Money::MoneyStorageManager]: set amout to: " + amount);
            defaultMoneyStorage.TryProcessTransaction(over);
        }

        int[] ratios = new int[storages.Count - 1];
        for (int i = 0; i < storages.Count - 1; i++)
        {
            ratios[i] = pickingAttribute(storages[i + 1]);
        }
        

        string s = "[Money::MoneyStorageManager]: TryProccessTransactionInStorages ratios: ";
        foreach(int i in ratios)
        {
            s = s + i + " ";
        }
        UnityEngine.Debug.Log(s);

        // The first storage that rejects its share makes the method return false, and shares
        // already applied to earlier storages stay in place. A nonzero amount with all ratios at
        // zero, such as when there are no extra storages, is logged and fails.
        if (amount != 0 && ratios.Sum() > 0)
        {
            var allocated = MathExtensions.Allocate(amount, ratios);
            for (int i = 0; i < storages.Count - 1; i++)
            {
                UnityEngine.Debug.LogFormat("[Money::MoneyStorageManager]: TryProccessTransactionInStorages ID {0} amount: {1}", storages[i + 1].key, allocated[i]);
                bool result = storages[i + 1].TryProcessTransaction(allocated[i]);
                UnityEngine.Debug.LogFormat("[Money::MoneyStorageManager]: TryProccessTransactionInStorages ID {0} result: {1}", storages[i + 1].key, result);
                if (!result)
                {
                    return false;
                }
            }
        }
        else if (amount != 0)
        {
            UnityEngine.Debug.LogError("[Money::MoneyStorageManager]: Error. We doesn't expect non zero amount here. " + amount);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gives a storage's weight for splitting: free space for deposits, filled space for
    /// withdrawals.
    /// </summary>
    private delegate int PickingAttribute(MoneyStorageRoomData storageData);
}
