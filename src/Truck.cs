/*
 * Base data for a truck, serialized as streamed settings; the JsonIgnore members (state, view and
 * computed name) exist only at runtime. Subclasses override CreateInstanceFromPreset, Clone and
 * Update, and TruckView calls Update each frame.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class Truck : StreamedSettings
{
    public string truckNameId;

    [JsonIgnore]
    public string truckName
    {
        get
        {
            // A custom name wins when it is set; otherwise the name id is localized.
            return string.IsNullOrEmpty(customName) ? truckNameId.Localize() : customName;
        }
    }

    public string customName;
    public string spriteName;
    public string[] truckSkins;

    [JsonIgnore]
    public TruckState state;

    public TruckType truckType;

    [JsonIgnore]
    public TruckView truckView;

    public string descriptionText;

    public float speed;

    public int fraction;

    public virtual Truck CreateInstanceFromPreset()
    {
        // MemberwiseClone copies shallowly, so arrays such as truckSkins are shared with the
        // preset. The int overload of Random.Range excludes its maximum, so any index from 0 to
        // Length - 1 can be picked.
        var truck = MemberwiseClone() as Truck;
        truck.spriteName = truckSkins[Random.Range(0, truckSkins.Length)];
        return truck;
    }

    public override Settings Clone()
    {
        return MemberwiseClone() as Truck;
    }

    public virtual void Update()
    {
    }

    public override string ToString()
    {
        var debugInfo = new System.Text.StringBuilder();
        debugInfo.AppendFormat("Type:\t{0}\n", truckType.ToString());
        debugInfo.AppendFormat("Name:\t{0}\n", truckName);
        debugInfo.AppendFormat("Sprite:\t{0}\n", spriteName);       
        debugInfo.AppendFormat("Speed:\t{0:0.0}\n", speed);        
        debugInfo.AppendFormat("State:\t{0}\n", state.ToString());
        return debugInfo.ToString();
    }
}
