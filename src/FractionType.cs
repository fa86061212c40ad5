/// <summary>
/// Fraction ids as compared with CharacterData.fraction and Building.fraction (see FRACTIONS).
/// </summary>
public static class FractionType
{
	public const int Neutral = FRACTIONS.NEUTRAL;
	public const int Player = FRACTIONS.PLAYER;
	public const int AI1 = FRACTIONS.AI_1;
	public const int AI2 = FRACTIONS.AI_2;
	public const int AI3 = FRACTIONS.AI_3;
}
