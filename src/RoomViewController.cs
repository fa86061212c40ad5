/*
 * Drives a room's visuals from its Room and RoomData events. Setup subscribes to those events and
 * attaches shadow and lamp objects chosen by room size. It then sets the sprites, creates one
 * device object per animation controller found for the base sprite name, and shows the devices for
 * the current upgrade. Lock, unlock and presence events fire triggers on the active devices,
 * assignment toggles the lamp, and OnRoomRemove unsubscribes everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomViewController : MonoBehaviour
{
    [SerializeField] private List<GameObject> upgradeDevices;
    [SerializeField] private List<GameObject> defaultDevices;
    private Animator lampView;

    /// <summary>
    /// Animators of the devices currently shown. OnUpgradeChanged rebuilds this list, and every
    /// trigger handler targets it.
    /// </summary>
    private List<Animator> activeDevices;

    [SerializeField] private SpriteRenderer backgroundView;
    [SerializeField] private SpriteRenderer foregroundView;
    [SerializeField] private SpriteRenderer lockedView;

    /// <summary>
    /// Upgrade devices keyed by object name, from "device_1" upwards.
    /// </summary>
    private Dictionary<string, GameObject> availableUpgrades;

    Room room;
    RoomData roomData;

    /// <summary>
    /// The handlers rely on room, roomData, lampView and activeDevices, and these are only set
    /// here.
    /// </summary>
    public void Setup(Room currentRoom)
    {
        room = currentRoom;
        roomData = room.GetRoomData();

        roomData.OnUpgradeChanged += OnUpgradeChanged;
        room.onRoomLock += OnRoomLock;
        room.onRoomUnlock += OnRoomUnlock;
        room.onRoomRemove += OnRoomRemove;
        room.onEmployeeAssignesToRoomCell += OnRoomAssignment;
        room.onEmployeeDisassignesFromRoomCell += OnRoomDisassignment;
        room.onEmployeeReachedRoomCell += OnRoomPresent;
        room.onEmployeeLeavesRoomCell += OnRoomUnpresent;

        GameobjectHelpers.AttachGameObject(gameObject, "roomShadow" + roomData.size);
        lampView = GameobjectHelpers.AttachGameObject(gameObject, "roomLamp" + roomData.size).GetComponent<Animator>();

        availableUpgrades = new Dictionary<string, GameObject>();
        activeDevices = new List<Animator>();

        #region SET SPRITES

        backgroundView.sprite = SpriteBase.GetSprite(roomData.randomBackgroudSpriteName);
        foregroundView.sprite = SpriteBase.GetSprite(roomData.foregroudSpriteName);
        lockedView.sprite = SpriteBase.GetSprite(roomData.lockedSpriteName);

        #endregion

        GameObject device;
        int i = 0;
        // Looks up controllers named baseSpriteName_0, _1 and so on until one is missing. For
        // example, with _0 to _2 present, _0 becomes the default device and _1 and _2 become
        // upgrade devices.
        var deviceController = Database<NamedAnimationOverrideController>.GetInstance().GetItem(roomData.baseSpriteName + "_" + i);
        while (deviceController != null)
        {
            device = GameobjectHelpers.AttachGameObject(gameObject, "roomDeviceView");
            device.name = "device_" + i;
            device.GetComponent<Animator>().runtimeAnimatorController = deviceController.controller;
            if (i == 0)
            {
                defaultDevices.Add(device);
            }
            else
            {
                upgradeDevices.Add(device);
            }
            // Every device starts hidden. OnUpgradeChanged decides which ones to show.
            device.SetActive(false);

            i++;
            deviceController = Database<NamedAnimationOverrideController>.GetInstance().GetItem(roomData.baseSpriteName + "_" + i);
        }

        foreach (var avDevice in upgradeDevices)
        {
            // Keys are the names set above, so upgrade device n is found as "device_" + n.
            availableUpgrades.Add(avDevice.name, avDevice);
        }

        // Shows the devices for whatever upgrade the data already holds.
        OnUpgradeChanged(null, null);
        
    }

    /// <summary>
    /// Also subscribed to onRoomRemove, so it runs when the room is removed and detaches every
    /// handler added in Setup.
    /// </summary>
    public void OnRoomRemove()
    {
        //Removal
        roomData.OnUpgradeChanged -= OnUpgradeChanged;
        room.onRoomLock -= OnRoomLock;
        room.onRoomUnlock -= OnRoomUnlock;
        room.onRoomRemove -= OnRoomRemove;
        room.onEmployeeAssignesToRoomCell -= OnRoomAssignment;
        room.onEmployeeDisassignesFromRoomCell -= OnRoomDisassignment;
        room.onEmployeeReachedRoomCell -= OnRoomPresent;
        room.onEmployeeLeavesRoomCell -= OnRoomUnpresent;
    }

    public void OnRoomLock()
    {
        foreach (var device in activeDevices)
        {
            // Skips animators that are destroyed or not yet initialized.
            if (device != null && device.isInitialized)
            {
                device.SetTrigger("Locked");
            }
        }
    }


    public void OnRoomUnlock()
    {
        foreach (var device in activeDevices)
        {
            if (device != null && device.isInitialized)
            {
                device.SetTrigger("Unlocked");
            }
        }
    }
    
    /// <summary>
    /// Assignment and disassignment switch the lamp on and off, but only for assignable rooms. The
    /// cell index is not used.
    /// </summary>
    public void OnRoomAssignment(int i)
    {
        if (roomData.isAssignable)
        {
            lampView.SetBool("IsOn", true);
        }
    }

    public void OnRoomDisassignment(int i)
    {
        if (roomData.isAssignable)
        {
            lampView.SetBool("IsOn", false);
        }
    }

    public void OnRoomPresent(int i)
    {
        foreach (var device in activeDevices)
        {
            if (device != null && device.isInitialized)
            {
                device.SetTrigger("Active");
            }
        }
    }


    public void OnRoomUnpresent(int i)
    {
        foreach (var device in activeDevices)
        {
            // Also skipped while the application is quitting.
            if (device != null && device.isInitialized && !GameUtilities.applicationQuit)
            {

                device.SetTrigger("Idle");
            }
        }
    }
    /// <summary>
    /// Hides the old devices. It then shows the default devices when there is no upgrade, or
    /// otherwise the device matching the upgrade's position in availabaleUpgrades. The event's
    /// lists are never read, so Setup can pass nulls.
    /// </summary>
    protected void OnUpgradeChanged(List<string> added, List<string> removed)
    {
        foreach (var device in activeDevices)
        {
            device.gameObject.SetActive(false);
        }

        activeDevices.Clear();
        if (string.IsNullOrEmpty(roomData.currentUpgrade))
        {
            foreach (var device in defaultDevices)
            {
                if (device.GetComponent<Animator>() != null)
                {
                    activeDevices.Add(device.GetComponent<Animator>());
                }
            }
        }
        if (!string.IsNullOrEmpty(roomData.currentUpgrade))
        {
            // The upgrade at list index k maps to device_(k+1), because device_0 is the default.
            // For example, the second upgrade, at index 1, shows device_2.
            var index = roomData.availabaleUpgrades.IndexOf(roomData.currentUpgrade);
            var device = availableUpgrades["device_" + (index + 1)];
            if (device.GetComponent<Animator>() != null)
            {
                activeDevices.Add(device.GetComponent<Animator>());
            }
        }
        foreach (var device in activeDevices)
        {
            device.gameObject.SetActive(true);
            foreach (var sr in device.gameObject.GetComponentsInChildren<SpriteRenderer>(false))
            {
                // Only active child sprites of the shown devices are passed to
                // SpriteHelpers.Appear.
                SpriteHelpers.Appear(sr);
            }
        }


    }
}
