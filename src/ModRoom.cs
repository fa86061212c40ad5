/*
 * Behaviour for mod rooms. Building only runs the base build step.
 */
using UnityEngine;

public class ModRoom : RoomBehaviour {

	bool unlocked = false;

	protected override void OnRoomBuild()
    {
        base.OnRoomBuild();
    }
}
