/*
 * Room panel registered for DecorRoomData that adds nothing to the base panel.
 */
using System;

public class DecorRoomContextPanel : BaseRoomContextPanel {

    public override Type GetAssociatedType() {

        return typeof(DecorRoomData);
    }
}
