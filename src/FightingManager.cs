/*
 * Tracks a fight inside one building. StartFight marks the building as fighting, resets the
 * exploration map and the fighter groups keyed by fraction, and enrolls every living, non-leaving
 * employee of the building's own fraction. AddFighter and RemoveFighter then adjust these groups.
 * CheckFightEnd does nothing while a movement transaction is reported active for the building.
 * Once exactly one fraction still has fighters, the fight ends: ownership passes to that fraction
 * if it differs, statistics are tracked, and the music, alarm and save follow.
 */
using UnityEngine;
using System.Collections.Generic;

public class FightingManager {

	Building building;
	bool isFighting = false;
	public int[] explorationMap;
	/// <summary>
	/// Created by StartFight; AddFighter, RemoveFighter and CheckFightEnd expect it to exist.
	/// </summary>
	Dictionary<int, List<Fighter>> fractionFighters;

	public FightingManager (Building d) {
		building = d;
	}

	public bool IsFighting() {
		return isFighting;
	}

	public static bool AnywhereIsFighting() {
		foreach (Building building in Location.Instance.layout.GetBuildings()) {
			if (building.fightingManager.IsFighting()) {
				return true;
			}
		}
		return false;
	}

	public void AddFighter(Fighter fighter) {
		int fraction = fighter.GetFraction();
		if (!fractionFighters.ContainsKey(fraction)) {
			fractionFighters.Add(fraction, new List<Fighter>());
		}
		fractionFighters[fraction].Add(fighter);
	}

	public void RemoveFighter(Fighter fighter) {
		int fraction = fighter.GetFraction();
		if (fractionFighters.ContainsKey(fraction)) {
			fractionFighters[fraction].Remove(fighter);
		}
		CheckFightEnd();
	}

	public void CheckFightEnd() {
        if (!MovementTransactionManager.HasAnyActiveMovementTransaction(building)) {
			int fightingFractions = 0;
			// Starts as the current owner; when exactly one group is non-empty, it becomes that
			// group's fraction.
			int winningFraction = building.fraction;
			foreach (int fraction in fractionFighters.Keys) {
				if (fractionFighters[fraction].Count > 0) {
					fightingFractions++;
					winningFraction = fraction;
				}
			}

            // With no groups or with two or more fractions still holding fighters, the fight goes
            // on unchanged. For example, groups {1: two fighters, 3: none} end the fight with
            // fraction 1 winning.
            if (fightingFractions == 1) {
                isFighting = false;
				int oldFraction = building.fraction; 
				if (winningFraction != oldFraction) {
					StatisticsTracker.TrackEvent("attack_success_" + winningFraction, 1, EventTrackingStrategy.Add);
					StatisticsTracker.TrackEvent("defence_failure_" + oldFraction, 1, EventTrackingStrategy.Add);
					building.ChangeFraction(winningFraction);
				} else {
					StatisticsTracker.TrackEvent("attack_failure_" + winningFraction, 1, EventTrackingStrategy.Add);
					StatisticsTracker.TrackEvent("defence_success_" + oldFraction, 1, EventTrackingStrategy.Add);
                    // After a successful defence, the employees return to their last assignments.
                    foreach (Employee c in building.characterManager.GetCharacters<Employee>()) {
                        c.GoToLastAssignment();
                    }
				}
				fractionFighters.Clear();
                // AI controllers are numbered from 2 in LocationAIManager, so the losing
                // fraction's controller is reset only for fraction 2 or higher.
                if (oldFraction > 1 && Location.Instance.locationAIManager.HasAI()) {
                    Location.Instance.locationAIManager.GetAIController(oldFraction).ResetState();
                }
                if (!AnywhereIsFighting()) {
                    MusicController.BackToNormalTheme();
                }
                NavigationBar.Instance.SetAlarm(building, false);
                Location.Instance.Save();
			}
        } else {
            MovementTransactionManager.PrintMovementTransactions();
        }
	}

	public void InitExplorationMap() {
		explorationMap = new int[building.layout.cells.Count];
	}

	public void StartFight() {
        if (!AnywhereIsFighting()) {
            MusicController.PlayBattleTheme();
        }
		isFighting = true;

		explorationMap = new int[building.layout.cells.Count];
		fractionFighters = new Dictionary<int, List<Fighter>>();

		foreach (Employee employee in building.characterManager.GetCharacters<Employee>()) {
			if (employee.GetEmployeeData().fraction != building.fraction || employee.IsLeavingBuilding() || !employee.GetEmployeeData().IsAlive()) {
				continue;
			}
			AddFighter(employee.fighter);
		}
        NavigationBar.Instance.SetAlarm(building, true);
        Location.Instance.layout.GetBuildingView(building).GetComponent<BuildingView>().EnableFog();
	}
}
