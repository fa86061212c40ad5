/*
 * Lists the rooms that can be built in an empty cell, grouped into category grids, and builds the
 * chosen one there. SetBuildingCell must run first: it stores the cell that every purchase check
 * reads and fills the grids with RoomShopItem buttons. When an item is selected, UpdateDescription
 * fills the side panel from a composer prefab chosen by data type and records which views show an
 * unmet cost. PlaceSelectedRoom, reached through the Submit input or a double click, either places
 * and pays for the room or punches those recorded views. Each RoomShopItem also calls the Is...
 * checks to grey itself out.
 */
using Torretix.UI;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Rewired;
using DG.Tweening;
using System;
using System.Collections;

public class RoomShopWindow : ShopWindow<RoomData>
{
    [Header("Room shop")]
    [SerializeField]
    private GameObject[] roomDataComposers;
    [SerializeField]
    private CategoryItemGrid categoryItemPrefab;
    
    /// <summary>
    /// Maps a room data type to the composer prefab that draws its description; Init fills it from
    /// roomDataComposers.
    /// </summary>
    private Dictionary<Type, GameObject> roomDataComposerBase;

    private EmptyRoomCell buildingCell;

    private BaseContainer essentialsList;
    private BaseContainer productionList;
    private BaseContainer sellingList;
    private BaseContainer supportList;
    private BaseContainer otherList;
    private BaseContainer[] allList;

    [SerializeField]
    private CategoryItemGrid categoryItemPrefabTutorial;

    private List<RoomShopItem> prodSortedData;
    private List<RoomShopItem> sellSortedData;

    /// <summary>
    /// Views that stand for costs the selected room doesn't meet. UpdateDescription rebuilds this
    /// list and PlaceSelectedRoom punches the views when a purchase is refused.
    /// </summary>
    private List<Transform> unsatisfiedResourceViews = new List<Transform>();

