/*
 * Decides whether a decor room may be deleted. It is unavailable while the "FuncMutable" lock
 * state is false, available to the player's fraction once the room is no longer building, and
 * inaccessible otherwise.
 */
using Torretix.Input;
using UnityEngine;

public class DecorRoom : RoomBehaviour
{

    private DecorRoomData decorRoomData{ get { return room.GetRoomData() as DecorRoomData; } }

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

    protected override void OnRoomBuild()
    {
        base.OnRoomBuild();
    }
}
