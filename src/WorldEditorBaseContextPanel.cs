using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Basic actions available for world editor panel.
/// </summary>
public class WorldEditorBaseContextPanel : BaseContextPanel
{
    /// <summary>
    /// Subclasses set nameField to "READONLY" for default brush presets and hide removeButton for
    /// them.
    /// </summary>
    [SerializeField] protected Text nameField;
    [SerializeField] protected Button removeButton;
    [SerializeField] protected Button favoriteButton;

    /// <summary>
    /// Saves or modifys preset.
    /// </summary>
    public virtual void OnSavePreset() { }
    /// <summary>
    /// Removes selected entity.
    /// </summary>
    public virtual void OnRemove() { }
}
