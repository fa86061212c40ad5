/*
 * Selection view for a ground cell: it shows a highlight, a price and an optional ladder sprite,
 * and forwards clicks to a handler. Setup adds the object's Selectable to the building layout, and
 * OnDestroy removes it. Touches go through SelectionManager, and a second touch on the selected
 * view clears the selection. With a gamepad, the EventSystem selection and SelectionManager are
 * kept pointing at the same view from both sides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class GroundCellView : MonoBehaviour, ISelectable, ITouchable, ISelectHandler
{
    [SerializeField]
    private GameObject selection;
    [SerializeField]
    private Text priceLabel;
    [SerializeField]
    private SpriteRenderer ladderView;

	private Action callback;

	private GroundCell cell;

    void OnDrawGizmos()
    {
        if(selection.activeInHierarchy)
        {
            Gizmos.DrawIcon(transform.position, "selected.png");
        }
        else
        {
            Gizmos.DrawIcon(transform.position, "selectable.png");
        }
    }

	void OnDestroy()
	{
		// During application quit the removal is skipped, since the layout may already be gone.
		if (this.cell != null && !GameUtilities.applicationQuit)
		{
			this.cell.building.layout.selectables.Remove(GetComponent<Selectable>());
		}
	}

	void OnEnable()
	{
        SelectionManager.selectedEvent += SelectAfterRegistration;
	}

	void OnDisable()
	{
		SelectionManager.selectedEvent -= SelectAfterRegistration;
	}

	void SelectAfterRegistration(ISelectable ise)
	{
		// When SelectionManager announces this view, it also becomes the EventSystem selection.
		// The alreadySelecting check stops this from re-entering during an EventSystem selection.
		if (ReferenceEquals(ise, this) && !EventSystem.current.alreadySelecting)
		{
			InputManager.Select(this.gameObject);
		}
	}

    public void OnSelect(BaseEventData eventData)
    {
		// Only gamepad selection is forwarded. The reference check prevents registering the same
		// view again.
		if (InputManager.IsGamepadPresent && !ReferenceEquals(SelectionManager.GetCurrentSelection(),this))
		{
			SelectionManager.RegisterSelection(this);
		}
    }

    public void OnSelect()
    {
        // A destroyed Unity object compares equal to null, so a stale event reference does
        // nothing.
        if (this == null)
            return;

        if (selection != null)
        {
            selection.SetActive(true);
        }

        // Needs cell, so Setup must have run.
        cell.ShowButton();
    }

    public void OnDeselect()
    {
        if (selection != null)
        {
            selection.SetActive(false);
        }
    }

    public void ProcessTouch(Vector3 pos)
    {
        // Selection is only toggled when no response is taken through TryGetResponse. The click
        // handler runs in either case.
        if (!SelectionManager.TryGetResponse(this))
        {
            if (!SelectionManager.IsCurrentlySelected(this))
            {
                CharacterSelection.Instance.DeselectCurrentCharacter();
                SelectionManager.RegisterSelection(this);
            }
            else
            { 
                SelectionManager.ResetCurrentSelection();
            }
        }

        if(callback != null)
        {
            callback();
        }
    }

    public bool TryRespond(ITouchable touchable)
    {
        return false;
    }

    public void Setup(int price, GroundCell cell, Action clickHandler)
    {
        this.cell = cell;
		this.cell.building.layout.selectables.Add(GetComponent<Selectable>());

        priceLabel.text = "$" + price;

        callback = clickHandler;
    }

    public void ToggleLadderView(bool enable)
    {
        ladderView.enabled = enable;
    }

    public GroundCell GetCell()
    {
        return this.cell;
    }
}
