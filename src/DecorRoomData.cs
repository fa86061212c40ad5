/*
 * Decor room settings: SetupComponents runs the base setup, then attaches a DecorRoom behaviour to
 * the room's object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DecorRoomData : RoomData
{
    public bool generateDecor;
    public int styleId;


    public override void SetupComponents(Room r)
    {
        base.SetupComponents(r);
        r.gameObject.AddComponent<DecorRoom>();
    }
}
