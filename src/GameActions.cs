/// <summary>
/// Rewired action ids of a room's upgrade (Option1) and delete (Option2) actions.
/// </summary>
public static class GameActions
{
	public const int UPGRADE = RewiredConsts.Action.Option1;
	public const int DELETE = RewiredConsts.Action.Option2;
}
