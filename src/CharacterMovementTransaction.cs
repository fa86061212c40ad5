/*
 * Moves a group of characters to a target building. Unless the move is immediate, each character's
 * current building is recorded as its origin, its employee component is told to leave and then
 * disabled, and per-origin counts track who is still leaving. When an origin's last character has
 * left, a truck drives from that origin to the target. When the last truck arrives, or when
 * OnEndTransaction is called directly, the callback runs and one spawn request per character is
 * queued at the target. The transaction stays registered until its last spawn completes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterMovementTransaction {
	System.Action transporterReachedTargetCallback;
	public Building targetBuilding;
	List<CharacterData> data;
	List<Building> origins;
	
	Dictionary<Building, int> leavingCounts;

    int leavingTruckCount;

	/// <summary>
	/// Indexed by the character's fraction, so it covers fractions 0 to 4.
	/// </summary>
	string[] carKey = new string[]{"raid_car_0", "raid_car_1", "raid_car_2", "raid_car_3", "raid_car_4"};

	public CharacterMovementTransaction(List<CharacterData> d, Building dist, bool immedeate = false, System.Action callback = null) {
		data = d;
		targetBuilding = dist;
		if (!immedeate) {
			transporterReachedTargetCallback = callback;
			leavingCounts = new Dictionary<Building, int>();
			origins = new List<Building>();
			foreach (CharacterData cdata in data) {
				cdata.origin = cdata.building;
				if (!origins.Contains(cdata.origin)) {
					origins.Add(cdata.origin);
					leavingCounts.Add(cdata.origin, 0);
				}
				leavingCounts[cdata.origin]++;
				GameObject character = cdata.building.characterManager.GetCharacter(cdata).gameObject;
				character.GetComponent<Employee>().LeaveBuilding(OnOffenderLeavesBuilding);
				character.GetComponent<Employee>().enabled = false;
			}
            // One truck per distinct origin, so this counts the trucks that still have to arrive.
            leavingTruckCount = origins.Count;
		}
		MovementTransactionManager.RegisterMovementTransaction(this);
	}

	void OnOffenderLeavesBuilding(CharacterData cdata) {
		// The character is removed from its old building with a 1 second destroy delay before its
		// origin's count drops.
		cdata.building.characterManager.RemoveCharacter(cdata, 1);
		leavingCounts[cdata.origin]--;
		if (leavingCounts[cdata.origin] == 0)	{
            // Only the last leaver of an origin gets here, so each origin sends exactly one truck.
            TruckView transporter = TruckManager.Instance.CreateTruck(carKey[cdata.fraction], cdata.fraction).truckView;
            transporter.transform.position = Location.Instance.layout.GetBuildingView(cdata.origin).transform.position;
			transporter.MoveTo(Location.Instance.layout.GetBuildingView(targetBuilding).transform.position.x);
			transporter.OnTargetReached += () => {
				leavingTruckCount--;
				if (leavingTruckCount == 0) {
					OnEndTransaction();
				}
				transporter.Remove();
			};
		}
	}

	public void OnEndTransaction() {
		if (transporterReachedTargetCallback != null) {
			transporterReachedTargetCallback();
		}
        int spawnCount = data.Count;
        for (int i = 0, c = data.Count; i < c; ++i) {
            CharacterData d = data[i];
            CharacterFactory.EnqueueSpawnRequest(targetBuilding, (GameObject go) => {
                // The transaction is unregistered as soon as the last spawn callback starts, so
                // the fight check below runs with it already gone.
                spawnCount--;
                if (spawnCount == 0) {
					MovementTransactionManager.RemoveMovementTransaction(this);
                }
                go.GetComponent<Character>().Setup(targetBuilding, d);
                targetBuilding.layout.GetEntranceCell().ToggleDoor();

				if (spawnCount == 0 && targetBuilding.fightingManager.IsFighting()) {
					targetBuilding.fightingManager.CheckFightEnd();
				}
            });
        }
	}
}
