/*
 * Holds a captive character in a prison room until the room is unlocked. When spawnsCharacter is
 * set and the data is not yet unlocked, OnRoomBuild spawns a view-only character at the first room
 * cell, with its Fighter, Collider and Character components turned off. The first OnRoomUnlock
 * marks the data unlocked and sets the character up in this building with data created from the
 * preset. It then adds the character to EmployeeManager and turns those components back on.
 */
using UnityEngine;
using Torretix.Input;

public class PrisonRoom : RoomBehaviour {

    /// <summary>
    /// Character spawned in OnRoomBuild. OnRoomUnlock relies on it having been set there.
    /// </summary>
    Character character;

    public PrisonRoomData prisonRoomData{ get { return GetRoom().GetRoomData() as PrisonRoomData; } }

    public override ActionAvailability IsDeleteAvailable()
    {
        if (!LockManager.Instance.GetLockState ("FuncMutable")) 
			return ActionAvailability.UNAVAILABLE;
        
        bool authority = room.building.fraction == (int)FractionName.Player;

        if (authority && !room.IsBuilding())
        {
            return ActionAvailability.AVAILABLE;
        }

        return ActionAvailability.INACCESSIBLE;
    }

    protected override void OnRoomUnlock()
    {
        base.OnRoomUnlock();
        if(!prisonRoomData.unlocked){
            prisonRoomData.unlocked = true;
            if(prisonRoomData.spawnsCharacter){
                // OnRoomBuild passes the preset itself to SetupView. Here, an instance created
                // from it is passed to Setup and to EmployeeManager.
                var characterData = Database<CharacterData>.GetInstance().GetItem(prisonRoomData.characterName).CreateInstanceFromPreset();
                character.Setup(GetRoom().building, characterData);
				EmployeeManager.Instance.AddEmployee(characterData as EmployeeData);
                character.enabled = true;
                character.GetComponent<Character2dAnimator>().SetInRoomSorting(false);
                character.GetComponent<Fighter>().enabled = true;
                character.GetComponent<Collider>().enabled = true;
            }
        }

    }

	protected override void OnRoomBuild()
	{

        base.OnRoomBuild();
        if(prisonRoomData.spawnsCharacter && !prisonRoomData.unlocked){
            var characterData = Database<CharacterData>.GetInstance().GetItem(prisonRoomData.characterName);
            character = CharacterFactory.SpawnImmediateInPoint(GetRoom().GetRoomCell(0).CharacterPosition()).GetComponent<Character>();
            character.SetupView(characterData);
            character.transform.parent = GetRoom().building.buildingView.transform;
            character.GetComponent<Character2dAnimator>().SetInRoomSorting(true);
            character.GetComponent<Fighter>().enabled = false;
            character.GetComponent<Collider>().enabled = false;
            character.enabled = false;
        }
    }
}
