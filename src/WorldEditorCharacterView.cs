/*
 * Selectable view of one employee in a building slot: Setup stores the character data, its
 * building and a slot id and shows the preview sprite. Touches toggle selection through
 * SelectionManager, and selection shows the marker and opens the context panel for this view,
 * whose employee panel edits data directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Employee view for building slot.
/// </summary>
/// <remarks>
/// Has selection logic.
/// </remarks>
public class WorldEditorCharacterView : MonoBehaviour, ISelectable, IContextual, ITouchable
{
    [SerializeField] private SpriteRenderer view;
    /// <summary>
    /// Employee data associated.
    /// </summary>
    public CharacterData data;
    /// <summary>
    /// Should be depricated
    /// </summary>
    public int assignmentCell;
    /// <summary>
    /// Selection object that shows/hides to indicate selection state.
    /// </summary>
    public GameObject selection;
    /// <summary>
    /// Building that belongs to.
    /// </summary>
    public Building building;

    /// <summary>
    /// assignmentCellId defaults to -1 when the caller gives none.
    /// </summary>
    public void Setup(CharacterData d, Building b, int assignmentCellId = -1)
    {
        data = d;
        building = b;
        view.sprite = SpriteBase.GetSprite(d.Preview);
        assignmentCell = assignmentCellId;
    }

    #region ISelectable implementation
    public Type GetAssociatedType()
    {
        // Returns the runtime type of data, such as EmployeeData, not the type of this view.
        return data.GetType();
    }
    public bool TryRespond(ITouchable touchable)
    {
        return false;
    }
    public virtual void ProcessTouch(Vector3 pos)
    {
        if (!SelectionManager.TryGetResponse(this))
        {
            if (!SelectionManager.IsCurrentlySelected(this))
            {
                SelectionManager.RegisterSelection(this);
            }
            else
            {
                SelectionManager.ResetCurrentSelection();
            }
        }
    }

    public void OnDeselect()
    {
        // Unity's overloaded == is true after destruction, so late callbacks are ignored.
        if (this == null)
        {
            return;
        }
        if (selection)
        {
            selection.SetActive(false);
        }
        // Unlike the cell, the panel is hidden for any data type whenever a controller instance
        // exists.
        if (ContextPanelController.DoesInstanceExist())
        {
            ContextPanelController.Instance.Hide(this);
        }
    }

    public void OnSelect()
    {
        if (this == null)
        {
            return;
        }
        selection.SetActive(true);
        ContextPanelController.Instance.Show(this);
    }

    public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        Debug.Log("OnSelect: unity " + name);
        // Registers only with a gamepad and only when this view isn't already the current
        // selection.
        if (InputManager.IsGamepadPresent && !ReferenceEquals(SelectionManager.GetCurrentSelection(), this))
        {
            SelectionManager.RegisterSelection(this);
        }
    }
    #endregion
}
