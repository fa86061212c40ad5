/// <summary>
/// Version of the game, shown on the login and technical info labels and stored with each save.
/// </summary>
public static class ProjectInfo
{
    public const string Version = "1.0.0";
}
