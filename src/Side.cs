/// <summary>
/// One of two sides: left or right.
/// </summary>
public enum Side
{
    Left,
    Right
}
