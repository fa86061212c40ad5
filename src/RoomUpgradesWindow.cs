/*
 * Shop window for the upgrades of one room, where at most one upgrade is installed at a time.
 * SetRoom must be called first: it stores the room whose data every requirement check reads and
 * creates one item per available upgrade key. UpdateDescription fills the panel for the selected
 * upgrade and picks submitAction, which the Submit input or the submit button later runs. OnRemove
 * sells the installed upgrade, OnBuy replaces or installs one, and OnError only shows a message. A
 * completed buy or sale saves the location and closes the window.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Torretix.UI;
using System;
using Rewired;


public class RoomUpgradesWindow : ShopWindow<RoomUpgrade>
{
    private RoomData roomData;
    private Room room;

    private List<GameObject> upgradedPropertyViews;

    [SerializeField]
    private GameObject upgradePropertyView;

    [SerializeField]
    private Text electricityLabel;

    [SerializeField]
    private Image electricityBacking;

    /// <summary>
    /// Chosen by UpdateDescription; it stays null until an item has been described, so OnSubmit
    /// does nothing before then.
    /// </summary>
    private Action submitAction;

    protected override void OnEnable()
    {
        base.OnEnable();
        SingletonMonoBehaviour<InputManager>.Instance.player.AddInputEventDelegate(OnSubmit, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Submit");
        InputManager.GamepadControlEnabled += UpdateIconsState;
        InputManager.GamepadControlDisabled += UpdateIconsState;
        UpdateIconsState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (InputManager.DoesInstanceExist())
        {
            SingletonMonoBehaviour<InputManager>.Instance.player.RemoveInputEventDelegate(OnSubmit);
            InputManager.GamepadControlEnabled -= UpdateIconsState;
            InputManager.GamepadControlDisabled -= UpdateIconsState;
        }
    }

    private void UpdateIconsState()
    {
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);
            closeButton.gameObject.SetActive(false);
            List<Image> buttons = new List<Image> { submitGamepadIcon, closeGamepadIcon };
            GamepadUtilities.UpdateButtons(buttons, new List<string> { "Submit", "Cancel" }, true);
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    protected override void Init()
    {
        base.Init();
        upgradedPropertyViews = new List<GameObject>();
    }

    public void SetRoom(Room r)
    {
        room = r;
        roomData = room.GetRoomData();

        // room and roomData are set above before any item is created, because each item's Setup
        // reads them through MeetsReq.
        for (int i = 0; i < roomData.availabaleUpgrades.Count; i++)
        {
            Debug.Log("room is:"+roomData + ":" + roomData.availabaleUpgrades.Count);
            RoomUpgradeShopItem item = container.CreateItem(Database<RoomUpgrade>.GetInstance().GetItem(roomData.availabaleUpgrades[i]), itemPrefab) as RoomUpgradeShopItem;

            // The first upgrade is selected; without a gamepad it is also passed to OnClick, as a
            // mouse click would pass it.
            if (i==0)
            {
                InputManager.Select(item.GetGameObject());

                if (InputManager.IsGamepadPresent)
                {
                    InputManager.Select(item.GetGameObject()); 
                }
                else
                {
                    OnClick((container as BaseContainer).items[0] as RoomUpgradeShopItem); 
                }
            }

            // The installed upgrade is found by comparing its key with currentUpgrade.
            if(roomData.currentUpgrade == roomData.availabaleUpgrades[i])
            {
                item.SetInstalled(true);
            }
        }
    }

    public override void Close()
    {
        base.Close();
        roomData = null;
        SelectionManager.ReregisterSelection();
    }

    protected override void UpdateDescription()
    {
        // Property views from the previous selection are destroyed before the new ones are built.
        for (int i = 0; i < upgradedPropertyViews.Count; i++)
        {
            Destroy(upgradedPropertyViews[i]);
        }
        upgradedPropertyViews.Clear();
        itemName.text = selectedItemData.nameKey.Localize();
        electricityLabel.text = "- " + selectedItemData.electricityConsumption;

        // Selecting the installed upgrade turns submit into a sale for its SellPrice, with no
        // requirement check.
        if (roomData.currentUpgrade == selectedItemData.key)
        {
            submitButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
            submitGamepadCanvasGroup.alpha = 1f;
            submitButtonText.text = submitGamepadText.text = "ui_sell_for".Localize() + selectedItemData.SellPrice;
            submitAction = OnRemove;
        }
        else
        {
            if (roomData.currentUpgrade != null)
            {
                // Swapping upgrades shows the net price: price 300 with an installed upgrade whose
                // SellPrice is 100 reads 200.
                submitButtonText.text = submitGamepadText.text = "ui_upgrade_for".Localize() + (selectedItemData.price - Database<RoomUpgrade>.GetInstance().GetItem(roomData.currentUpgrade).SellPrice);
            }
            else
            {
                submitButtonText.text = submitGamepadText.text = "ui_buy_for".Localize() + selectedItemData.price;
            }
            if (MeetsReq(selectedItemData))
            {
                submitButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
                submitGamepadCanvasGroup.alpha = 1f;
                submitAction = OnBuy;
            }
            else
            {
                submitButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
                submitGamepadCanvasGroup.alpha = 0.5f;
                submitAction = OnError;
            }
        }

        if (selectedItemData.electricityConsumption == 0)
        {
            electricityBacking.gameObject.SetActive(false);
        }
        else
        {
            electricityBacking.gameObject.SetActive(true);
            // Tinted by comparing the building's free electricity slots with this upgrade's
            // consumption.
            electricityBacking.color = Database<KeyColorPair>.GetInstance().GetItem(room.building.resourceManager.GetElectricityFreeSlots() >= selectedItemData.electricityConsumption ? "descback_normal" : "descback_unavailable").color;
        }

        foreach (UpgradePropertyChange propChange in selectedItemData.propertyChanges)
        {
            UpgradedPropertyView propView = Instantiate(upgradePropertyView).GetComponent<UpgradedPropertyView>();
            propView.Setup(propChange);
            propView.transform.localScale = Vector3.one;
            upgradedPropertyViews.Add(propView.gameObject);
            // Parented with worldPositionStays false so the view keeps its local layout under
            // descContainer; the views are tracked so the next call can destroy them.
            propView.transform.SetParent(descContainer.transform, false);
        }

        itemDescription.text = selectedItemData.descKey.Localize();
    }

    protected override void OnDoubleClick(object obj)
    {
        // Double-click sells the installed upgrade and buys any other; MeetsReq still guards buying.
        if (selectedItemData != null && roomData.currentUpgrade == selectedItemData.key)
            OnRemove();
        else
            OnBuy();
    }

    public bool MeetsReq(RoomUpgrade upgrade)
    {
        return upgrade != null && MeetsMoneyReq(upgrade) && MeetsElectricityReq(upgrade);
    }

    public bool MeetsElectricityReq(RoomUpgrade upgrade)
    {
        // The installed upgrade's consumption is credited: with 2 free slots, a new upgrade using
        // 5 and an installed one using 3, the shortfall test is 2 < 2, so the requirement is met.
        return upgrade != null && !(room.building.resourceManager.GetElectricityFreeSlots() < upgrade.electricityConsumption - (string.IsNullOrEmpty(roomData.currentUpgrade) ? 0 : Database<RoomUpgrade>.GetInstance().GetItem(roomData.currentUpgrade).electricityConsumption));
    }

    public bool MeetsMoneyReq(RoomUpgrade upgrade)
    {
        // Half the installed upgrade's price is credited: for a price of 300 with an installed
        // upgrade priced 200, the wallet is asked about -300 + 100 = -200.
        return upgrade != null && Wallet.Instance.CanProcessTransaction(-upgrade.price + (string.IsNullOrEmpty(roomData.currentUpgrade) ? 0 : Database<RoomUpgrade>.GetInstance().GetItem(roomData.currentUpgrade).price / 2));
    }

    private void OnSubmit(InputActionEventData data)
    {
        OnSubmit();
    }

    public void OnSubmit()
    {
        if(submitAction != null)
            submitAction();
    }

    private void OnError()
    {
        // Runs when submit is pressed for an upgrade whose requirements fail.
        SingletonMonoBehaviour<InfoMessage>.Instance.Show("Error");
    }

    private void OnBuy()
    {
        // Requirements are checked again here because a double click calls OnBuy directly.
        if(selectedItemData != null && MeetsReq(selectedItemData))
        {
            // The installed upgrade is sold for its SellPrice and removed before the new price is
            // charged.
            if(roomData.currentUpgrade != null)
            { 
                RoomUpgrade upgrade = Database<RoomUpgrade>.GetInstance().GetItem(roomData.currentUpgrade);
                if(Wallet.Instance.TryProcessTransaction(upgrade.SellPrice))
                {
                    roomData.ChangeUpgrade(null);
                }   
            }

            Wallet.Instance.TryProcessTransaction(-selectedItemData.price);
            StatisticsTracker.TrackEvent("spend_on_room", selectedItemData.price);
            roomData.ChangeUpgrade(selectedItemData.key);

            Location.Instance.Save();
            SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow();
        }
    }

    private void OnRemove()
    {
        // The refund is half of the selected upgrade's price; the upgrade is only removed, the
        // location saved and the window closed if the wallet accepts it.
        if (Wallet.Instance.TryProcessTransaction(selectedItemData.price / 2))
        {
            roomData.ChangeUpgrade(null);
            Location.Instance.Save();
            SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow();
        }
    }
}
