/*
 * Base node of an event graph. OnPreEnter tags the node with its chain key and registers it with
 * EventManager, then either enters at once or, when wait is positive, subscribes to the time
 * manager's update and counts wait down in real time before entering. OnExit deregisters the node,
 * and OnDestroy also unsubscribes it. Clone copies the node and recursively clones each exit node.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public abstract class EventObject : StreamedSettings
{    
    public float wait = 0f;
    public string description;
    public string eventChainKeyTag;
    public string callbackName;
    public EventObject[] exitNodes;
    public string[] exitNamesArray;

    [JsonIgnore]
    public EventObject parent = null;

    public abstract EventObject GetNewInstance();


    protected EventObject()
    {
     
    }

    [JsonIgnore]
    public virtual string[] exitNames => exitNamesArray;
    [JsonIgnore]
    public virtual int exitCount => exitNames.Length;

    public void OnPreEnter(string eventChainKeyTag)
    {
        this.eventChainKeyTag = eventChainKeyTag;
        EventManager.Instance.RegisterObject(this);
        // A wait of zero or less enters at once without subscribing to updates.
        if (wait <= 0f)
        {
            OnEnter();
        }
        else
        {
            TimeManager.Instance.updateEvent += Update;
        }
    }

    protected virtual void OnEnter()
    {
    }

    public virtual void Update()
    {
        wait -= TimeManager.realDeltaTime;
        // The check is strict: a wait of 1 with steps of 0.5 reaches 0 after two updates and
        // enters on the third, at -0.5.
        if (wait < 0)
        {
            TimeManager.Instance.updateEvent -= Update;
            OnEnter();
        }
    }

    public virtual void OnExit()
    {
        EventManager.Instance.DeregisterObject(this);
    }

    public virtual void OnDestroy()
    {
        TimeManager.Instance.updateEvent -= Update;
        EventManager.Instance.DeregisterObject(this);
    }

    public virtual EventObject Clone()
    {
        // MemberwiseClone is shallow, so the arrays below are built fresh to keep the clone's
        // exits apart from this node's.
        EventObject clone = MemberwiseClone() as EventObject;
        clone.wait = wait;
        clone.eventChainKeyTag = eventChainKeyTag;
        clone.description = description;
        clone.callbackName = callbackName;
        if (exitNodes != null)
        {
            clone.exitNodes = new EventObject[exitNodes.Length];
            // exitNamesArray must be at least as long as exitNodes.
            clone.exitNamesArray = new string[exitNodes.Length];
            for (int i = 0; i < exitNodes.Length; i++)
            {
                clone.exitNodes[i] = exitNodes[i] != null ? exitNodes[i].Clone() : null;
                clone.exitNamesArray[i] = exitNamesArray[i];
            }
        }
        return clone;
    }
}
