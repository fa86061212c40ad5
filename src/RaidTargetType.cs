/// <summary>
/// How a raid target is chosen: by building key, or randomly.
/// </summary>
public enum RaidTargetType
{
	BuildingKey,
	Random,
	RandomNeutral,
	RandomPlayer,
	RandomAI1,
	RandomAI2,
	RandomAI3
}
