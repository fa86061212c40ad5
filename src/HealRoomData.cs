/*
 * Heal room settings: HealRoom heals by healSpeed times TimeManager.deltaTime each frame, and
 * setup attaches that behaviour.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class HealRoomData : RoomData
{
    public float healSpeed;
	public float restSpeed;
	
	public override void SetupComponents(Room r)
    {
        base.SetupComponents(r);
        r.gameObject.AddComponent<HealRoom>();
    }
}
