/*
 * Context panel that edits an EmployeeData taken either from a brush preset or from a placed
 * character view. Show resets the previous source, picks the data and fills the fields; each field
 * edit calls ApplyDataChange, which rereads all fields into data, and Hide calls PostDataChange,
 * which rewrites the asset only for a non-default brush. The other handlers save a renamed copy,
 * remove the preset or the character, pick loot and starting items, or open a window on one of the
 * four stats.
 */
using System;
using System.Collections.Generic;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// World editor context panel that used to change employee data.
/// </summary>
public class WorldEditorEmployeeContextPanel : WorldEditorBaseContextPanel
{
    #region UIFields
    [SerializeField] Text damage;
    [SerializeField] Text health;
    [SerializeField] Text productivity;
    [SerializeField] Text stamina;
    [SerializeField] UIEditableField hireValue;
    [SerializeField] UIEditableField initialSalary;
    [SerializeField] UIEditableField lootDropChance;
    [SerializeField] UIToggleField autoAssignOnStart;
    #endregion
    /// <summary>
    /// Edited data.
    /// </summary>
    EmployeeData data;
    /// <summary>
    /// Character that is being edited
    /// </summary>
    WorldEditorCharacterView characterView;
    /// <summary>
    /// Brush that is being edited.
    /// </summary>
    WorldEditorBrush brush;


