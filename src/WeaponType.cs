/// <summary>
/// Weapon classes.
/// </summary>
public enum WeaponType
{
    Default,
    Melee,
    OneHanded,
    TwoHanded
}
