using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Создает нового персонажа
/// </summary>
public class EventObjectSpawnCharacter : EventObject
{
    /// <summary> Тип цели для появления </summary>
    public RaidTargetType raidTargetType;

    /// <summary> Id здания, если имеется </summary>
    public string buildingId;

    /// <summary> Массив персонажей, котоырй надо создать </summary>
    public string[] characters;

    //Какое здание будет таргетом
    private Building building;

	/// <summary>
	/// Инициация экземпляра EventObjectSpawnCharacter
	/// </summary>
	public EventObjectSpawnCharacter()
	{
        key = "SpawnCharacter";
        exitNamesArray = new[] { "OnCharSpawned" };

        exitNodes = new EventObject[exitNamesArray.Length];
        characters = new string[0];
	}
	
	/// <summary>
	/// The characters array is copied so that editing the clone's list does not change this node.
	/// </summary>
	public override EventObject Clone()
	{
		var res = base.Clone() as EventObjectSpawnCharacter;

		res.raidTargetType = raidTargetType;
		res.buildingId = buildingId;

		res.characters = new string[characters.Length];
		characters.CopyTo(res.characters, 0);

		return res;
	}

	/// <summary>
	/// Инициация ивент обжекта
	/// </summary>
	protected override void OnEnter()
	{
		// Обязательный вызов родительской версии метода
		base.OnEnter();

        var characterList = new List<CharacterData>();
        // Each key makes a new instance from its preset, so a repeated key spawns two separate
        // characters.
        foreach (var characterDataKey in characters)
        {
            var characterData = Database<CharacterData>.GetInstance().GetItem(characterDataKey);
            var characterDataInstance = characterData.CreateInstanceFromPreset();
            characterList.Add(characterDataInstance);

            // Если данный герой привязан к игроку, то добавляем его в список сотрудников
            if (characterList[characterList.Count - 1].fraction == FractionType.Player)
                EmployeeManager.Instance.AddEmployee(characterList[characterList.Count - 1] as EmployeeData);
        }

        // Определяем цель для спауна
	    switch (raidTargetType)
	    {
	        case RaidTargetType.BuildingKey:
                // Random() picks one building among the matches; with no match the result depends
                // on Random() on an empty set.
                building = Location.Instance.layout.GetBuildings(build => build.buildingSettings.nameKey == buildingId).Random();
                break;
            case RaidTargetType.Random:
                building = Location.Instance.layout.GetBuildings().Random();
                break;
            case RaidTargetType.RandomNeutral:
                building = Location.Instance.layout.GetBuildings(build => build.fraction == FractionType.Neutral).Random();
                break;
            case RaidTargetType.RandomPlayer:
                building = Location.Instance.layout.GetBuildings(build => build.fraction == FractionType.Player).Random();
                break;
            case RaidTargetType.RandomAI1:
                building = Location.Instance.layout.GetBuildings(build => build.fraction == FractionType.AI1).Random();
                break;
            case RaidTargetType.RandomAI2:
                building = Location.Instance.layout.GetBuildings(build => build.fraction == FractionType.AI2).Random();
                break;
            case RaidTargetType.RandomAI3:
                building = Location.Instance.layout.GetBuildings(build => build.fraction == FractionType.AI3).Random();
                break;
            default:
                // A new RaidTargetType value must get its own case here, or entering the node
                // throws.
                throw new ArgumentOutOfRangeException();
	    }

        // Спаунимся в оустановленной цели (автопереход)
		var characterMovementTransaction = new CharacterMovementTransaction(characterList, building, true);
		// The transaction is ended at once, which places the characters straight into the target
		// building without travel.
		characterMovementTransaction.OnEndTransaction();

		OnExit();
	}

	/// <summary>
	/// Выход из ивент обжекта
	/// </summary>
	public override void OnExit()
	{
		// Обязательный вызов родительской версии метода
		base.OnExit();

		Debug.Log("Spawn Char ended");
		//Пример перехода в первый выход
        exitNodes[0].OnPreEnter(eventChainKeyTag);
	}

	/// <summary>
	/// Создаёт копию текущего EventObject
	/// </summary>
	/// <returns>Новый EventObject с параметрами текущего</returns>
	public override EventObject GetNewInstance()
	{
        return new EventObjectSpawnCharacter();
	}

    /// <summary>
    /// Нужно вызывать, когда EventObject больше не нужен.
    /// На случай нужды очистить какие-то данные.
    /// </summary>
    public override void OnDestroy()
    {
		// Обязательный вызов родительской версии метода
        base.OnDestroy();
    }
}
