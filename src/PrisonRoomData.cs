/*
 * Prison settings: spawnsCharacter and the saved unlocked flag decide whether PrisonRoom spawns
 * and then frees the character named by characterName.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class PrisonRoomData : RoomData
{
    public bool spawnsCharacter;

    public bool unlocked;
    public string characterName;
    public override void SetupComponents(Room r)
    {
        base.SetupComponents(r);
        r.gameObject.AddComponent<PrisonRoom>();
    }
}
