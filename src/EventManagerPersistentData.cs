/// <summary>
/// Holds the saveable event state: the current random event weights, the base weight per key and
/// the active nodes. UpdateRandomEventSet clears both weight collections and refills them, copying
/// each entry into the list so that later weight changes leave the caller's objects and the base
/// values untouched. A duplicate key makes Dictionary.Add throw.
/// </summary>
[System.Serializable]
public class EventManagerPersistentData
{
    public EventManagerPersistentData()
    {
        randomEvents = new System.Collections.Generic.List<WeightedSettings>();
        randomEventsSet = new System.Collections.Generic.Dictionary<string, float>();
        activeEventObjects = new System.Collections.Generic.List<EventObject>();
    }

    public void UpdateRandomEventSet(System.Collections.Generic.List<WeightedSettings> newSet)
    {
        randomEvents.Clear();
        randomEventsSet.Clear();
        foreach (WeightedSettings set in newSet)
        {
            randomEventsSet.Add(set.key, set.weight);
            randomEvents.Add(new WeightedSettings(set.key, set.weight));
        }
    }

    public System.Collections.Generic.List<WeightedSettings> randomEvents;
    public System.Collections.Generic.List<EventObject> activeEventObjects;
    public System.Collections.Generic.Dictionary<string, float> randomEventsSet;
}
