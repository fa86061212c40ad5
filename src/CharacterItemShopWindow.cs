/*
 * Runs a shop for character items. It builds three category grids from the inventory counts, shows
 * details and buy, sell and equip controls for the selected item, and moves items between the
 * wallet, the shared inventory and an optional target character. The base ShopWindow passes item
 * clicks to OnClick, which sets selectedItemData and calls UpdateDescription. Buying, selling and
 * equipping change the counts and then call UpdateItemsState and UpdateDescription to refresh. The
 * grids are filled only through SetWithoutCharacter, directly or via SetCharacter, and most
 * actions expect an item to be selected.
 */
using System;
using System.Collections.Generic;
using Torretix.UI;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class CharacterItemShopWindow : ShopWindow<CharacterItem>
{
    #region Content
    /// <summary>
    /// Character that equip and unequip act on. When it is null, the submit control is hidden and
    /// only buying and selling work. It is cleared again in SelectCharAfterClose.
    /// </summary>
    private CharacterData targetCharacter;
    #endregion

    #region Gamepad specific
    /// <summary>
    /// Gamepad hints for sell and buy. Their text mirrors the button labels, and the canvas-group
    /// alpha drops to 0.5 when the action is unavailable.
    /// </summary>
    [Header("Gamepad specific")]
    [SerializeField] protected CanvasGroup sellGamepadCanvasGroup;
    [SerializeField] protected Image sellGamepadIcon;
    [SerializeField] protected Text sellGamepadText;
    [SerializeField] protected CanvasGroup buyGamepadCanvasGroup;
    [SerializeField] protected Image buyGamepadIcon;
    [SerializeField] protected Text buyGamepadText;
    #endregion

    #region Buttons specific
    [Header("Buttons specific")]
    [SerializeField] protected Button sellButton;
    [SerializeField] protected Text sellButtonText;
    [SerializeField] protected Button buyButton;
    [SerializeField] protected Text buyButtonText;
    #endregion

    #region Items shop
    [Header("Items shop")]
    [SerializeField] private GameObject upgradePropertyView;
    [SerializeField] private GameObject categoryItemPrefab;

    /// <summary>
    /// Description rows made for the current selection. UpdateDescription destroys and clears them
    /// before adding new ones, so rows do not pile up between selections.
    /// </summary>
    private List<GameObject> upgradedPropertyViews = new List<GameObject>();
    #endregion

    private BuildingView tempBuilding;

    public override void Open()
    {
        base.Open();
		tempBuilding = SingletonMonoBehaviour<CameraController>.Instance.GetCurrentlyViewedBuilding().buildingView.GetComponent<BuildingView>();
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Walks the two-level container. Each top-level item is cast to CategoryItemGrid, and the cast
    /// throws if it is anything else. Every shop item inside each grid is then told to refresh, for
    /// example after a buy or sell changes the counts.
    /// </summary>
    private void UpdateItemsState()
    {
        foreach (IUIContainerItem category in ((BaseContainer) container).items)
        {
            foreach (IUIContainerItem item in ((CategoryItemGrid) category).GetContainer().items)
            {
                item.UpdateState();
            }
        }
    }

    /// <summary>
    /// Binds Rewired actions on button release: Submit equips, Option1 buys and Option2 sells. It
    /// also follows gamepad control being enabled or disabled and listens for window closes, then
    /// sets the control layout right away.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        InputManager.Instance.player.AddInputEventDelegate(OnEquipClick, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Submit");
        InputManager.Instance.player.AddInputEventDelegate(OnBuyClick, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Option1");
        InputManager.Instance.player.AddInputEventDelegate(OnSellClick, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Option2");

        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;

        // This handler unsubscribes itself in SelectCharAfterClose once it has handled this window
        // closing with a target character.
        UIManager.Instance.OnWindowClose += SelectCharAfterClose;

        UpdateButtonIconState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Unbinding is skipped when no InputManager instance exists, since every step below goes
        // through it.
        if (InputManager.DoesInstanceExist())
        {
            InputManager.Instance.player.RemoveInputEventDelegate(OnEquipClick);
            InputManager.Instance.player.RemoveInputEventDelegate(OnSellClick);
            InputManager.Instance.player.RemoveInputEventDelegate(OnBuyClick);

            InputManager.GamepadControlEnabled -= UpdateButtonIconState;
            InputManager.GamepadControlDisabled -= UpdateButtonIconState;
        }
    }
	
	/// <summary>
	/// With a gamepad present, the buttons and the close button are hidden and the three icons are
	/// matched in order to Submit, Option2 and Option1, which are submit, sell and buy, the same
	/// actions bound in OnEnable. Otherwise the clickable buttons come back.
	/// </summary>
	private void UpdateButtonIconState()
	{
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);

            closeButton.gameObject.SetActive(false);

            var list = new List<Image> { submitGamepadIcon, sellGamepadIcon, buyGamepadIcon };

            GamepadUtilities.UpdateButtons(
                list,
                new List<string> { "Submit", "Option2", "Option1" },
                true,
                null
            );
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }
	}

    /// <summary>
    /// The target must be stored before the grids are built, because the filter in
    /// SetWithoutCharacter also lists items the character has equipped.
    /// </summary>
    public void SetCharacter(CharacterData data)
    {
        targetCharacter = data;
        
        SetWithoutCharacter();
    }

    public CharacterData GetTargetCharacter()
    {
        return targetCharacter;
    }

    /// <summary>
    /// Creates the non-consumable, weapon and consumable categories in the container and fills them
    /// from every key in the inventory counts. Empty categories are hidden, and input focus goes to
    /// one item before all items are refreshed.
    /// </summary>
    public void SetWithoutCharacter()
    {
        var nonConsumable = container.CreateItem("ui_nonconsumable", categoryItemPrefab) as CategoryItemGrid;
        var nonConsumableGrid = nonConsumable.GetContainer();

        var weaponCat = container.CreateItem("ui_weapon", categoryItemPrefab) as CategoryItemGrid;
        var weaponCatGrid = weaponCat.GetContainer();

        var consumable = container.CreateItem("ui_consumable", categoryItemPrefab) as CategoryItemGrid;
        var consumableGrid = consumable.GetContainer();

        foreach (string key in CharacterItemManager.Instance.items.Keys)
        {
            var data = Database<CharacterItem>.GetInstance().GetItem(key);

            // An item is listed if it has stock, has no lock key, has an open lock, or is equipped
            // on the target. For example, an item with count 0 and a closed lock is hidden unless
            // the target has it, while with count 2 it shows even while locked.
            if (CharacterItemManager.Instance.items[key] > 0 || string.IsNullOrEmpty(data.lockKey) || LockManager.Instance.GetLockState(data.lockKey) ||
                (targetCharacter != null && targetCharacter.currentItems.Contains(key)))
            {
                var shopItem = (Instantiate(itemPrefab)).GetComponent<CharacterItemShopItem>();
                shopItem.Setup(data, container);

                // The weapon check comes first, so a WeaponItem lands in the weapon grid even if
                // its consumable flag is set.
                if (data is WeaponItem)
                {
                    weaponCatGrid.AddItem(shopItem);
                }
                else if (data.consumable)
                {
                    consumableGrid.AddItem(shopItem);
                }
                else
                {
                    nonConsumableGrid.AddItem(shopItem);
                }
            }
        }

        // Focus goes to the first item of the first non-empty category, checked in the order
        // non-consumable, weapon, consumable. For example, with no non-consumables and two
        // weapons, the first weapon gets focus and the non-consumable category is hidden.
        var firstSelectionCaptured = false;
        if (nonConsumableGrid.items.Count > 0)
        {
            if (!firstSelectionCaptured)
            {
                InputManager.Select(nonConsumableGrid.items[0].GetGameObject());
                firstSelectionCaptured = true;
            }
        }
        else
        {
            nonConsumable.GetGameObject().SetActive(false);
        }

        if (weaponCatGrid.items.Count > 0)
        {
            if (!firstSelectionCaptured)
            {
                InputManager.Select(weaponCatGrid.items[0].GetGameObject());
                firstSelectionCaptured = true;
            }
        }
        else
        {
            weaponCat.GetGameObject().SetActive(false);
        }

        if (consumableGrid.items.Count > 0)
        {
            if (!firstSelectionCaptured)
            {
                InputManager.Select(consumableGrid.items[0].GetGameObject());
            }
        }
        else
        {
            consumable.GetGameObject().SetActive(false);
        }

        UpdateItemsState();
    }

    /// <summary>
    /// An item counts as in stock when its inventory count is positive or the target has it
    /// equipped. This needs a selected item.
    /// </summary>
    private bool IsSelectedItemInStock()
    {
        return CharacterItemManager.Instance.items[selectedItemData.key] > 0 || 
               (targetCharacter != null && targetCharacter.currentItems.Contains(selectedItemData.key));
    }

    /// <summary>
    /// Buying needs the wallet to accept the price as a negative amount, and the item's lock must
    /// be open or absent. For example, a price of 50 checks CanProcessTransaction(-50).
    /// </summary>
    private bool CanBuySelectedItem()
    {
        return Wallet.Instance.CanProcessTransaction(-selectedItemData.price) && 
               (string.IsNullOrEmpty(selectedItemData.lockKey) || LockManager.Instance.GetLockState(selectedItemData.lockKey));
    }

    /// <summary>
    /// Rebuilds the detail pane for selectedItemData, which must be non-null. It sets the name and
    /// price labels, the submit label, the tint of submit, sell and buy, the property rows and the
    /// description. It runs on selection through the base OnClick and after each buy, sell or
    /// unequip.
    /// </summary>
    protected override void UpdateDescription()
    {
        // remove existing upgradedpropertyviews
        for (int i = 0; i < upgradedPropertyViews.Count; i++)
        {
            Destroy(upgradedPropertyViews[i]);
        }
        upgradedPropertyViews.Clear();

        itemName.text = selectedItemData.nameKey.Localize();
        
        // The localized prefix is followed by the number, for example the buy label text and then
        // 120. Button and gamepad labels share one string.
        buyButtonText.text = buyGamepadText.text = "ui_buy_for".Localize() + selectedItemData.price;
        sellButtonText.text = sellGamepadText.text = "ui_sell_for".Localize() + selectedItemData.SellPrice;
        
        submitButton.gameObject.SetActive(targetCharacter != null);
        submitGamepadCanvasGroup.gameObject.SetActive(targetCharacter != null);
        // Consumables always read use. Other items read unequip if the target already carries
        // them, and equip otherwise.
        submitButtonText.text = submitGamepadText.text = 
            selectedItemData.consumable ? "ui_use".Localize() : 
            targetCharacter != null && targetCharacter.currentItems.Contains(selectedItemData.key) ? "ui_unequip".Localize() : "ui_equip".Localize();
        
        // Submit and sell share one availability test. Unavailable controls only get the
        // unavailable color and half alpha; the buttons themselves are not disabled.
        if (IsSelectedItemInStock())
        {
            submitButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
            submitGamepadCanvasGroup.alpha = 1f;

            sellButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
            sellGamepadCanvasGroup.alpha = 1f;
        }
        else
        {
            submitButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
            submitGamepadCanvasGroup.alpha = 0.5f;
            
            sellButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
            sellGamepadCanvasGroup.alpha = 0.5f;
        }

        if (CanBuySelectedItem())
        {
            buyButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
            buyGamepadCanvasGroup.alpha = 1f;
        }
        else
        {
            buyButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
            buyGamepadCanvasGroup.alpha = 0.5f;
        }
        
        // Update properties
        if (selectedItemData is WeaponItem)
        {
            var weap = selectedItemData as WeaponItem;
            var instance = Instantiate(upgradePropertyView).GetComponent<UpgradedPropertyView>();
            instance.SetupManually(
                "ui_damage", 
                (weap.weaponType <= WeaponType.Melee2 ? "+ " : string.Empty) + weap.damage,
                Database<KeyColorPair>.GetInstance().GetItem("normal_backing").color);
            upgradedPropertyViews.Add(instance.gameObject);
            // SetParent with worldPositionStays false makes the row follow the container's layout
            // instead of keeping its spawn transform.
            instance.transform.SetParent(descContainer.transform, false);
            
            instance = Instantiate(upgradePropertyView).GetComponent<UpgradedPropertyView>();
            instance.SetupManually(
                "ui_range",
                weap.weaponType <= WeaponType.Melee2 ? "ui_melee".Localize() : weap.distance.ToString(),
                Database<KeyColorPair>.GetInstance().GetItem("normal_backing").color);
            upgradedPropertyViews.Add(instance.gameObject);
            instance.transform.SetParent(descContainer.transform, false);
            
            // Each effect key is looked up in the CharacterEffect database for its name key and
            // color, and the row gets no value text.
            foreach(var effect in weap.attackEffects)
            {
                instance = Instantiate(upgradePropertyView).GetComponent<UpgradedPropertyView>();
                instance.SetupManually(Database<CharacterEffect>.GetInstance().GetItem(effect.key).nameKey,
                    string.Empty,
                    Database<CharacterEffect>.GetInstance().GetItem(effect.key).color);
                upgradedPropertyViews.Add(instance.gameObject);
                instance.transform.SetParent(descContainer.transform, false);
            }
        }
        else
        {
            foreach(UpgradePropertyChange propertyChange in selectedItemData.propertyChanges)
            {
                var instance = Instantiate(upgradePropertyView).GetComponent<UpgradedPropertyView>();
                instance.Setup(propertyChange);
                upgradedPropertyViews.Add(instance.gameObject);
                instance.transform.SetParent(descContainer.transform, false);
            }

            foreach (string effect in selectedItemData.sideEffects)
            {
                UpgradedPropertyView instance = Instantiate(upgradePropertyView).GetComponent<UpgradedPropertyView>();
                instance.SetupManually(Database<CharacterEffect>.GetInstance().GetItem(effect).nameKey, 
                    string.Empty, 
                    Database<CharacterEffect>.GetInstance().GetItem(effect).color);
                upgradedPropertyViews.Add(instance.gameObject);
                instance.transform.SetParent(descContainer.transform, false);
            }
        }

        itemDescription.text = selectedItemData.descKey.Localize();
    }

    /// <summary>
    /// Double-click equips when there is a target and the item has inventory stock. Otherwise it
    /// tries to buy.
    /// </summary>
    protected override void OnDoubleClick(object obj)
    {
        if (selectedItemData != null)
        {
            if (targetCharacter != null && CharacterItemManager.Instance.items[selectedItemData.key] > 0)
            {
                SetCurrentItems();
            }
            else
            {
                BuySelected();
            }
        }
    }

    /// <summary>
    /// Rewired callbacks bound in OnEnable. They drop the event data and forward to the
    /// parameterless overloads.
    /// </summary>
    public void OnBuyClick(InputActionEventData data)
    {
        OnBuyClick();
    }

    public void OnEquipClick(InputActionEventData data)
    {
        OnEquipClick();
    }

    public void OnSellClick(InputActionEventData data)
    {
        OnSellClick();
    }

    public void OnBuyClick()
    {
        BuySelected();
    }
	
	/// <summary>
	/// Acts as a toggle. If the target already carries the selected item, all its current items are
	/// returned and cleared; otherwise the selected item is equipped. Without a target it only
	/// logs.
	/// </summary>
	public void OnEquipClick()
	{
        if (targetCharacter == null)
        {
            Debug.Log("Error: you trying to equip item, but there is no selected character"); 
            return;
        }

	    if (targetCharacter.currentItems.Contains(selectedItemData.key))
	    {
	        UnequipCurrentItems();
	    }
	    else
	    {
	        SetCurrentItems();
	    }
	}

    public void OnSellClick()
    {
        SellSelected();
    }

    /// <summary>
    /// Adds one count back to the inventory for each entry the target carries before resetting, so
    /// nothing is lost. For example, a character holding two items raises each of those counts by
    /// one. Expects a non-null target.
    /// </summary>
    public void UnequipCurrentItems()
    {
        foreach (var item in targetCharacter.currentItems)
        {
            CharacterItemManager.Instance.AddItem(item, 1);
        }

        targetCharacter.ResetItems();

        UpdateItemsState();
        UpdateDescription();
    }

    /// <summary>
    /// Checks CanBuySelectedItem again because the buy controls stay clickable when tinted
    /// unavailable. On success it charges the price and adds one to the inventory; otherwise it
    /// plays the negative sound.
    /// </summary>
    private void BuySelected()
    {
        if (CanBuySelectedItem())
        {
            Wallet.Instance.TryProcessTransaction(-selectedItemData.price, false, true);
            CharacterItemManager.Instance.AddItem(selectedItemData.key, 1);

            UpdateItemsState();
            UpdateDescription();
        }
        else
        {
            AudioController.Play("Selection negative");
        }
    }

    /// <summary>
    /// Sells from inventory stock first. If there is none but the target has the item equipped, it
    /// unequips everything, which returns the item to stock, and calls itself again. For example,
    /// count 0 and equipped leads to unequip, which makes the count 1, and the second call sells it
    /// for SellPrice. With neither, it plays the negative sound.
    /// </summary>
    private void SellSelected()
    {
        if (selectedItemData != null)
        {
            if (CharacterItemManager.Instance.items[selectedItemData.key] > 0)
            {
                Wallet.Instance.TryProcessTransaction(selectedItemData.SellPrice, false, true);
                CharacterItemManager.Instance.RemoveItem(selectedItemData.key, 1);

                UpdateItemsState();
                UpdateDescription();
            }
            else if (targetCharacter != null && targetCharacter.currentItems.Contains(selectedItemData.key))
            {
                UnequipCurrentItems();
                SellSelected();
            }
            else
            {
                AudioController.Play("Selection negative");
            }
        }
    }

    /// <summary>
    /// Equips one unit from the inventory. Non-consumables first return everything the target
    /// currently carries, while consumables skip that step. One unit then leaves the inventory,
    /// goes to the target, and UIManager is asked to close the active window.
    /// </summary>
    private void SetCurrentItems()
    {
        if (selectedItemData != null && targetCharacter != null && CharacterItemManager.Instance.items[selectedItemData.key] > 0)
        {
            if (!selectedItemData.consumable)
            {
                UnequipCurrentItems();
            }
            CharacterItemManager.Instance.RemoveItem(selectedItemData.key, 1);
            targetCharacter.SetItem(selectedItemData.key);
            UIManager.Instance.CloseActiveWindow(true);
        }
    }

    /// <summary>
    /// Runs for every window close but acts only when this window closes with a target. It selects
    /// that character through its building's character manager, then clears the target and
    /// unsubscribes.
    /// </summary>
    private void SelectCharAfterClose(Window wind)
    {
        if (wind == this && targetCharacter != null)
        {
            CharacterSelection.Instance.SelectCharacter(targetCharacter.building.characterManager.GetCharacter(targetCharacter));
            targetCharacter = null;
            UIManager.Instance.OnWindowClose -= SelectCharAfterClose;
        }
    }
}
