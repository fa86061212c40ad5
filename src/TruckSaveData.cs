/// <summary>
/// Pairs a saved truck with the x position of its view.
/// </summary>
public class TruckSaveData
{
    public Truck truck;
    public float pos;

    public TruckSaveData(Truck t, float p)
    {
        truck = t;
        pos = p;
    }
}
