/*
 * Employee room settings: employeeSlots feeds EmployeeRoom's delete check, and setup attaches that
 * behaviour.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class EmployeeRoomData : RoomData
{
    public int employeeSlots;

    public override void SetupComponents(Room r)
    {
        r.gameObject.AddComponent<EmployeeRoom>();
    }
}
