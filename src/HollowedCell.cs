/*
 * A cell with a timed hollowing phase. Init starts a CellProgressView unless the layout is in
 * immediate mode, and touches are ignored while it runs. When the view calls back, the cell is
 * highlighted, the navigation bar is updated and the cell is registered as selected if the
 * EventSystem still has it selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;

public class HollowedCell : SelectableCell
{
	protected CellProgressView cellProgressView;

    public override void Init(CellSettings s)
    {
        base.Init(s);

		// In immediate mode no progress view is made, so the cell counts as finished at once.
		if (!building.layout.IsImmediateModeActive())		
			OnStartHollowing();

		gameObject.AttachFx("Fx_buildDust");
	}

    public bool IsHollowing()
    {
        // The progress view reference doubles as the hollowing flag. OnHollowingDone clears it.
        return this.cellProgressView != null;
    }

	public override void ProcessTouch(Vector3 pos)
	{
		if (!IsHollowing())
            base.ProcessTouch(pos); // selectable cell
	}

	protected virtual void OnStartHollowing()
	{
        this.cellProgressView = gameObject.AttachGameObject("buildingProgress").GetComponent<CellProgressView>();
		
        this.cellProgressView.Setup(
			StreamingAssetManager.Instance.GetSettings<GlobalSettings>().cellHollowingTime,
			OnHollowingDone,spriteName:settings.baseSpriteName);
	}
        

	protected virtual void OnHollowingDone()
	{
        // Cleared first so IsHollowing is false and touches work again.
        this.cellProgressView = null;

        SpriteHelpers.Highlight(spriteView, 0.4f, 0.5f);

        SingletonMonoBehaviour<NavigationBar>.Instance.UpdateCell(this);

		/* part of the magic that allows us to show some selection at the start */

		if (EventSystem.current.currentSelectedGameObject == this.gameObject)
            SelectionManager.RegisterSelection(this);
	}

	protected void TryPlaceCollectorCell()
	{
	}
}
