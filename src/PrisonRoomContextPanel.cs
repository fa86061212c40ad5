/*
 * Room panel for prisons that marks the base upgrade action, when present, unavailable each time
 * actions update.
 */
using System;
using Torretix.Input;

public class PrisonRoomContextPanel : BaseRoomContextPanel {

	public override Type GetAssociatedType(){
		return typeof(PrisonRoomData);
	}

	protected override void UpdateActions()
	{
		base.UpdateActions();
		if(upgradeAction != null){
			upgradeAction.availability = ActionAvailability.UNAVAILABLE;
		}
	}
}
