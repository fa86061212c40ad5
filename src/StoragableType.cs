/// <summary>
/// Kinds of storable goods, with Empty for none and Money.
/// </summary>
public enum StoragableType
{
    Empty,
    Green,
    Purple,
    Brown,
    White,
    Money
}
