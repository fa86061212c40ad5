/// <summary>
/// Damage passed to Fighter.Hit: the amount, the attacking fighter or null, the weapon for hit
/// effects, and a hit-sound flag.
/// </summary>
public struct HitInfo
{
    public bool isPlayingSound;
    public float hitPoints;
    public Fighter sender;
    public WeaponItem weapon;

    public HitInfo(float hp, Fighter hSender = null, WeaponItem w = null, bool playSound = false)
    {
        hitPoints = hp;
        sender = hSender;
        weapon = w;
        isPlayingSound = playSound;
    }
}
