/// <summary>
/// Fraction ids (same values as FRACTIONS).
/// </summary>
public static class FactionNames
{
	public const int PLAYER = FRACTIONS.PLAYER;
}
