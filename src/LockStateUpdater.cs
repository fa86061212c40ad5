/*
 * Shows or hides its GameObject to match one lock key. It reads the state once in Start and then
 * follows LockManager change events.
 */
using UnityEngine;

public class LockStateUpdater : MonoBehaviour
{
    public string lockKeyString = default;

    private void Awake()
    {
        // It subscribes in Awake and unsubscribes in OnDestroy, so events still arrive while the
        // object is inactive.
        LockManager.LockChanged += UpdateState;
    }

    public void OnDestroy()
    {
         LockManager.LockChanged -= UpdateState;
    }

    private void Start()
    {
        this.gameObject.SetActive(LockManager.Instance.GetLockState(lockKeyString));
    }

    private void UpdateState(string updatedLockKey, bool updatedLockState)
    {
        // Changes to other keys are ignored.
        if (updatedLockKey != lockKeyString)
        {
            return;
        }
        Debug.Log("[Lock::LockStateUpdater] update state: " + lockKeyString + " - " + updatedLockState, this.gameObject);
        this.gameObject.SetActive(updatedLockState);
    }
}
