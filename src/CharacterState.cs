/// <summary>
/// Four states a character can be in: idle, walking, dead, assigned.
/// </summary>
public enum CharacterState
{
    Idle,
    Walking,
    Dead,
    Assigned
}
