/// <summary>
/// Truck states, from locked and idle through queued, moving, loading, unloading.
/// </summary>
public enum TruckState
{
	Locked,
    Idle,
    Queued,
    Moving,
    Loading,
    Unloading
}
