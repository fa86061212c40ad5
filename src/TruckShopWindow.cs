/*
 * Shop window listing the delivery trucks that the current location offers and that are unlocked.
 * SetGarage fills the list and view for a garage room, then selects the first row at the end of
 * the frame. Rows call CanBuy to show their state and Buy to purchase. A failed purchase punches
 * the money or slot label and plays a negative sound. A successful one pays, spawns the truck
 * through the room's GarageRoom and closes the window.
 */
using DG.Tweening;
using Torretix.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TruckShopWindow : BaseManagementWindow<DeliveryTruck>
{
    [SerializeField]
    private Button salaryButton;

    [SerializeField]
    private Button speedButton;

    [SerializeField]
    private Button capacityButton;

    [SerializeField]
    private Button hireButton;

    [SerializeField]
    private Image hireButtonIcon;

    private Transform moneyLabel;
    private Transform slotsLabel;

    private Room room;

    private List<DeliveryTruck> hireList;

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();
        hireList = new List<DeliveryTruck>();
        moneyLabel = UIManager.Instance.moneyLabel;
        slotsLabel = UIManager.Instance.truckSlotsLabel;

        // Keys must match the sortingButtons keys and the row highlight keys; the price column is
        // sorted through the hire button.
        sortingDelegates = new Dictionary<string, Func<DeliveryTruck, object>>()
        {
            {"salary", x => x.salary},
            {"speed", x => x.speed},
            {"capacity", x => x.storageViewConfig.storageModelSettings.GetCapacity()},
            {"price", x => x.price}
        };
        sortingButtons = new Dictionary<string, Button>()
        {
            {"salary", salaryButton},
            {"speed", speedButton},
            {"capacity", capacityButton},
            {"price", hireButton}
        };
        SetSortingButtons(sortingButtons.Values);
    }
    #endregion

    public void SetGarage(Room garageRoom)
    {
        room = garageRoom;
        SetupList();        
        SetupView(hireList);
        StartCoroutine(SelectFirstItemCoroutine());
    }

    public bool CanBuy(DeliveryTruck truck)
    {
        // The price is passed negated because buying is an outgoing transaction. Free slots must
        // exceed active trucks: 4 slots with 3 active passes, 3 slots with 3 active does not.
        return Wallet.Instance.CanProcessTransaction(-truck.price) && TruckManager.Instance.GetAvailableTruckSlots() > TruckManager.Instance.GetActiveTrucks().Count;
    }

    public void Buy(DeliveryTruck truck)
    {
        // Tweens created from here on ignore Time.timeScale, so the punches play at normal speed
        // even when the time scale is 0.
        DOTween.defaultTimeScaleIndependent = true;
        if (!CanBuy(truck))
        {
            // Both reasons are checked separately, so a lack of both money and slots punches both
            // labels. The id check keeps a punch from restarting while the tween with that id is
            // still running.
            if (!Wallet.Instance.CanProcessTransaction(-truck.price) && !DOTween.IsTweening(1700))
            {
                moneyLabel.DOPunchScale(Vector3.one * 0.1f, 0.5f, 0, 0f).SetId(1700);
            }

            if (TruckManager.Instance.GetAvailableTruckSlots() <= TruckManager.Instance.GetActiveTrucks().Count && !DOTween.IsTweening(1701))
            {
                slotsLabel.DOPunchScale(Vector3.one * 0.1f, 0.5f, 0, 0f).SetId(1701);
            }

            AudioController.Play("Selection negative");
        }
        else if (Wallet.Instance.TryProcessTransaction(-truck.price))
        {            
            // If TryProcessTransaction fails here, nothing is spawned and no feedback is given.
            room.GetComponent<GarageRoom>().SpawnTruck(truck);
            StatisticsTracker.TrackEvent("hire_truck_" + truck.key, 1, EventTrackingStrategy.Add);
            UIManager.Instance.CloseActiveWindow();
        }
    }

    public void HireSelected()
    {
        TruckShopWindowItem item = currSelectedItem as TruckShopWindowItem;
        // The as cast gives null for any other row type, and Unity's bool test is also false for a
        // destroyed item.
        if (item)
        {
            item.Buy();
        }
    }

    protected override void UpdateButtonIconState()
    {
        base.UpdateButtonIconState();
        List<Image> images = new List<Image>()
        {
            hireButtonIcon
        };

        GamepadUtilities.UpdateButtons(images, new List<string>()
        {
            "Submit"
        });
    }

    IEnumerator SelectFirstItemCoroutine()
    {
        yield return new WaitForEndOfFrame();
        SelectFirstItem();
    }

    void SelectFirstItem()
    {
        if (itemsList.Count <= 0)
        {
            return;
        }
        GameObject item = itemsList[0].gameObject;
        // Only gamepad input gets an automatic first selection.
        if (item.GetComponent<TruckShopWindowItem>() && InputManager.IsGamepadPresent)
        {
            InputManager.Select(item.gameObject);
        }
    }

    private void SetupList()
    {
        hireList.Clear();
        // A missing truck list leaves the hire list empty.
        if (Location.Instance.currentLocationSettings.trucks == null)
            return;
        foreach (string truckKey in Location.Instance.currentLocationSettings.trucks)
        {   
            // Only trucks whose key GetLockState reports true are listed, in the location's order.
            if (LockManager.Instance.GetLockState(truckKey))
            {
                hireList.Add(Database<Truck>.GetInstance().GetItem(truckKey) as DeliveryTruck);
            }
        }
    }

}
