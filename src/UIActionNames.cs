/// <summary>
/// Rewired action ids of the context panels' actions (the gamepad buttons GamepadControls shows):
/// a move or setup action on Submit (a room panel already holds upgrade and delete on Option1
/// and Option2), the inventory on Option1, firing on Option2.
/// </summary>
public static class UIActionNames
{
	public const int MOVE = RewiredConsts.Action.Submit;
	public const int OPEN_ADVANCED_INVENTORY = RewiredConsts.Action.Option1;
	public const int FIRE = RewiredConsts.Action.Option2;
}
