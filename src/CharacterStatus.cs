/// <summary>
/// Activities a character can be busy with, with IDLE for none.
/// </summary>
public enum CharacterStatus
{
    PRODUCING,
    SELLING,
    RESTING,
    HEALING,
    FIGHTING,
    TRAINING,
    RESEARCHING,
    IDLE
}
