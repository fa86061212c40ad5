/// <summary>
/// Comparison used to check a task goal.
/// </summary>
public enum TaskTrackingStrategy
{
	MoreOrEqual,
	More,
	Less,
	// EventObjectCheck's name for MoreOrEqual (index 0 of its dropdown): at or above the threshold.
	Equal = MoreOrEqual
}
