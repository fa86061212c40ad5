using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Concrete context panel that sets room electricity-related properties to corresponding values.
/// </summary>
public class WorldEditorElectricityRoomContextPanel : WorldEditorBaseRoomContextPanel
{
    [SerializeField] UIEditableField electricitySlots;
    ElectricityRoomData data;

    public override Type GetAssociatedType()
    {
        return typeof(ElectricityRoomData);
    }

    public override void Show(IContextual contextual)
    {
        // base.Show first sets the source for GetData. The data must be ElectricityRoomData.
        base.Show(contextual);
        data = GetData() as ElectricityRoomData;

        electricitySlots.Setup("Electricity Slots", data.electricitySlots.ToString(), ApplyDataChange);
    }

    public override void ApplyDataChange()
    {
        // if brush present and it default we dont want to modify it
        if (brush != null && GetData().isDefault)
        {
            Debug.Log("Trying to mod default preset");
            return;
        }

        base.ApplyDataChange();
        int parsedInt;
        // Unparsable input gives 0 slots.
        data.electricitySlots = int.TryParse(electricitySlots.GetValue(), out parsedInt) ? parsedInt : 0;
    }
}
