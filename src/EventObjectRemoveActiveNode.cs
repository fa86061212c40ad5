/*
 * Event-chain node that tells the event manager to kill the node with the given key, then passes
 * control to its single exit within the same call.
 */
using UnityEngine;

public class EventObjectRemoveActiveNode : EventObject
{
    public string nodeKey;

    public EventObjectRemoveActiveNode()
    {
        key = "RemoveActiveNode";
        exitNamesArray = new string[] { "OnRemoved" };
        exitNodes = new EventObject[exitNamesArray.Length];
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        Debug.Log("[Event::EventObjectRemoveActiveNode] entered");
        // The kill runs before this node's own exit, so the next node is entered after the target
        // has been removed.
        EventManager.Instance.KillNode(nodeKey);

        OnExit();
    }

    public override void OnExit()
    {
        base.OnExit();

        Debug.Log("[Event::EventObjectRemoveActiveNode] ended");
        exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

    public override EventObject GetNewInstance()
    {
        return new EventObjectRemoveActiveNode();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override EventObject Clone()
    {
        EventObjectRemoveActiveNode clone = base.Clone() as EventObjectRemoveActiveNode;
        clone.nodeKey = nodeKey;
        return clone;
    }
}
