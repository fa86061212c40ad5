/// <summary>
/// Three roles for building management: source, destination, and base.
/// </summary>
public enum BuildingManagementConfiguration
{
    SOURCE,
    DESTINATION,
    BASE
}
