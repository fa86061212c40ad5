/*
 * Ties an employee room to EmployeeManager. The room registers on unlock and unregisters on lock,
 * and deletion needs enough free slots to absorb this room's employeeSlots.
 */
using Torretix.Input;

public class EmployeeRoom : RoomBehaviour
{
	public EmployeeRoomData employeeRoomData { get { return room.GetRoomData() as EmployeeRoomData; } }
	
	public override ActionAvailability IsDeleteAvailable()
	{
		if (!LockManager.Instance.GetLockState ("FuncMutable")) 
			return ActionAvailability.UNAVAILABLE;
		
		bool authority = room.building.fraction == (int)FractionName.Player;

		// For example, 3 available slots with employeeSlots 2 allow deletion, while employeeSlots
		// 4 would not.
		if (authority && EmployeeManager.Instance.GetAvailableSlots() >= employeeRoomData.employeeSlots && !room.IsBuilding())
		{
			return ActionAvailability.AVAILABLE;
		}
		return ActionAvailability.INACCESSIBLE;
	}
	
	protected override void OnRoomLock()
	{
		base.OnRoomLock();
		EmployeeManager.Instance.RemoveEmployeeRoom(this);
	}

	protected override void OnRoomUnlock()
	{
		base.OnRoomUnlock();
		EmployeeManager.Instance.AddEmployeeRoom(this);
	}
}
