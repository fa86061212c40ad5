/*
 * Electricity room settings: electricitySlots is subtracted from capacity in ElectricityRoom's
 * delete check, and setup attaches that behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ElectricityRoomData : RoomData
{
    public int electricitySlots;

    public override void SetupComponents(Room r)
    {
        base.SetupComponents(r);
        r.gameObject.AddComponent<ElectricityRoom>();
    }
}
