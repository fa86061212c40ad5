using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Concrete context panel that sets room employee-related properties (slots) to corresponding values.
/// </summary>
public class WorldEditorEmployeeRoomContextPanel : WorldEditorBaseRoomContextPanel
{
    [SerializeField] UIEditableField employeeSlots;
    EmployeeRoomData data;

    public override Type GetAssociatedType()
    {
        return typeof(EmployeeRoomData);
    }

    public override void Show(IContextual contextual)
    {
        // base.Show first sets the source for GetData. The data must be EmployeeRoomData.
        base.Show(contextual);
        data = GetData() as EmployeeRoomData;

        employeeSlots.Setup("Employee Slots", data.employeeSlots.ToString(), ApplyDataChange);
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
        data.employeeSlots = int.TryParse(employeeSlots.GetValue(), out parsedInt) ? parsedInt : 0;
    }
}
