/*
 * Event-chain node that runs another chain by key. It clones that chain from the database and
 * points each stub it reaches from the root at this node's exit. It then starts the chain and
 * deregisters itself. Control comes back to this node's exit through those stubs, not through its
 * own OnExit.
 */
using UnityEngine;

public class EventObjectEventChain : EventObject
{
    public string eventChainKey;

    private EventChain chain;

    public EventObjectEventChain()
    {
        key = "EventObjectEventChain";
        exitNamesArray = new string[] { "EventChainExit" };
        exitNodes = new EventObject[exitNamesArray.Length];
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        chain = Database<EventChain>.GetInstance().GetItem(eventChainKey).Clone() as EventChain;
        
        RecursiveSetExitNode(chain.rootNode);

        Debug.Log("EventChain: " + eventChainKey + " started");
        chain.OnPreEnter(eventChainKey);

        // Deregistration comes after the start call, so this node leaves the manager only once the
        // inner chain has begun.
        EventManager.Instance.DeregisterObject(this);
    }

    /// <summary>
    /// Depth-first walk over exit nodes that stops at stubs: each stub gets exitNodes[0] as its
    /// jump target, and nodes past a stub are not visited.
    /// </summary>
    private void RecursiveSetExitNode(EventObject obj)
    {
        if(obj is EventObjectStub)
        {
            (obj as EventObjectStub).scopeJumpNode = exitNodes[0];
        }
        else
        {
            foreach (EventObject exitNode in obj.exitNodes)
            {
                RecursiveSetExitNode(exitNode);
            }
        }
    }

    public override void OnExit()
    {
        base.OnExit();

        Debug.LogError("Should not be called");
    }

    public override EventObject GetNewInstance()
    {
        return new EventObjectEventChain();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override EventObject Clone()
    {
        EventObjectEventChain clone = base.Clone() as EventObjectEventChain;
        clone.eventChainKey = eventChainKey;
        return clone;
    }
}
