/// <summary>
/// Four kinds of truck: delivery, police, offender, and gang.
/// </summary>
public enum TruckType
{
    DELIVERY,
    POLICE,
    OFFENDER,
    GANG
}
