/*
 * Building settings that stream to and from JSON through Newtonsoft, with sub_name,
 * is_location_bound and the inherited path kept out of JSON. Clone starts from a shallow
 * memberwise copy. It then replaces the four nested data objects with their own clones, so the
 * copy shares none of them with the source.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class BuildingAIData
{
	public BuildingAIData Clone()
	{
		// Every field is a value type, so a memberwise copy is complete.
		return base.MemberwiseClone() as BuildingAIData;
	}

	public float AIDailyIncome;

	public int AIDefenceCount;

	public int AIDropChance;

	public int AIMinAttackCount;

	public int AIMaxAttackCount;

	public float AIAttackTimeLimit;
}

[Serializable]
public class BuildingSettings : StreamedSettings
{
	public override Settings Clone()
	{
		BuildingSettings buildingSettings = base.MemberwiseClone() as BuildingSettings;
		// If any of the four nested objects is null, Clone throws a NullReferenceException.
		buildingSettings.layout = this.layout.Clone();
		buildingSettings.characters = this.characters.Clone();
		buildingSettings.decor = this.decor.Clone();
		buildingSettings.ai = this.ai.Clone();
		return buildingSettings;
	}

	[JsonIgnore]
	public string sub_name = "General";

	[JsonIgnore]
	public bool is_location_bound;

	public string nameKey;

	public string customName;

	public int upperFloors;

	public int verticalSize;

	public int horizontalSize;

	public int fraction;

	public int initialElectricity;

	public BuildingAIData ai;

	public BuildingLayoutData layout;

	public BuildingCharacterData characters;

	public BuildingDecorData decor;
}
