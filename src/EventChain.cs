/*
 * Event node that starts a chain: on entry it logs and enters its root node with its own key as
 * the chain tag, and Clone also clones the root. EventManager never registers it as active, and
 * its empty OnExit does not deregister it.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class EventChain : EventObject
{
    [JsonIgnore]
    public string sub_name = "General";
    [JsonIgnore]
    public bool is_location_bound;
    public EventObject rootNode;
    public EventChain()
    {
        key = "EventChain";
    }

    protected override void OnEnter()
    {
        Debug.Log("[Event::EventChain] chain: " + key + " started");
        rootNode.OnPreEnter(key);
    }

    public override void OnExit()
    {
    }

    public override EventObject GetNewInstance()
    {
        return new EventChain();
    }

    public override EventObject Clone()
    {
        EventChain clone = base.Clone() as EventChain;
        clone.rootNode = rootNode.Clone();
        return clone;
    }
}
