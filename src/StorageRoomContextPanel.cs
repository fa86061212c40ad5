/*
 * Room panel for storage rooms showing capacity and the counts of four product kinds, with the
 * base upgrade action turned into a clear action. Show caches the StorageRoom, its data and the
 * StorageModel. UpdateProductsInfo rereads the counts from the model and also runs after each
 * clear.
 */
using Torretix.Input;
using System;
using UnityEngine;
using UnityEngine.UI;

public class StorageRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text capacityLabel;
	
	[SerializeField]
	Text greenLabel;
	
	[SerializeField]
	Text purpleLabel;
	
	[SerializeField]
	Text brownLabel;
	
	[SerializeField]
	Text whiteLabel;

	StorageRoomData data;

	StorageRoom storageRoom;

	StorageModel storageModel;

	public override void Show(IContextual contextual){
		
		// Each step is guarded, so a non-Room contextual or a missing component leaves the values
		// cached by an earlier Show in place.
		if((contextual as Room))
			storageRoom = (contextual as Room).GetComponent<StorageRoom>();
		
		if(storageRoom != null)
			data = storageRoom.GetStorageData();
		
		if(data != null){
			storageModel = data.storage;
            capacityLabel.text = (data.storageViewConfig.storageModelSettings.GetCapacity()).ToString();
			UpdateProductsInfo();
		}

		base.Show(contextual);
	}
	
	public void UpdateProductsInfo(){
		if(storageModel != null){
			greenLabel.text = storageModel.GetCount(StoragableType.Green).ToString();
			purpleLabel.text = storageModel.GetCount(StoragableType.Purple).ToString();
			brownLabel.text = storageModel.GetCount(StoragableType.Brown).ToString();
			whiteLabel.text = storageModel.GetCount(StoragableType.White).ToString();
		}
	}
	
	public override System.Type GetAssociatedType(){
		return typeof(StorageRoomData);
	}

	protected override void UpdateActions ()
	{
		base.UpdateActions ();
		// Replaces the upgrade handler: it clears the rack, then refreshes the counts so the
		// labels match.
		upgradeAction.action = () => {
			storageRoom.CleanLighterRack();
			UpdateProductsInfo();
		};
		upgradeAction.availability = storageRoom.IsClearAvailable();
		upgradeAction.description = "ui_clear".Localize();
		upgradeAction.inaccessibleMessage = "Nope!";
	}
}
