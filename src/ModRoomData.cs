/*
 * Mod room settings with a mod name and a value. Setup attaches a ModRoom after the base setup.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class ModRoomData : RoomData
{
    public string modName;
    public float modValue;

    public override void SetupComponents(Room r)
    {
        base.SetupComponents(r);
        r.gameObject.AddComponent<ModRoom>();
    }
}
