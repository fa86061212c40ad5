/*
 * Restores the stamina of employees present in the room and returns them to work once rested.
 * Arrival and departure toggle the resting animation and the fatigue bar. Update calls Rest with
 * restSpeed times TimeManager.deltaTime for each present employee until HasFullStamina holds.
 */
using UnityEngine;
using System.Linq;
using Torretix.Input;

public class RestRoom : RoomBehaviour {

	RestRoomData restRoomData { get { return room.GetRoomData() as RestRoomData; } }
	/// <summary>
	/// Receives the out value from CheckStats and is kept as a field across frames.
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
		e.animator.isResting = true;
		e.GetComponent<CharacterHUD>().EnableFatigueBar();
		e.SetEmployeeState(CharacterState.Assigned);
	}
	
	protected override void OnEmployeeLeavesRoomCell(int index)
	{
		base.OnEmployeeLeavesRoomCell(index);
		Employee e = room.GetPresentEmployees()[index];
		e.animator.isResting = false;
		e.GetComponent<CharacterHUD>().DisableFatigueBar();
	}

	void Update()
	{
		for(int i = 0; i < room.GetPresentEmployees().Count; i++)
		{
			Employee e = room.GetPresentEmployees()[i];
			if (e != null)
			{
				if (e.HasFullStamina())
				{
					if (room.GetAssignedEmployees().Contains(e))
                    {
                        // Employees assigned to the rest room itself just have their assignment
                        // reset once rested.
                        e.ResetAssignment();
                    }
					else
                    {
                        // For visitors, a SellRoom assignment with a positive id gets a chance to
                        // refill storage before the employee heads back.
                        if (e.GetCurrentAssignment() != null)
                        {   
                            var assignment = e.GetCurrentAssignment();
                            if (assignment != null && assignment.GetAssignmentId(e) > 0)
                            {   
                                var sr = assignment.GetComponent<SellRoom>();
                                if (sr != null && sr.CheckStorageBeforeGoingBack(assignment.GetAssignmentId(e)) && e.TryFullfillStorage())
                                {
                                    // Leaves Update entirely, skipping the later employees this
                                    // frame.
                                    return;
                                }
                            }
                        }

                        // Otherwise, a true result from CheckStats or a false out flag sends the
                        // employee to its last assignment.
                        if (e.CheckStats(out gotAssignmentFlag) || !gotAssignmentFlag)
                        {
                            e.GoToLastAssignment();
                        }
                    }
				}
				else
				{
					e.Rest(restRoomData.restSpeed * TimeManager.deltaTime);
				}
			}
		}
	}
}
