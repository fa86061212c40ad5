/// <summary>
/// An upgrade changes a property by adding to it or multiplying.
/// </summary>
public enum UpgradePropertyChangeType
{
	Add,
	Mul
}
