/// <summary>
/// Five sides in play: neutral, the player, and three gangs.
/// </summary>
public enum Fraction
{
    Neutral,
    Player,
    FirstGang,
    SecondGang,
    ThirdGang
}
