/*
 * Implementers return the ActionSetup for an action given as int.
 */
namespace Torretix.Input
{
	public interface IActionControlled
	{
        ActionSetup GetActionSetup(int actionName);
	}
}
