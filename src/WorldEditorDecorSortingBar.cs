/*
 * A panel that lists the decor of one building in order, with a row for each decor key. Each edit
 * finds the row's index in the container, changes the building's decor at that index, reloads that
 * building's view and rebuilds the rows, so the row order keeps matching decorId. While the panel
 * is shown, the expand buttons of every building view are hidden; OnDisable turns them back on,
 * skipping null views.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class WorldEditorDecorSortingBar : MonoBehaviour {
	public static WorldEditorDecorSortingBar Instance;

	BuildingSettings buildingSettings;
	Building building;

	[SerializeField]
	GameObject decorSortingItemPrefab;

	[SerializeField]
	BaseContainer container;

	void Awake() {
		Instance = this;
	}

	public void OnDisable() {
		foreach (var b in WorldEditor.Instance.layout.GetBuildingViews()) {
			if (b != null)
				b.GetComponent<WorldEditorBuildingView> ().ToggleExpandButtons (true);
		}
	}

	public void Setup (Building b) {
		building = b;
		buildingSettings = building.buildingSettings;
		UpdateView ();
	}

	public void UpdateView () {
		foreach (var b in WorldEditor.Instance.layout.GetBuildingViews()) {
			b.GetComponent<WorldEditorBuildingView> ().ToggleExpandButtons (false);
		}

		container.Clear ();
		// Rows are created in decorId order, which the index lookups in the edit methods rely on.
		foreach (var d in buildingSettings.decor.decorId) {
			container.CreateItem (d, decorSortingItemPrefab);
		}
	}

	public void MoveUp(WorldEditorDecorView item) {
		buildingSettings.decor.MoveUp (container.items.IndexOf (item));
		WorldEditor.Instance.layout.GetBuildingView (building).GetComponent<WorldEditorBuildingView> ().ReloadView ();
		UpdateView ();
	}

	public void MoveDown(WorldEditorDecorView item) {
		buildingSettings.decor.MoveDown (container.items.IndexOf (item));
		WorldEditor.Instance.layout.GetBuildingView (building).GetComponent<WorldEditorBuildingView> ().ReloadView ();
		UpdateView ();
	}

	public void Flip(WorldEditorDecorView item) {
		buildingSettings.decor.Flip (container.items.IndexOf (item));
		WorldEditor.Instance.layout.GetBuildingView (building).GetComponent<WorldEditorBuildingView> ().ReloadView ();
		UpdateView ();
	}

	public void Remove(WorldEditorDecorView item) {
		buildingSettings.decor.Remove (container.items.IndexOf (item));
		WorldEditor.Instance.layout.GetBuildingView (building).GetComponent<WorldEditorBuildingView> ().ReloadView ();
		UpdateView ();
	}

	public void Move (WorldEditorDecorView item) {
		var index = container.items.IndexOf (item);
		var key = buildingSettings.decor.decorId[index];
		// Move picks the decor up. The placing preview gets its sprite and flip state, each left
		// click then places a copy through PlaceDecor at the clicked offset, and the original
		// entry is removed right away.
		var buildingView = WorldEditor.Instance.layout.GetBuildingView (building).GetComponent<WorldEditorBuildingView>();
		PlacingPreview.Setup (buildingView.transform, Database<NamedSprite>.GetInstance().GetItem(key).sprite, buildingSettings.decor.decorFlip [index], (v,f) => buildingView.PlaceDecor(v, key, f));
		Remove (item);
	}
}
