/*
 * Three states of an action: available, inaccessible, or unavailable.
 */
namespace Torretix.Input
{
	public enum ActionAvailability
	{
		AVAILABLE,
		INACCESSIBLE,
		UNAVAILABLE
	}
}
