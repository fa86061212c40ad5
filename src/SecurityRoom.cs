/*
 * SecurityRoomData attaches a SecurityRoom behaviour that adds nothing to RoomBehaviour.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Rewired;

[System.Serializable]
public class SecurityRoomData : RoomData {
    public override void SetupComponents(Room r) {
        base.SetupComponents(r);
        r.gameObject.AddComponent<SecurityRoom>();
    }
}

public class SecurityRoom : RoomBehaviour {
		
}
