/*
 * Room panel for sell rooms: it shows four product slots in the room's sell order and lets the
 * player enable products and reorder them. sellOrder maps a slot index to a product type, and
 * sellSetup maps a product type to enabled. ToggleSell and MoveUp edit SellRoomData directly and
 * redraw through UpdateView, which mirrors each slot into both the normal and gamepad images and
 * labels. An extra action opens the priority window on the same data.
 */
using Torretix.Input;
using Torretix.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SellRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text energyConsumptionLabel;

	[SerializeField]
	Text staminaConsumptionLabel;

	[SerializeField]
	Text[] sellRates;

    [SerializeField]
    Text[] sellRatesGamepad;

	[SerializeField]
	Image[] productImages;

    [SerializeField]
    Image[] productImagesGamepad;

	[SerializeField]
	Sprite[] productSprites;

	[SerializeField]
	Toggle[] productActivations;

	[SerializeField]
	Text junkieLabel;

	SellRoomData data;

	protected ActionSetup setupAction = new ActionSetup { name = UIActionNames.MOVE };

	protected override void Awake(){
		base.Awake();
		actions.Add(setupAction.name, setupAction);
	}

	public override System.Type GetAssociatedType(){
		return typeof(SellRoomData);
	}
	
	public override void Show(IContextual contextual){
		data = (contextual as Room).GetRoomData() as SellRoomData;

		junkieLabel.text = data.junkieCount.ToString();
		energyConsumptionLabel.text = "- " + data.electricityConsumption;
		staminaConsumptionLabel.text = "x" + data.staminaConsumption;

		UpdateView();
		base.Show(contextual);
	}

	/// <summary>
	/// i is a slot index; the toggle state is stored under that slot's product type, not under i.
	/// </summary>
	public void ToggleSell(int i){
		int productType = data.sellOrder[i];
		data.sellSetup[productType] = productActivations[i].isOn;
		UpdateView();
	}

	/// <summary>
	/// Swaps slot i with the slot above it, so i must be at least 1; MoveUp(2) swaps slots 1 and 2.
	/// </summary>
	public void MoveUp(int i){
		int tmp = data.sellOrder[i-1];
		data.sellOrder[i-1] = data.sellOrder[i];
		data.sellOrder[i] = tmp;
		UpdateView();
	}

	protected override void UpdateActions()
	{
		base.UpdateActions();
		
		setupAction.name = UIActionNames.MOVE;
		setupAction.action = () => ShowSetupWindow();
		setupAction.availability = LockManager.Instance.GetLockState("FuncSellOrder") ? ActionAvailability.AVAILABLE : ActionAvailability.UNAVAILABLE;
		setupAction.description = "ui_sell_priority".Localize();
	}

	void ShowSetupWindow(){
		SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<SellRoomPriorityWindow>().SetRoomData(data);
	}

	void UpdateView(){
		for(int i = 0; i < 4; i++){
			int productType = data.sellOrder[i];
			productImages[i].sprite = productSprites[productType];
            productImagesGamepad[i].sprite = productSprites[productType];
			// Product types are zero-based here but StoragableType is offset by one, so type 0 is
			// priced as StoragableType 1.
			sellRates[i].text = "$" + ProductManager.Instance.GetProductData((StoragableType)(productType+1)).productPrice;
            sellRatesGamepad[i].text = sellRates[i].text;
			productActivations[i].isOn = data.sellSetup[productType];
			productImages[i].color = productActivations[i].isOn ? new Color (1, 1, 1, 1) : new Color (1, 1, 1, 0.5f);
            productImagesGamepad[i].color = productImages[i].color;
		}
	}
}
