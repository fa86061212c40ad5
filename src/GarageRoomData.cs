/*
 * Garage settings: truckSlots feeds the delete check, while spawnsTruck, unlocked and a random
 * pick from truckName drive the parked truck.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class GarageRoomData : RoomData
{
    public int truckSlots;
    public bool spawnsTruck;

    public bool unlocked;
    public string[] truckName;
    public override void SetupComponents(Room r)
    {
        base.SetupComponents(r);
        r.gameObject.AddComponent<GarageRoom>();
    }
}
