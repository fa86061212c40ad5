/*
 * Rest room settings: RestRoom uses restSpeed for stamina recovery, and setup attaches that
 * behaviour.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class RestRoomData : RoomData
{
    public float healSpeed;
    public float restSpeed;
	
	public override void SetupComponents(Room r)
	{
		base.SetupComponents(r);
		r.gameObject.AddComponent<RestRoom>();
	}
}
