/*
 * An undug ground tile that can be dug out for money. Start subscribes UpdateView to the
 * building's authority changes and creates the Submit action. UpdateView rebuilds the price view
 * whenever connections change. ShowButton, callable only after Start, configures that action. When
 * the payment succeeds, it upgrades this cell into an empty room or a ladder, depending on which
 * neighbours are open.
 */
using System;
using Torretix.Input;
using UnityEngine;
using UnityEngine.UI;

public class GroundCell : Cell
{
	private GroundCellView groundCellView;
	private ActionSetup action;
	private Color buttonColor;

	private int price
	{
		get
		{
			// Integer division gives the row, so the price grows with depth. With horizontal size
			// 5 and id 12, the row is 2 and the price is 2 × defaultCellPrice. Row 0 costs
			// nothing.
			return id / building.layout.GetHorizontalSize() * StreamingAssetManager.Instance.GetSettings<GlobalSettings>().defaultCellPrice;
		}
	}

	private bool HasActiveNeighbours()
	{
		// A ground cell is reachable through a ladder above or below, or through a walkable cell
		// on either side.
		return topNeighbour is LadderCell || leftNeighbour is WalkableCell || rightNeighbour is WalkableCell || bottomNeighbour is LadderCell;
	}

	private void OnDestroy()
	{
		// Removing a handler that Start never added, as for ignored cells, is a harmless no-op for
		// C# events.
		base.building.OnAuthorityChanged -= UpdateView;
	}

	public override void Start()
	{
		base.Start();
		// Ignored cells neither subscribe nor create the action, so action stays null for them.
		if (settings.ignored)
		{
			return;
		}
		base.building.OnAuthorityChanged += UpdateView;
		// The dig tile overlay is drawn only below the upper floor, and only when the world editor
		// is present or mutation is unlocked.
		if (!base.building.layout.IsInUpperFloor(id))
		{
			if (WorldEditor.Instance || LockManager.Instance.GetLockState("FuncMutable"))
			{
				GameObject digTileView = GameobjectHelpers.AttachGameObject(base.gameObject, "digTileView");
				digTileView.GetComponent<SpriteRenderer>().sprite = Database<NamedSprite>.GetInstance().GetItem(Location.Instance.currentLocationSettings.background.groundDigTile).sprite;
				digTileView.transform.localPosition = new Vector3(-0.325f, -0.325f, 0f);
			}
		}
		action = new ActionSetup();
		action.name = RewiredConsts.Action.Submit;
	}

	public override void UpdateConnection()
	{
		base.UpdateConnection();
		UpdateView();
	}

	private void UpdateView()
	{
		// Without the world editor, the price view exists only when mutation is unlocked, the
		// building's fraction is 1 and the cell is not ignored. Otherwise any existing view is
		// removed.
		if (!WorldEditor.Instance && (!LockManager.Instance.GetLockState("FuncMutable") || building.fraction != 1 || settings.ignored))
		{
			if (groundCellView != null)
			{
				UnityEngine.Object.Destroy(groundCellView.gameObject);
				groundCellView = null;
			}
		}
		else
		{
			if (groundCellView != null)
			{
				// The old view is always destroyed first, so a fresh view reflects the current
				// neighbours and price.
				UnityEngine.Object.Destroy(groundCellView.gameObject);
			}
			if (HasActiveNeighbours())
			{
				groundCellView = GameobjectHelpers.AttachGameObject(this.gameObject, "groundCell").GetComponent<GroundCellView>();
				groundCellView.Setup(price, this, null);
				// The ladder view shows when there is no walkable side neighbour and the cell
				// above is neither ground nor room.
				groundCellView.ToggleLadderView(!HasActiveHorizontalNeighbours() && !(topNeighbour is GroundCell || topNeighbour is RoomCell));
			}
		}
	}

	private bool HasActiveHorizontalNeighbours()
	{
		return leftNeighbour is WalkableCell || rightNeighbour is WalkableCell;
	}

	private void ClearActiveNeighbour(int i)
	{
		// Index (i + 2) % 4 is the opposite side: 0 pairs with 2 and 1 with 3. The neighbour
		// therefore drops its link back to this cell before refreshing its connection, and this
		// cell then drops its own link.
		if (neighbours[i] is WalkableCell)
		{
			neighbours[i].neighbours[(i + 2) % 4] = null;
			neighbours[i].UpdateConnection();
			neighbours[i] = null;
		}
	}

	public bool CanBeDigged()
	{
                return !settings.ignored && HasActiveNeighbours() && (WorldEditor.Instance || LockManager.Instance.GetLockState("FuncMutable")) && building.fraction == 1;
	}

	public virtual void ShowButton()
	{
		// Requires the digging unlock plus every condition in CanBeDigged.
		if (!LockManager.Instance.GetLockState("FuncDigging") || !CanBeDigged())
		{
			return;
		}
		// The price is checked for colour and availability here, but the actual charge happens
		// only when the action runs.
		buttonColor = Database<KeyColorPair>.GetInstance().GetItem(Wallet.Instance.CanProcessTransaction(-price) ? "roombutton_normal" : "roombutton_danger").color;
		action.availability = ((!Wallet.Instance.CanProcessTransaction(-price)) ? ActionAvailability.INACCESSIBLE : ActionAvailability.AVAILABLE);
		action.inaccessibleMessage = LocalizationExtensions.Localize("nt_not_enough_money");
		action.action = delegate
		{
			if (Wallet.Instance.TryProcessTransaction(-price, false, true))
			{
				SelectableCell selectableCell = null;
				// These two branches cover every case HasActiveNeighbours accepts. Side neighbours
				// take priority and produce an empty room; vertical ladders produce a ladder.
				if (HasActiveHorizontalNeighbours())
				{
					// Both side links are cleared before the upgrade, so the neighbours stop
					// pointing at this ground cell and redraw their connections.
					ClearActiveNeighbour(0);
					ClearActiveNeighbour(2);
					selectableCell = CellFactory.UpgradeCell<EmptyRoomCell>(this, Database<CellSettings>.GetInstance().GetItem("empty_cell"), false);
					// The new cell is added to the layout's selectables so it can be navigated to.
					selectableCell.building.layout.selectables.Add(selectableCell.GetComponent<Selectable>());
				}
				else if (topNeighbour is LadderCell || bottomNeighbour is LadderCell)
				{
					LadderCell ladderCell = CellFactory.UpgradeCell<LadderCell>(this, Database<CellSettings>.GetInstance().GetItem("ladder_cell"), false);
					selectableCell = ladderCell;
					ladderCell.building.layout.selectables.Add(ladderCell.GetComponent<Selectable>());
				}
				StatisticsTracker.TrackEvent("dig_out", 1, EventTrackingStrategy.Add);
				SingletonMonoBehaviour<NavigationBar>.Instance.OnRoomBuild(this);
				SelectionManager.RegisterSelection(selectableCell);
				RoomActionButton.Instance.Close();
			}
			else
			{
				UnityEngine.Debug.Log("Order: Show button INACCESSIBLE");
				SingletonMonoBehaviour<InfoMessage>.Instance.Show(action.inaccessibleMessage);
				AudioController.Play("Negative");
			}
		};
		action.description = LocalizationExtensions.Localize("ui_action_dig_out");
		RoomActionButton.Instance.SetAction(action, base.transform.position + Vector3.up * 0.22f, buttonColor);
	}
}
