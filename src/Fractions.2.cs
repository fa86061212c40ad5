/// <summary>
/// Fraction ids as an enum, cast to int where compared (same values as FRACTIONS).
/// </summary>
public enum Fractions
{
	Player = FRACTIONS.PLAYER
}
