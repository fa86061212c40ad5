/// <summary>
/// Three ways of tracking an event's value: add, max, or update.
/// </summary>
public enum EventTrackingStrategy
{
	Add,
	Max,
	Update
}
