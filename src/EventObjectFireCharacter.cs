/*
 * Event-chain node that fires one randomly chosen employee with the given key who is alive and not
 * already leaving a building, or nobody if none match, then moves on to its single exit in the
 * same call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventObjectFireCharacter : EventObject
{
	public string characterKey;

	public EventObjectFireCharacter()
	{
		key = "FireCharacter";
		exitNamesArray = new string[] { "Exited" };
		exitNodes = new EventObject[exitNamesArray.Length];
	}

    protected override void OnEnter()
	{
		base.OnEnter();
		Debug.Log("key:"+characterKey);
		List<EmployeeData> characters = EmployeeManager.Instance.GetEmployees(
			delegate(EmployeeData character)
			{
				// Because of short-circuit order, the building lookup only runs for alive
				// employees whose key matches.
				return character.key == characterKey
					&& character.IsAlive() && !character.building.characterManager.GetCharacter(character).GetComponent<Employee>().IsLeavingBuilding();
			});
		
		if (characters.Count > 0)
		{
			Debug.Log("firing");
			// With several matches one is picked at random, so at most one employee is fired per
			// entry.
			EmployeeManager.Instance.FireEmployee(characters.Random());
		}
		
        OnExit();
    }

    public override void OnExit()
    {
		base.OnExit();
		Debug.Log("Fired Character");
		exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectFireCharacter();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectFireCharacter clone = base.Clone() as EventObjectFireCharacter;
		clone.characterKey = characterKey;
		return clone;
	}
}
