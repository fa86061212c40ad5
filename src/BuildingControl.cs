/// <summary>
/// Who controls a building.
/// </summary>
public static class BuildingControl
{
	/// <summary>
	/// The controlling fraction's id (same values as FRACTIONS): EMPTY is neutral, ENEMY to ENEMY3
	/// the three AI gangs.
	/// </summary>
	public static class ControllerType
	{
		public const int EMPTY = FRACTIONS.NEUTRAL;
		public const int ENEMY = FRACTIONS.AI_1;
		public const int ENEMY2 = FRACTIONS.AI_2;
		public const int ENEMY3 = FRACTIONS.AI_3;
	}
}
