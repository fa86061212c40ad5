/*
 * Heals employees who are present in the room and sends them back once they are at full health.
 * Arrival and departure toggle the healing animation and the health bar. Update heals each present
 * employee by healSpeed times the frame's delta time until they are full.
 */
using System;
using System.Linq;
using Torretix.Input;

public class HealRoom : RoomBehaviour
{
	HealRoomData healRoomData{ get { return room.GetRoomData() as HealRoomData; } }
	/// <summary>
	/// Out value from CheckStats, stored as a field and reused every frame.
	/// </summary>
	bool gotAssignmentFlag;
	
	public override ActionAvailability IsDeleteAvailable()
	{
		if (!LockManager.Instance.GetLockState ("FuncMutable")) 
			return ActionAvailability.UNAVAILABLE;
		
		bool authority = room.building.fraction == (int)FractionName.Player;

		if (authority && !room.IsBuilding())
		{
			return ActionAvailability.AVAILABLE;
		}
		return ActionAvailability.INACCESSIBLE;
	}
	
	protected override void OnEmployeeReachedRoomCell(int index)
	{
		base.OnEmployeeReachedRoomCell(index);
		AudioController.Play ("Rest", transform.position);
		Employee e = room.GetPresentEmployees()[index];
		e.animator.isHealing = true;
		e.GetComponent<CharacterHUD>().EnableHealthBar();
		e.SetEmployeeState(CharacterState.Assigned);
	}
	
	protected override void OnEmployeeLeavesRoomCell(int index)
	{
		base.OnEmployeeLeavesRoomCell(index);
		Employee e = room.GetPresentEmployees()[index];
		e.animator.isHealing = false;
		e.GetComponent<CharacterHUD>().DisableHealthBar();
	}

	void Update()
	{
		for (int i = 0; i < room.GetPresentEmployees().Count; i++)
		{
			Employee e = room.GetPresentEmployees()[i];
			if (e != null)
			{
				if (e.GetEmployeeData().HasFullHealth())
				{
					if (room.GetAssignedEmployees().Contains(e))
                    {
                        // An employee assigned to this room itself has its assignment reset once
                        // healed.
                        e.ResetAssignment();
                    }
					else
                    {
                        // For employees visiting from another assignment: if that assignment is a
                        // SellRoom and the id is positive, the storage check and
                        // TryFullfillStorage run first.
                        if (e.GetCurrentAssignment() != null)
                        {   
                            var assignment = e.GetCurrentAssignment();
                            if (assignment != null && assignment.GetAssignmentId(e) > 0)
                            {   
                                var sr = assignment.GetComponent<SellRoom>();
                                if (sr != null && sr.CheckStorageBeforeGoingBack(assignment.GetAssignmentId(e)) && e.TryFullfillStorage())
                                {
                                    // Returns from Update, so the remaining present employees are
                                    // not processed until the next frame.
                                    return;
                                }
                            }
                        }

                        // Otherwise the employee goes back to its last assignment when CheckStats
                        // returns true or its out flag is false.
                        if (e.CheckStats(out gotAssignmentFlag) || !gotAssignmentFlag)
                        {
                            e.GoToLastAssignment();
                        }
                    }
				}
				else
				{
					e.GetEmployeeData().Heal(healRoomData.healSpeed * TimeManager.deltaTime);
				}
			}
		}
	}
}
