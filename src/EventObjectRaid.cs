/*
 * Event-chain node that sends a vehicle to a chosen building and resolves a raid when it arrives.
 * OnEnter spawns the truck 20 units right of the target, shows a follow notification and the
 * alarm, and subscribes to the arrival event. On arrival it either fights at once and leaves by
 * exit 0, or, for a player building with a dialog set, shows a timed notification that starts the
 * dialog. The dialog ending then picks the bribe or fight action and the exit. stopExec, set by
 * OnDestroy, halts the chain at arrival and at exit.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EventObjectRaid : EventObject
{
	public string[] characters;
    /// <summary>
    /// These tables are indexed by fraction with five entries each, so fraction must be 0 to 4;
    /// they are kept out of JSON.
    /// </summary>
    [JsonIgnore]
    string[] carKey = { "raid_car_0", "raid_car_1", "raid_car_2", "raid_car_3", "raid_car_4" };
    [JsonIgnore]
    string[] raidIconKey = { "raid_fraction_0", "raid_fraction_1", "raid_fraction_2", "raid_fraction_3", "raid_fraction_4" };
    [JsonIgnore]
    string[] notifications = { "nt_encounter", "nt_Oo_player_attack_himself", "nt_ai_2_attacks", "nt_ai_3_attacks", "nt_ai_4_attacks" };

	public string customCarKey;
	public int fraction;
	public int bribe;
	public RaidTargetType raidTargetType;
	public string buildingKey;

	public string dialogId;

	public bool stopExec;
    public bool useDialogExits;

    /// <summary>
    /// Target chosen in SpawnCar and reused by the arrival handler, StartDialog and OnFight.
    /// </summary>
    Building building;
	/// <summary>
	/// Timed notification shown on arrival; StartDialog closes it.
	/// </summary>
	TimerInteractiveNotificationModel notification;

	/// <summary>
	/// buildingKey sets the target name used when raidTargetType is BuildingKey.
	/// </summary>
	public EventObjectRaid(string buildingKey = null, string carKey = null)
	{
		exitNamesArray = new string[] { "OnRaidEnded" };
		exitNodes = new EventObject[exitNamesArray.Length];
		this.buildingKey = buildingKey;
		characters = new string[0];

		key = "Raid";
	}

	public override EventObject Clone()
	{
		EventObjectRaid clone = base.Clone () as EventObjectRaid;
		// characters is copied into a new array, so the clone and this node do not share it.
		clone.characters = new string[characters.Length];
		characters.CopyTo (clone.characters, 0);
		clone.fraction = fraction;
		clone.bribe = bribe;
		clone.raidTargetType = raidTargetType;
		clone.buildingKey = buildingKey;
		clone.dialogId = dialogId;
		clone.stopExec = stopExec;
        clone.useDialogExits = useDialogExits;
		return clone;
	}

    protected override void OnEnter()
    {
        base.OnEnter();
		SpawnCar ();
    }

	private void SpawnCar()
	{
		Debug.Log ("Sending car to " + buildingKey);
		// An empty customCarKey falls back to the fraction's car, so fraction 2 with no custom key
		// uses raid_car_2.
		var truck = TruckManager.Instance.CreateTruck(string.IsNullOrEmpty(customCarKey) ? carKey[fraction] : customCarKey, fraction).truckView;
		// Each target type filters buildings by name key or by fraction (0 neutral, 1 player, 2 to
		// 4 AI) and picks one at random; an unhandled type throws.
		switch (raidTargetType) {
		case RaidTargetType.BuildingKey: {
			building = Location.Instance.layout.GetBuildings (
				(b) => { return b.buildingSettings.nameKey == buildingKey; }).Random();
				break;
		}
		case RaidTargetType.Random: {
			building = Location.Instance.layout.GetBuildings (null).Random();
				break;
		}
		case RaidTargetType.RandomNeutral: {
			building = Location.Instance.layout.GetBuildings (
				(b) => { return b.fraction == 0; }).Random();
				break;
		}
		case RaidTargetType.RandomPlayer: {
			building = Location.Instance.layout.GetBuildings (
				(b) => { return b.fraction == 1; }).Random();
				break;
		}
		case RaidTargetType.RandomAI1: {
			building = Location.Instance.layout.GetBuildings (
				(b) => { return b.fraction == 2; }).Random();
				break;
		}
		case RaidTargetType.RandomAI2: {
			building = Location.Instance.layout.GetBuildings (
				(b) => { return b.fraction == 3; }).Random();
				break;
		}
		case RaidTargetType.RandomAI3: {
			building = Location.Instance.layout.GetBuildings (
				(b) => { return b.fraction == 4; }).Random();
				break;
		}
		default:
			throw new ArgumentOutOfRangeException ();
		}
		GameObject buildingObject = building.buildingView;

		// Only x is taken from the building and the truck's y and z become 0, so a building at x
		// 15 starts the truck at x 35.
		truck.transform.position = Vector3.right * (buildingObject.transform.position.x + 20);

		truck.MoveTo (buildingObject.transform.position.x);

        CopCarSpawnedNotificationModel copCarSpawnedNotification = new CopCarSpawnedNotificationModel(truck, "nt_cop_car_spawned", "nt_follow_car", raidIconKey[fraction], building.buildingSettings.nameKey);
        NotificationManager.AddInteractiveNotification(copCarSpawnedNotification);
		NavigationBar.Instance.SetCopAlarm (building, true);

        // Camera follow, alarm, truck and notification are cleared before the stopExec check, so a
        // destroyed node still cleans up its visuals.
        truck.OnTargetReached += () =>
		{
			CameraController.Instance.StopFollow(truck.transform);
			NavigationBar.Instance.SetCopAlarm (building, false);
			truck.Remove();  
            NotificationManager.RemoveInteractiveNotification(copCarSpawnedNotification);
            if (stopExec)
                return;

            // The dialog is offered only when dialogId is set and the target belongs to fraction
            // 1; otherwise the raid fights at once and takes exit 0.
            if (string.IsNullOrEmpty(dialogId) || building.fraction != 1)
            {
                OnFight();
                exitObject = exitNodes[0];
                OnExit();
            }
            else {

                // StartDialog is passed for both notification callbacks, so either path the
                // notification takes leads to the dialog.
                notification = new TimerInteractiveNotificationModel(raidIconKey[fraction], notifications[fraction], "nt_show_building", InspectionManager.Instance.doorWaitTime, true, NotificationStyle.Alert, StartDialog, StartDialog, true, building.buildingSettings.nameKey);

                NotificationManager.AddInteractiveNotification(notification);
            }

        };
	}

    public void UpdateDialogInfo()
    {
        // With no dialog or useDialogExits off there is one OnRaidEnded exit; otherwise there is
        // one exit per dialog ending. Outside the Editor scene every slot becomes a new stub. In
        // the Editor, existing links are kept by index and extra slots get a stub from the
        // database.
        exitNamesArray = string.IsNullOrEmpty(dialogId) || !useDialogExits ? new string[] { "OnRaidEnded" } : DialogManager.Instance.GetDialogEndings(dialogId);
        EventObject[] tempNodes = new EventObject[exitNamesArray.Length];
        for (int i = 0; i < exitNamesArray.Length; ++i)
            if (i < exitNodes.Length)
            {
                if (SceneManager.GetActiveScene().name == "Editor")
                {
                    tempNodes[i] = exitNodes[i];
                }
                else
                {
                    tempNodes[i] = new EventObjectStub();
                }
            }
            else
                if (SceneManager.GetActiveScene().name == "Editor")
                {
                    tempNodes[i] = Database<EventObject>.GetInstance().GetItem("Stub").GetNewInstance();
                }
                else
                {
                    tempNodes[i] = new EventObjectStub();
                }
        exitNodes = tempNodes;
    }

    private void StartDialog()
    {
        notification.Close();
        CameraController.Instance.BlockInteraction(true);
        // Interaction stays blocked from the camera move until the dialog has started, and bribe
        // is passed to the dialog as bribeAmount.
        CameraController.Instance.MoveToBuilding(building, () =>
        {
            DialogManager.Instance.StartDialog(dialogId, OnDialogFinished,
                new System.Collections.Hashtable()
                {
                    {"bribeAmount", bribe },
                });
            CameraController.Instance.AllowInteraction(true);
        }, 
        true);
    }

	private void OnDialogFinished(string ending)
	{
        // A first exit name of OnRaidEnded means the single-exit layout: the ending only selects
        // the bribe or fight action, and exit 0 is taken in every case.
        if (exitNamesArray[0] == "OnRaidEnded")
        {
            string[] exit = string.IsNullOrEmpty(dialogId) ? new string[] { "OnRaidEnded" } : DialogManager.Instance.GetDialogEndings(dialogId);
            for (int i = 0; i < exit.Length; ++i)
            {
                if (exit[i] == ending)
                {
                    if (ending == "bribe")
                    {
                        OnBribe();
                    }
                    else if (ending == "fight")
                    {
                        OnFight();
                    }
                }
            }
            exitObject = exitNodes[0];
            OnExit();
        }
        else
        {
            // Multi-exit layout: the exit at the matching name's index is taken; an ending with no
            // matching name calls nothing further.
            for (int i = 0; i < exitNames.Length; ++i)
            {
                if (exitNames[i] == ending)
                {
                    exitObject = exitNodes[i];
                    if (ending == "bribe")
                    {
                        OnBribe();
                    }
                    else if (ending == "fight")
                    {
                        OnFight();
                    }
                    OnExit();
                    return;
                }
            }
        }
    }

	private void OnBribe()
	{
		// The negated amount takes the bribe from the wallet, and it is added to bribe statistics
		// only when the transaction succeeds.
		if(Wallet.Instance.TryProcessTransaction(-bribe))
		{
			StatisticsTracker.TrackEvent("bribe", bribe, EventTrackingStrategy.Add);
		}
		else {
		    UnityEngine.Debug.LogError("Dialog must check for enough money, to enable bribe option");
		}
	}

	private void OnFight()
	{		
		UnityEngine.Debug.Log("OnFight");
		List<CharacterData> list = new List<CharacterData>();

		foreach (string charKey in characters)
		{
			// Each key becomes a new instance from its database preset, and the group is delivered
			// to the target in one movement transaction that is ended at once.
			list.Add(Database<CharacterData>.GetInstance().GetItem(charKey).CreateInstanceFromPreset());
		}
		CharacterMovementTransaction deliver = new CharacterMovementTransaction(list, building, true, null);
		deliver.OnEndTransaction();
	}

    /// <summary>
    /// Set by the arrival handler or the dialog ending before OnExit forwards to it.
    /// </summary>
    EventObject exitObject;
    public override void OnExit()
    {
        base.OnExit();
        UnityEngine.Debug.Log("EXIT: Raid ended");
		if (!stopExec)
		{
			exitObject.OnPreEnter(eventChainKeyTag);
		}
    }

    public override EventObject GetNewInstance()
	{
		return new EventObjectRaid(null, null);
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
		// stopExec makes a later arrival or exit stop before the next node is entered.
		stopExec = true;
        exitNodes = null;
    }
}
