/*
 * Panel for a delivery truck view. Show fills name, sprite, salary, capacity, speed and cargo
 * toggles from the DeliveryTruck and highlights floors on the navigation bar, and Hide clears
 * those highlights. OnToggleClicked writes the toggles back into the truck's load types and resets
 * its current delivery, and the fire action calls Fire on the TruckView. A view whose truck is not
 * a DeliveryTruck skips every field but still shows the base panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TruckViewContextPanel : BaseContextPanel {

	[SerializeField]
	Text title;
	
	[SerializeField]
	Image truckImage;
	
	[SerializeField]
	Toggle[] items;
	
	[SerializeField]
	Text capacity;
	
	[SerializeField]
	Text speed;
	
	[SerializeField]
	Text salary;
	
	TruckView data;
	
	DeliveryTruck truck;

	protected Torretix.Input.ActionSetup fireAction = new Torretix.Input.ActionSetup { name = UIActionNames.FIRE };

	public override System.Type GetAssociatedType(){
		return typeof(TruckView);
	}

	protected override void Awake(){
		base.Awake();
		// fireAction's fields don't depend on a truck, so setting them in Awake works before
		// anything is shown.
		UpdateActions();

		actions.Add(fireAction.name, fireAction);
	}

	public override void Show(IContextual contextual){
		data = contextual as TruckView;
		truck = data.GetTruck() as DeliveryTruck;
		
		if(truck != null){
			title.text = truck.truckName;
			// Uses the first movement frame: the sprite name followed by "_move_00".
			truckImage.sprite = SpriteBase.GetSprite(truck.spriteName + "_move_00");
			truckImage.SetNativeSize();

			salary.text = "$" + truck.salary + "ui_per_d".Localize();
            capacity.text = truck.storageViewConfig.storageModelSettings.GetCapacity().ToString();
			speed.text = truck.speed.ToString();
			
			// Loops over loadType, so items needs at least that many toggles; OnToggleClicked
			// copies back over the same range.
			for(int i = 0; i < truck.deliverySettings.loadType.Length; i++)
				items[i].isOn = truck.deliverySettings.loadType[i];
			
			UpdateHighlights();
		}
		base.Show(contextual);
	}
	
	public void UpdateHighlights(){
		SingletonMonoBehaviour<NavigationBar>.Instance.ResetHighlights();
		// Source buildings are highlighted yellow, and buildings with at least one SellRoom red.
		foreach(var floor in Location.Instance.layout.GetSrcBuildings()){
			SingletonMonoBehaviour<NavigationBar>.Instance.Highlight(floor, Color.yellow);
		}
		foreach(var floor in Location.Instance.layout.GetBuildings(building => building.layout.GetRoomCount<SellRoom>() > 0)){
			SingletonMonoBehaviour<NavigationBar>.Instance.Highlight(floor, Color.red);
		}
	}
	
	public override void Hide ()
	{
		base.Hide ();
		SingletonMonoBehaviour<NavigationBar>.Instance.ResetHighlights();
	}
	
	public void OnSrcEditButtonClicked(){

	}

	public void OnDstEditButtonClicked(){

	}
	
	public void OnToggleClicked(){
		for(int i = 0; i < truck.deliverySettings.loadType.Length; i++)
			truck.deliverySettings.loadType[i] = items[i].isOn;
		
		truck.ResetCurrentDelivery();
	}
	
	public void FireTruck(){
		SingletonMonoBehaviour<MusicController>.Instance.PlayOnButtonClickSound();

		data.Fire();
	}

	protected override void UpdateActions()
	{
		base.UpdateActions();

		fireAction.name = UIActionNames.FIRE;
		fireAction.action = () => FireTruck();
        fireAction.availability = Torretix.Input.ActionAvailability.AVAILABLE;
		fireAction.inaccessibleMessage = "Nope";
		fireAction.description = "ui_fire".Localize();
	}
}
