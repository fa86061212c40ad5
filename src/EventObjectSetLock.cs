/*
 * Event-chain node that sets the named lock to lockState through the lock manager, then moves on
 * to its single exit within the same call.
 */
using UnityEngine;

public class EventObjectSetLock : EventObject
{
    public string lockKey;
    public bool lockState;

    public EventObjectSetLock()
    {
        key = "SetLock";
        exitNamesArray = new string[] { "OnLockSet" };
        exitNodes = new EventObject[exitNamesArray.Length];
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        Debug.Log("[Lock::EventObjectSetLock] set lock started: " + lockKey);
        LockManager.Instance.ChangeLockState(lockKey, lockState, false);

        OnExit();
    }

    public override void OnExit()
    {      
        base.OnExit();

        Debug.Log("[Lock::EventObjectSetLock] set lock ended: " + lockKey);
        exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

    public override EventObject GetNewInstance()
    {
        return new EventObjectSetLock();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override EventObject Clone()
    {
        EventObjectSetLock clone = base.Clone() as EventObjectSetLock;
        // Copying both key and state makes a cloned chain set the same lock to the same value.
        clone.lockKey = lockKey;
        clone.lockState = lockState;
        return clone;
    }
}