    protected override void OnEnable()
    {
        base.OnEnable();
        // Rewired calls Submit on the frame the Submit action is pressed; OnDisable removes it
        // again.
        SingletonMonoBehaviour<InputManager>.Instance.player.AddInputEventDelegate(Submit, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Submit");
        InputManager.GamepadControlEnabled += UpdateIconsState;
        InputManager.GamepadControlDisabled += UpdateIconsState;
        UpdateIconsState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (InputManager.DoesInstanceExist())
        {
            SingletonMonoBehaviour<InputManager>.Instance.player.RemoveInputEventDelegate(Submit);
            InputManager.GamepadControlEnabled -= UpdateIconsState;
            InputManager.GamepadControlDisabled -= UpdateIconsState;
        }
    }

    private void UpdateIconsState()
    {
        // With a gamepad, the on-screen buttons and the close button are hidden and the two
        // gamepad icons are bound to the Submit and Cancel actions, in that order.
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

    private void Submit(InputActionEventData data)
    {
        PlaceSelectedRoom();  
    }

    protected override void OnDoubleClick(object obj)
    {
        PlaceSelectedRoom();
    }

    protected override void Init()
    {
        base.Init();
        roomDataComposerBase = new Dictionary<Type, GameObject>();
        foreach (GameObject o in roomDataComposers)
        {
            // Keyed by the data type each composer declares; Dictionary.Add throws if two
            // composers declare the same type.
            roomDataComposerBase.Add(o.GetComponent<IUITypedContainerItem>().GetDataType(), o);
        }
    }

    public void SetBuildingCell(EmptyRoomCell cell)
    {
        // Stored before any item is created, because each RoomShopItem.Setup calls UpdateState,
        // which reads buildingCell through the purchase checks.
        buildingCell = cell;
        
        // The regular category prefab is used when the lock state of UIRoomShopCategory is true,
        // otherwise the tutorial one.
        GameObject catPref = LockManager.Instance.GetLockState("UIRoomShopCategory") ? categoryItemPrefab.gameObject : categoryItemPrefabTutorial.gameObject;

        const string essentialKey = "ui_essentials_category";
        CategoryItemGrid essentialsGrid = container.CreateItem(essentialKey, catPref) as CategoryItemGrid;
        essentialsList = essentialsGrid.GetContainer();

        const string productionKey = "ui_production_category";
        CategoryItemGrid productionGrid = container.CreateItem(productionKey, catPref) as CategoryItemGrid;
        productionList = productionGrid.GetContainer();

        const string sellingKey = "ui_selling_category";
        CategoryItemGrid sellingGrid = container.CreateItem(sellingKey, catPref) as CategoryItemGrid;
        sellingList = sellingGrid.GetContainer();

        const string supportKey = "ui_support_category";
        CategoryItemGrid supportGrid = container.CreateItem(supportKey, catPref) as CategoryItemGrid;
        supportList = supportGrid.GetContainer();
        
        const string otherKey = "ui_other_category";
        CategoryItemGrid otherGrid = container.CreateItem(otherKey, catPref) as CategoryItemGrid;
        otherList = otherGrid.GetContainer();

        allList = new[]
        {
            otherList,
            supportList,
            sellingList,
            productionList,
            essentialsList
        };

        // With no rooms configured, the five grids stay empty, the sort lists stay null and no
        // item is selected.
        if (Location.Instance.currentLocationSettings.rooms.Count <= 0)
        {
            Debug.LogWarning("[Settings::RoomShopWindow] room settings list is is empty");
            return;
        }

        prodSortedData = new List<RoomShopItem>();
        sellSortedData = new List<RoomShopItem>();

        foreach (string key in Location.Instance.currentLocationSettings.rooms)
        {
            // Rooms whose key has a false lock state are left out of the shop.
            if (LockManager.Instance.GetLockState(key))
            {
                Settings item = Database<RoomData>.GetInstance().GetItem(key).Clone(); //item clone
                GameObject gObj = Instantiate(itemPrefab);
                RoomShopItem shopItem = gObj.GetComponent<RoomShopItem>();
                shopItem.Setup(item, container);

                // The type tests run in order and the first match wins. Production and selling
                // rooms are only collected here so they can be sorted by price before being added;
                // the other categories keep the settings order.
                if (item is ElectricityRoomData || item is EmployeeRoomData || item is GarageRoomData || item is StorageRoomData || item is MoneyStorageRoomData)
                {
                    essentialsList.AddItem(shopItem);
                }
                else if (item is ProductionRoomData)
                {
                    prodSortedData.Add(shopItem);
                }
                else if (item is SellRoomData)
                {
                    sellSortedData.Add(shopItem);
                }
                else if (item is TrainingRoomData || item is RestRoomData || item is HealRoomData)
                {
                    supportList.AddItem(shopItem);
                }
                else
                {
                    otherList.AddItem(shopItem);
                }
            }
        }

        // Sorts by price, lowest first: for prices 100 and 250 the delegate returns -150, so the
        // 100 room comes first.
        prodSortedData.Sort(delegate (RoomShopItem item, RoomShopItem shopItem)
        {
            return item.GetData().price - shopItem.GetData().price;
        });

        sellSortedData.Sort(delegate (RoomShopItem item, RoomShopItem shopItem)
        {
            return item.GetData().price - shopItem.GetData().price;
        });

        foreach (RoomShopItem sItem in prodSortedData)
        {
            productionList.AddItem(sItem);
        }

        foreach (RoomShopItem sItem in sellSortedData)
        {
            sellingList.AddItem(sItem);
        }

        // A category that ended up empty is removed so no empty grid is shown.
        if (essentialsList.items.Count <= 0)
        {
            container.RemoveItem(essentialsGrid);
        }
        if (productionList.items.Count <= 0)
        {
            container.RemoveItem(productionGrid);
        }
        if (sellingList.items.Count <= 0)
        {
            container.RemoveItem(sellingGrid);
        }
        if (supportList.items.Count <= 0)
        {
            container.RemoveItem(supportGrid);
        }
        if (otherList.items.Count <= 0)
        {
            container.RemoveItem(otherGrid);
        }

        StartCoroutine(SelectFirstItem());
    }

    /// <summary>
    /// After the end of the frame, selects the first item of the first non-empty list, checking
    /// essentials, production, selling and support in that order. The loop stops above index 0, so
    /// otherList is not searched.
    /// </summary>
    private IEnumerator SelectFirstItem()
    {
        yield return new WaitForEndOfFrame();
        for (int i = allList.Length - 1; i > 0; i--)
        {
            var list = allList[i];
            if (list.items != null && list.items.Count > 0)
            {
                InputManager.Select(list.items[0].GetGameObject());
                break;
            }
        }
    }

    protected override void UpdateDescription()
    {
        // Cleared first so views from the previously selected room are not punched.
        unsatisfiedResourceViews.Clear();

        itemName.text = selectedItemData.nameKey.Localize();
        itemDescription.text = selectedItemData.descKey.Localize();

        // If the wallet can't pay the price, the price is shown in red and both submit buttons are
        // recorded as unmet money views.
        if (!Wallet.Instance.CanProcessTransaction(-selectedItemData.price))
        {
            submitButtonText.text = submitGamepadText.text = "ui_buy_for".Localize() + "<color=red>" + selectedItemData.price + "</color>";
            unsatisfiedResourceViews.Add(submitButton.transform);
            unsatisfiedResourceViews.Add(submitGamepadCanvasGroup.transform);
        }
        else
        {
            submitButtonText.text = submitGamepadText.text = "ui_buy_for".Localize() + selectedItemData.price;
        }

        descContainer.Clear();

        // The composer is looked up by the exact runtime type, so a subclass gets no panel unless
        // it has its own composer.
        if (roomDataComposerBase.ContainsKey(selectedItemData.GetType()))
        {
            IUIContainerItem view = Instantiate(roomDataComposerBase[selectedItemData.GetType()]).GetComponent(typeof(IUIContainerItem)) as IUIContainerItem;
            IEnergyViewer energyViewer = view.GetGameObject().GetComponent<IEnergyViewer>();

            // Only composers that implement IEnergyViewer get their energy label tinted; too few
            // free electricity slots marks the label unavailable and records it as an unmet view.
            if (energyViewer != null)
            {
                if (buildingCell.building.resourceManager.GetElectricityFreeSlots() >= selectedItemData.electricityConsumption || selectedItemData.electricityConsumption == 0)
                {
                    energyViewer.GetEnergyLabel().color = Database<KeyColorPair>.GetInstance().GetItem("descback_normal").color;
                }
                else
                {
                    energyViewer.GetEnergyLabel().color = Database<KeyColorPair>.GetInstance().GetItem("descback_unavailable").color;
                    unsatisfiedResourceViews.Add(energyViewer.GetEnergyLabel().transform);
                }
            }

            view.Setup(selectedItemData, descContainer);

            descContainer.AddItem(view);
        }

        // Any unmet view dims the submit button and halves the gamepad prompt's alpha; the floor
        // rule never adds to this list.
        if (unsatisfiedResourceViews.Count > 0)
        {
            submitButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
            submitGamepadCanvasGroup.alpha = 0.5f;
        }
        else
        {
            submitButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
            submitGamepadCanvasGroup.alpha = 1f;
        }
    }

    public void PlaceSelectedRoom()
    {
        if(selectedItemData != null && buildingCell)
        {
            if(IsAvailableForPurchase(selectedItemData))
            {
                // The layout may refuse the placement and return null; money is only taken, and
                // the window only closed, once a room exists.
                Room room = buildingCell.building.layout.TryPlaceRoom(buildingCell, selectedItemData);
                if (room != null)
                {
                    Wallet.Instance.TryProcessTransaction(-selectedItemData.price);

                    StatisticsTracker.TrackEvent("spend_on_room", selectedItemData.price);

                    SelectionManager.ResetCurrentSelection();
                    SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow();

                    // The coroutine runs on the new room, not on this window, which was closed on
                    // the line before; the room is selected at the end of the frame.
                    room.StartCoroutine(SelectRoom(room)); 
                }
            }
            else
            {
                // The purchase was refused, so each recorded unmet view is punched. A failure of
                // the floor rule alone records no view, so then only the sound plays.
                foreach (Transform resourceView in unsatisfiedResourceViews)
                {
                    // Tweens created from here on ignore Time.timeScale, so the punch plays even
                    // when game time is scaled or stopped.
                    DOTween.defaultTimeScaleIndependent = true;
                    // A running punch is killed and the scale reset to one first; otherwise a new
                    // punch started mid-tween would begin from the already enlarged scale.
                    if (DOTween.IsTweening(resourceView))
                    {
                        DOTween.Kill(resourceView);
                        resourceView.localScale = Vector3.one;
                    }
                    resourceView.DOPunchScale(Vector3.one * 0.1f, 0.5f);
                }
                AudioController.Play("Selection negative"); 
            }
        }
    }

    private IEnumerator SelectRoom(Room room)
    {
        yield return new WaitForEndOfFrame();
        SelectionManager.RegisterSelection(room);
    }

    public bool IsAvailableForPurchase(RoomData data)
    {
        return IsEnoughMoneyForPurchase(data) && IsEnoughElectricityForPurchase(data) && IsFloorRequirementMet(data); 
    }

    public bool IsEnoughMoneyForPurchase(RoomData data)
    {
        return Wallet.Instance.CanProcessTransaction(-data.price);
    }

    public bool IsEnoughElectricityForPurchase(RoomData data)
    {
        // Passes when the building has enough free electricity slots, when the room is itself an
        // electricity room, or when it uses no electricity.
        return buildingCell.building.resourceManager.GetElectricityFreeSlots() >= data.electricityConsumption || data is ElectricityRoomData || data.electricityConsumption == 0;
    }

    public bool IsFloorRequirementMet(RoomData data)
    {
        // Selling rooms need a cell on an upper floor and garages a cell that InInFirstFloor
        // accepts; every other room type passes.
        return !(data is SellRoomData && !buildingCell.building.layout.IsInUpperFloor(buildingCell.id) || data is GarageRoomData && !buildingCell.building.layout.InInFirstFloor(buildingCell.id));
    }
}
