/// <summary>
/// Rewired action ids of going back (Cancel) and acting on the active item (Submit).
/// </summary>
public static class InputCommands
{
	public const int back = RewiredConsts.Action.Cancel;
	public const int actionActive = RewiredConsts.Action.Submit;
}
