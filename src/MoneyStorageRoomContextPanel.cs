/*
 * Room panel for money storage: Show gets the MoneyStorageRoom component from the room and prints
 * the stored money and the cap with a dollar sign, such as "$250" and "$1000".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MoneyStorageRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text moneyLabel;
	
	[SerializeField]
	Text moneyCapLabel;

	public override Type GetAssociatedType(){
		return typeof(MoneyStorageRoomData);
	}
	
	public override void Show(IContextual contextual){
		MoneyStorageRoom storage = (contextual as Room).GetComponent<MoneyStorageRoom>();
		MoneyStorageRoomData data = storage.GetStorageData();
		
		moneyLabel.text = "$" + data.FilledSpace;
		moneyCapLabel.text = "$" + data.MoneyCap;
		
		base.Show(contextual);
	}
}