    public override Type GetAssociatedType()
    {
        return typeof(EmployeeData);
    }
    public override void Show(IContextual contextual)
    {
        // All three are cleared so a source from an earlier Show can't stay set.
        brush = null;
        characterView = null;
        data = null;
        if (contextual is WorldEditorBrush)
        {
            brush = contextual as WorldEditorBrush;
            data = brush.GetAssociatedData() as EmployeeData;
            removeButton.gameObject.SetActive(!(brush.GetAssociatedData() as StreamedSettings).isDefault);
            // The conditional binds first: default presets show READONLY, others show their key.
            nameField.text = data.isDefault ? "READONLY" : string.Empty + data.key;
        }
        else if (contextual is WorldEditorCharacterView)
        {
            characterView = contextual as WorldEditorCharacterView;
            // For a character the panel edits that character's own data object, and the remove
            // button is always shown.
            data = characterView.data as EmployeeData;
            removeButton.gameObject.SetActive(true);
            nameField.text = data.key;
        }
        // Stats are only shown here; they are changed through the stat click windows below.
        damage.text = data.damage.currentUnmodifiendValue.ToString();
        health.text = data.health.currentUnmodifiendValue.ToString();
        productivity.text = data.productivity.currentUnmodifiendValue.ToString();
        stamina.text = data.stamina.currentUnmodifiendValue.ToString();

        hireValue.Setup("hireValue", data.hireValue.ToString(), ApplyDataChange);
        initialSalary.Setup("initialSalary", data.initialSalary.ToString(), ApplyDataChange);
        lootDropChance.Setup("lootDropChance", data.lootDropChance.ToString(), ApplyDataChange);
        // Every field, including the toggle, calls back into ApplyDataChange, which rereads all
        // four values.
        autoAssignOnStart.Setup("autoAssignOnStart", data.autoAssignOnStart, ApplyDataChange);

        base.Show(contextual);
    }
    /// <summary>
    /// OnClick event for items that can drop as loot.
    /// </summary>
    public void OnLootSetupClicked()
    {
        // Lists all CharacterItem entries, allows several with weights, preselects the current
        // loot, and on confirm replaces availableLoot with the chosen items.
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(
            Database<CharacterItem>.GetInstance().GetAll(),
            (s) =>
                {
                    data.availableLoot.Clear();
                    foreach (WeightedSettings item in s)
                    {
                        data.availableLoot.Add(item);
                    }
                },
                allowMultiple: true,
            selection: data.availableLoot,
            allowWeighted: true
            );
    }
    /// <summary>
    /// OnClick event for items that replaces default weapons.
    /// </summary>
    public void OnCurrentItemSetupClicked()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(
            Database<CharacterItem>.GetInstance().GetAll(item => !item.consumable),
            (s) =>
                {
                    // An empty choice sets initialItem to null; otherwise the first chosen key is
                    // taken.
                    data.initialItem = (s as List<string>).Count > 0 ? (s as List<string>)[0] : null;
                },
            allowMultiple: false,
            selection: data.initialItem != null ? new List<string>() { data.initialItem } : new List<string>()
            );
    }
    /// <summary>
    /// Called for an apply specified data.
    /// </summary>
    public void ApplyDataChange()
    {
        // A default preset reached through a brush is never changed; character data always is.
        if (brush != null && data.isDefault)
        {
            Debug.Log("Trying to mod default preset");
            return;
        }

        int parsedInt;
        // Text that doesn't parse becomes 0; for example "12a" gives a hireValue of 0.
        data.hireValue = int.TryParse(hireValue.GetValue(), out parsedInt) ? parsedInt : 0;
        data.initialSalary = int.TryParse(initialSalary.GetValue(), out parsedInt) ? parsedInt : 0;
        float parsedFloat;
        // float.TryParse reads with the current culture, so the decimal separator must match it.
        data.lootDropChance = float.TryParse(lootDropChance.GetValue(), out parsedFloat) ? parsedFloat : 0;
        data.autoAssignOnStart = autoAssignOnStart.GetValue();
    }
    /// <summary>
    /// If brush and not default, asset will be stored.
    /// </summary>
    public void PostDataChange()
    {
        // Only a non-default preset from a brush is written back; character data isn't saved here.
        if (brush != null && !data.isDefault)
        {
            Debug.Log("Modifying preset");
            StreamingAssetManager.Instance.RewriteData(data);
        }
    }
    /// <summary>
    /// Saved edited brush as a new data.
    /// </summary>
    public override void OnSavePreset()
    {
        // A copy is saved, so the brush or character keeps its key and its isDefault flag.
        UIManager.Instance.OpenModalWindow<TextInputPromptWindow>().SetupPrompt("Enter preset name", (s) =>
        {
            var d = data.Clone() as EmployeeData;
            d.key = s;
            d.isDefault = false;
            StreamingAssetManager.Instance.SaveData(d);
        }, string.Empty);
    }

    public override void OnRemove()
    {
        if (brush != null && !(data.isDefault))
        {
            StreamingAssetManager.Instance.RemoveAsset(data);
            // Dropped so Hide (and the brush's later deselection) does not write it back.
            brush = null;
        }
        else if (characterView != null)
        {
            // A character is removed through the WorldEditorBuildingView on its building's view.
            characterView.building.buildingView.GetComponent<WorldEditorBuildingView>().RemoveCharacter(characterView);
        }
        Hide();
    }
    #region experienced parameters
    /// <summary>
    /// OnDamageClicked.
    /// </summary>
    public void OnDamageClick()
    {
        // Each stat button hands the matching stat of data to a modal
        // WorldEditorExperiencedPropertyWindow.
        UIManager.Instance.OpenModalWindow<WorldEditorExperiencedPropertyWindow>().Setup(data.damage);
    }
    /// <summary>
    /// OnHealthClicked.
    /// </summary>
    public void OnHealthClick()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorExperiencedPropertyWindow>().Setup(data.health);
    }
    /// <summary>
    /// OnProductivityClicked.
    /// </summary>
    public void OnProductivityClick()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorExperiencedPropertyWindow>().Setup(data.productivity);
    }
    /// <summary>
    /// OnStaminaClicked.
    /// </summary>
    public void OnStaminaClick()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorExperiencedPropertyWindow>().Setup(data.stamina);
    }
    #endregion

    public override void Hide()
    {
        // Saving comes before the base Hide, so every close of the panel persists a non-default
        // brush preset.
        PostDataChange();
        base.Hide();
    }
}
