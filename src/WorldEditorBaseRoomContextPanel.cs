using System.Linq;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base context panel for room. Switches UIEditableField objects so we can modify sole number values.
/// </summary>
public class WorldEditorBaseRoomContextPanel : WorldEditorBaseContextPanel
{
    [SerializeField] private UIEditableField priceField;
    [SerializeField] private UIEditableField electricityConsumptionField;
    [SerializeField] private UIEditableField staminaConsumptionField;
    /// <summary>
    /// Cell that is being modified.
    /// </summary>
    protected WorldEditorCell cell;
    /// <summary>
    /// Brush that is being modified.
    /// </summary>
    protected WorldEditorBrush brush;

    /// <summary>
    /// Both sources are reset so GetData reads only the current one. Precondition: contextual is a
    /// brush or a cell, or GetData returns null and the setup below throws.
    /// </summary>
    public override void Show(IContextual contextual)
    {
        cell = null;
        brush = null;
        if (contextual is WorldEditorBrush)
        {
            brush = contextual as WorldEditorBrush;
            removeButton.gameObject.SetActive(!(brush.GetAssociatedData() as StreamedSettings).isDefault);
            // Parsed as isDefault ? "READONLY" : ("" + key).
            nameField.text = GetData().isDefault ? "READONLY" : string.Empty + GetData().key;
        }
        else if (contextual is WorldEditorCell)
        {
            cell = contextual as WorldEditorCell;
            removeButton.gameObject.SetActive(true);
            nameField.text = GetData().key;
        }
        // Fields are set up only after cell or brush is assigned, because GetData depends on them.
        priceField.Setup("price", GetData().price.ToString(), ApplyDataChange);
        electricityConsumptionField.Setup("electricityConsumption", GetData().electricityConsumption.ToString(), ApplyDataChange);
        staminaConsumptionField.Setup("staminaConsumption", GetData().staminaConsumption.ToString(), ApplyDataChange);
        base.Show(contextual);
    }

    /// <summary>
    /// Unparsable input becomes 0; for example, "12a" sets price to 0. Cell data is always editable
    /// because the cell owns its clone.
    /// </summary>
    public virtual void ApplyDataChange()
    {
        // if brush present and it default we dont want to modify it
        if (brush != null && GetData().isDefault)
        {
            Debug.Log("Trying to mod default preset");
            return;
        }

        int parsedInt;
        GetData().price = int.TryParse(priceField.GetValue(), out parsedInt) ? parsedInt : 0;
        GetData().electricityConsumption = int.TryParse(electricityConsumptionField.GetValue(), out parsedInt) ? parsedInt : 0;

        float parsedFloat;
        GetData().staminaConsumption = float.TryParse(staminaConsumptionField.GetValue(), out parsedFloat) ? parsedFloat : 0;
    }
    /// <summary>
    /// Called after data change if data is not default.
    /// </summary>
    public virtual void PostDataChange()
    {
        // Only non-default brush presets are written back. Cell edits stay in the cell's stored
        // setting.
        if (brush != null && !GetData().isDefault)
        {
            Debug.Log("Modifying preset: " + GetData().key);
            StreamingAssetManager.Instance.RewriteData(GetData());
        }
    }
    /// <summary>
    /// Getting room data, from cell or from brush.
    /// </summary>
    /// <returns>Room data.</returns>
    protected RoomData GetData()
    {
        if (brush != null)
        {
            return brush.GetAssociatedData() as RoomData;
        }
        else if (cell != null)
        {
            return cell.GetCellData() as RoomData;
        }

        return null;
    }

    public override void OnSavePreset()
    {
        UIManager.Instance.ToggleWindow<TextInputPromptWindow>().SetupPrompt("Enter preset name", (s) =>
        {
            // The clone keeps the new preset from sharing data with the cell or brush. The source
            // keeps its key and its isDefault flag.
            var d = GetData().Clone() as RoomData;
            d.isDefault = false;
            d.key = s;
            StreamingAssetManager.Instance.SaveData(d);
        }, string.Empty);
    }

    public override void OnRemove()
    {
        // For a default brush nothing is removed, but the panel still closes. A cell reverts to
        // ground.
        if (brush != null && !(brush.GetAssociatedData() as StreamedSettings).isDefault)
        {
            StreamingAssetManager.Instance.RemoveAsset(brush.GetAssociatedData() as StreamedSettings);
            // The brush stays selected; dropping it here keeps its deselection from writing the
            // removed preset back.
            brush = null;
        }
        else if (cell != null)
        {
            cell.SetCellType(Database<CellSettings>.GetInstance().GetItem("ground_cell"));
        }
        // base.Hide skips PostDataChange, so the preset just removed is not rewritten.
        base.Hide();
    }

    public override void Hide()
    {
        // Brush edits are persisted before the panel closes.
        PostDataChange();
        base.Hide();
    }

}
