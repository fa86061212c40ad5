/// <summary>
/// Comparison used to check a task goal.
/// </summary>
public enum TaskTrackingStrategy
{
	MoreOrEqual,
	More,
	Less
}
