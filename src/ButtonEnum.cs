/// <summary>
/// Rewired action ids of the confirm and back buttons.
/// </summary>
public static class ButtonEnum
{
	public const int Submit = RewiredConsts.Action.Submit;
	public const int Cancel = RewiredConsts.Action.Cancel;
}
