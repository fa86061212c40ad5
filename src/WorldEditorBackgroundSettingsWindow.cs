/*
 * An editor window for background presets. It lists every stored LocationBackgroundSettings, lets
 * one be picked for editing into settings, and edits its sky gradient, ground tiles, weather,
 * citizen count, citizens and layers. Awake fills the dropdowns once, so each option's index
 * matches the key order from the database. UpdateEditSettingsView selects options by that index,
 * and OnApply reads the selected option text back into settings before rebuilding the world editor
 * background. Layer operations change settings.layers at the row's index in the layer container
 * and then rebuild that container, which keeps the two in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class WorldEditorBackgroundSettingsWindow : BlockInteractionWindow {
	public static WorldEditorBackgroundSettingsWindow Instance;
	[SerializeField]
	Text currentItemLabel;

	[SerializeField]
	GameObject backgroundListItemPrefab;

	[SerializeField]
	BaseContainer backgroundListContainer;

	[SerializeField]
	GameObject backgroundLayerContainerItem;

	[SerializeField]
	BaseContainer backgroundLayerContainer;

	[SerializeField]
	Dropdown skyGradientDropdown;

	[SerializeField]
	Dropdown groundTileDropdown;

	[SerializeField]
	Dropdown digTileDropdown;

	[SerializeField]
	Dropdown weatherDropdown;

	[SerializeField]
	Toggle myToggle;

	[SerializeField]
	UIEditableField citizenCount;

	[SerializeField]
	Text editingTitle;

	List <string> weatherEffects;

	LocationBackgroundSettings settings;

	void Awake() {
		Instance = this;
		// IndexOf on this list picks the weather option, so its order must match the dropdown
		// options added below.
		weatherEffects = new List<string>() { "None", "Fx_Rain", "Fx_Snow"};
		backgroundListContainer.OnItemClickAction += OnBackgroundItemClicked;
		skyGradientDropdown.ClearOptions ();
		groundTileDropdown.ClearOptions ();
		digTileDropdown.ClearOptions ();
		weatherDropdown.ClearOptions ();
		backgroundLayerContainer.Clear ();
		skyGradientDropdown.AddOptions (Database<KeyGradientPair>.GetInstance ().GetAllKeys());
		groundTileDropdown.AddOptions (Database<NamedSprite>.GetInstance ().GetAllKeys(s => s.subName == "GroundTiles"));
		digTileDropdown.AddOptions (Database<NamedSprite>.GetInstance ().GetAllKeys(s => s.subName == "GroundDigTiles"));
		weatherDropdown.AddOptions (weatherEffects);
	}

	void ReloadBackgroundList() {
		backgroundListContainer.Clear ();
		foreach (var b in Database<LocationBackgroundSettings>.GetInstance().GetAll()) {
			backgroundListContainer.CreateItem (b, backgroundListItemPrefab);
		}
	}

	public void SetAsCurrent () {
		// Only the key is recorded on the current location; InitBackground is then called to
		// rebuild the layout background.
		WorldEditor.Instance.currentLocationSettings.backgroundKey = settings.key;
		currentItemLabel.text = "Current Setting: " + settings.key;
		WorldEditor.Instance.layout.InitBackground ();
	}

	void OnBackgroundItemClicked(object obj) {
		settings = obj as LocationBackgroundSettings;
		UpdateEditSettingsView ();
	}

	public void SetupDefault() {
		ReloadBackgroundList ();
		// Editing starts on the background object held by the current location settings.
		settings = WorldEditor.Instance.currentLocationSettings.background;
		currentItemLabel.text = "Current Setting: " + settings.key;
		UpdateEditSettingsView ();
	}

	void UpdateEditSettingsView() {
		editingTitle.text = "Editing background:" + settings.key;
		skyGradientDropdown.value = Database<KeyGradientPair> .GetInstance().GetAllKeys().IndexOf(settings.skyGradientKey);
		groundTileDropdown.value = Database<NamedSprite>.GetInstance ().GetAllKeys (s => s.subName == "GroundTiles").IndexOf (settings.groundTile);
		digTileDropdown.value = Database<NamedSprite> .GetInstance().GetAllKeys(s => s.subName == "GroundDigTiles").IndexOf(settings.groundDigTile);
		weatherDropdown.value = weatherEffects.IndexOf (settings.weatherEffect);
		// The field is set up again, with OnApply as its callback, each time a preset is opened,
		// so it shows that preset's count.
		citizenCount.Setup ("citizenCount", settings.citizenCount.ToString (), OnApply);
		UpdateBackgroundLayersList ();
	}

	public void OnNewBackgroundClicked() {
		// The new preset is saved at once and opened for editing, but not added to the list until
		// ReloadBackgroundList runs again.
		SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<TextInputPromptWindow> ().SetupPrompt ("Enter background name", s =>{
			settings = new LocationBackgroundSettings ();
			settings.key = s;
			StreamingAssetManager.Instance.SaveData (settings);
			UpdateEditSettingsView ();
		});
	}

	public void OnRemoveBackgrounClicked() {
		// The default preset can't be removed; for it no dialog is shown.
		if (!settings.isDefault)
			SingletonMonoBehaviour<UIManager>.Instance.GetWindow<ModalWindow>().Show ("Remove background settings", "Are you sure you want to remove background settings?",
				ModalWindow.InformationType.INFO,
				() => {
					StreamingAssetManager.Instance.RemoveAsset (settings);
					// The window opens the location's background in place of the removed preset (the
					// default one if that was it), so a later Save can't write that back.
					SetupDefault ();
				},
				"Yes",
				null,
				"No"
			);
	}

	public void CloseBackgroundSettingsWindow() {
		SingletonMonoBehaviour<UIManager>.Instance.GetWindow<ModalWindow>().Show("Close background settings editor", "Save changes?",
			ModalWindow.InformationType.INFO,
			() => { Save(); SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow(true); },
			"Yes",
			() => { SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow(true);},
			"No"
		);
		// This runs as soon as the dialog is shown, before either answer is chosen.
		myToggle.isOn = false;
	}

	/// <summary>
	/// silent only stops the window from closing; the saved message still appears whenever settings
	/// is set.
	/// </summary>
	public void Save (bool silent = false) {
		if (settings != null) {
			Debug.Log ("[BackgroundSettingsWindow] Saving");
			StreamingAssetManager.Instance.SaveData (settings);
			SingletonMonoBehaviour<UIManager>.Instance.GetWindow<ModalWindow>().Show("Background settings editor", "Background: " + settings.key + " saved!", ModalWindow.InformationType.INFO, null, "Ok", null, null);
		}
		if (!silent)
			SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow(true);
	}

	public void OnSetupCitizenListClicked() {
		SingletonMonoBehaviour<UIManager>.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings (Database<CharacterData>.GetInstance().GetAll(c => c is CitizenData), s => {
			// Only CitizenData characters are offered, and the selection is copied into a new
			// list.
			settings.citizens = new List<string> (((List<string>)s).ToArray());
		}, true, settings.citizens, false);
	}

	public void OnApply() {
		settings.skyGradientKey = skyGradientDropdown.options [skyGradientDropdown.value].text;
		settings.groundTile = groundTileDropdown.options [groundTileDropdown.value].text;
		settings.groundDigTile = digTileDropdown.options [digTileDropdown.value].text;
		settings.weatherEffect = weatherDropdown.options [weatherDropdown.value].text;
		// Empty text keeps the stored count; other text that doesn't parse sets it to 0, e.g.
		// "12a" gives 0.
		if (!string.IsNullOrEmpty (citizenCount.GetValue ())) {
			int parsedCitizenCount;
			settings.citizenCount = int.TryParse (citizenCount.GetValue(), out parsedCitizenCount) ? parsedCitizenCount : 0;
		}
		WorldEditor.Instance.layout.InitBackground ();
	}

	public void UpdateBackgroundLayersList() {
		backgroundLayerContainer.Clear ();
		foreach (var l in settings.layers)
			backgroundLayerContainer.CreateItem (l, backgroundLayerContainerItem);
	}

	public void MoveUp(WorldEditorBackgroundLayerItem item) {
		var index = backgroundLayerContainer.items.IndexOf (item);
		// Index 0 has nothing above it, and -1 (row not found) is skipped too; e.g. index 2 swaps
		// layers 1 and 2.
		if (index > 0) {
			var save = settings.layers [index - 1];
			settings.layers [index - 1] = settings.layers [index];
			settings.layers [index] = save;
		}
		UpdateBackgroundLayersList ();
	}

	public void MoveDown(WorldEditorBackgroundLayerItem item) {
		int index = backgroundLayerContainer.items.IndexOf (item);
		// The last layer can't move down; with 3 layers, only indices 0 and 1 swap with the next
		// one.
		if (index >= 0 && index < settings.layers.Count - 1) {
			var save = settings.layers [index + 1];
			settings.layers [index + 1] = settings.layers [index];
			settings.layers [index] = save;
		}
		UpdateBackgroundLayersList ();
	}

	public void Remove(WorldEditorBackgroundLayerItem item) {
		settings.layers.RemoveAt (backgroundLayerContainer.items.IndexOf (item));
		UpdateBackgroundLayersList ();
	}

	public void Duplicate(WorldEditorBackgroundLayerItem item) {
		var index = backgroundLayerContainer.items.IndexOf (item);
		// The clone is inserted at the row's own index, so the copy comes first and the original
		// moves one place down.
		settings.layers.Insert (index, settings.layers[index].Clone() as LocationBackgroundLayerSettings);
		UpdateBackgroundLayersList ();
	}

	public void OnAddLayerClicked() {
		var item = new LocationBackgroundLayerSettings ();
		// Adding to both the layer list and the container keeps them in step without a full
		// rebuild.
		settings.layers.Add (item);
		backgroundLayerContainer.CreateItem (item, backgroundLayerContainerItem);
	}
}
