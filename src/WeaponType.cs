/// <summary>
/// Weapon classes, in the order callers compare them: melee up to Melee2 (adds the
/// character's damage), from Spear on the character's damage is not added, and from Shotgun on the
/// default weapon is used at close range.
/// </summary>
public enum WeaponType
{
    Default,
    Fist,
    Melee,
    Melee2,
    Spear,
    OneHanded,
    TwoHanded,
    Shotgun
}
