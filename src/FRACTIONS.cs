/// <summary>
/// Integer faction ids compared with CharacterData.fraction.
/// </summary>
public static class FRACTIONS
{
	public const int NEUTRAL = 0;

	public const int PLAYER = 1;

	public const int AI_1 = 2;

	public const int AI_2 = 3;

	public const int AI_3 = 4;
}

/// <summary>
/// Fraction ids as an enum, cast to int where compared (same values as FRACTIONS).
/// </summary>
public enum Fractions
{
	Player = FRACTIONS.PLAYER
}
