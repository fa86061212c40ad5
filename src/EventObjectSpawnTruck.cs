using System;
using UnityEngine;

/// <summary>
/// Создает новый грузовик
/// </summary>
public class EventObjectSpawnTruck : EventObject
{
    /// <summary> Тип цели для появления </summary> 
    public RaidTargetType raidTargetType;

    /// <summary> Id здания, если имеется </summary>
    public string buildingId;

    /// <summary> Массив грузовиков для создания </summary>
    public string[] trucks;

	// Цель для появления грузовиков
	private Building building;

	/// <summary>
	/// Инициация экземпляра EventObjectSpawnTruck
	/// </summary>
	public EventObjectSpawnTruck()
	{
		key = "SpawnTruck";
		exitNamesArray = new[] { "OnTruckSpawned" };

        exitNodes = new EventObject[exitNamesArray.Length];
        trucks = new string[0];
	}
	
	/// <summary>
	/// The trucks array is copied so that the clone and the original do not share it.
	/// </summary>
	public override EventObject Clone()
	{
		var res = base.Clone() as EventObjectSpawnTruck;

		res.raidTargetType = raidTargetType;
		res.buildingId = buildingId;

		res.trucks = new string[trucks.Length];
		trucks.CopyTo(res.trucks, 0);

		return res;
	}

	/// <summary>
	/// Инициация ивент обжекта
	/// </summary>
	protected override void OnEnter()
	{
		// Обязательный вызов родительской версии метода
		base.OnEnter();

		// Определяем цель для спауна
		switch (raidTargetType)
		{
			case RaidTargetType.BuildingKey:
				// Only buildings whose nameKey equals buildingId qualify, so buildingId matters
				// only for BuildingKey.
				building = Location.Instance.layout.GetBuildings(b => b.buildingSettings.nameKey == buildingId).Random();
				break;
			case RaidTargetType.Random:
				building = Location.Instance.layout.GetBuildings().Random();
				break;
			case RaidTargetType.RandomNeutral:
				building = Location.Instance.layout.GetBuildings(b => b.fraction == FractionType.Neutral).Random();
				break;
			case RaidTargetType.RandomPlayer:
				building = Location.Instance.layout.GetBuildings(b => b.fraction == FractionType.Player).Random();
				break;
			case RaidTargetType.RandomAI1:
				building = Location.Instance.layout.GetBuildings(b => b.fraction == FractionType.AI1).Random();
				break;
			case RaidTargetType.RandomAI2:
				building = Location.Instance.layout.GetBuildings(b => b.fraction == FractionType.AI2).Random();
				break;
			case RaidTargetType.RandomAI3:
				building = Location.Instance.layout.GetBuildings(b => b.fraction == FractionType.AI3).Random();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

        //Генерируем грузовики
        foreach (var truck in trucks)
        {
            // Trucks take the fraction of the chosen building, not of the player.
            var newTruck = TruckManager.Instance.CreateTruck(truck, building.fraction);
            // Each truck is moved sideways by up to 3 units either way from the building, for
            // example −1.7 to 1.3, so that several trucks do not stack.
            newTruck.truckView.transform.position =
                    Location.Instance.layout.GetBuildingView(building).transform.position +
                    Vector3.right * UnityEngine.Random.Range(-3f, 3f);
            // The state is set to Idle after placement so that the truck stays where it was put.
            newTruck.truckView.GetTruck().state = TruckState.Idle;
        }

		OnExit();
	}

	/// <summary>
	/// Выход из ивент обжекта
	/// </summary>
	public override void OnExit()
	{
		// Обязательный вызов родительской версии метода
		base.OnExit();

		Debug.Log("Spawn Truck ended");
		//Пример перехода в первый выход
		exitNodes[0].OnPreEnter(eventChainKeyTag);
	}

	/// <summary>
	/// Создаёт копию текущего EventObject
	/// </summary>
	/// <returns>Новый EventObject с параметрами текущего</returns>
	public override EventObject GetNewInstance()
	{
		return new EventObjectSpawnTruck();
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
