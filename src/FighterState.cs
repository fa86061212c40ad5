/// <summary>
/// A fighter is idle, reaching its target, or fighting it.
/// </summary>
public enum FighterState
{
    Idle,
    ReachingTarget,
    Fighting
}
