using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Concrete context panel that sets room decoration-related properties to corresponding values.
/// </summary>
public class WorldEditorDecorRoomContextPanel : WorldEditorBaseRoomContextPanel
{
    [SerializeField] UIToggleField removable;
    [SerializeField] UIToggleField generateDecor;
    DecorRoomData data;

    public override Type GetAssociatedType()
    {
        return typeof(DecorRoomData);
    }

    public override void Show(IContextual contextual)
    {
        // base.Show must run first, because it sets the cell or brush that GetData reads. The data
        // must be DecorRoomData.
        base.Show(contextual);

        data = GetData() as DecorRoomData;
        generateDecor.Setup("generateDecor", data.generateDecor, ApplyDataChange);
        removable.Setup("removable", data.removable, ApplyDataChange);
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
        data.generateDecor = generateDecor.GetValue();
        data.removable = removable.GetValue();
    }
}
