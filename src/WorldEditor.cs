using System;
using UnityEngine;

/// <summary>
/// The "Editor" scene's root: holds the location being edited (currentLocationSettings, a copy of
/// the database entry) and its layout, which it builds under its own GameObject. On Start it loads
/// the play-test location (the edits as played) under its origin key when coming back from a
/// play-test ("loadPlayTest"), else the default location.
/// </summary>
public class WorldEditor : SingletonMonoBehaviour<WorldEditor>
{
	private const string defaultLocationKey = "default_location";
	private const string playTestKey = "playTest";

	[NonSerialized]
	public LocationSettings currentLocationSettings;

	[NonSerialized]
	public WorldEditorLocationLayout layout;

	/// <summary>Raised after a location was loaded, with its key.</summary>
	public event Action<string> OnLocationLoaded;

	private void Start()
	{
		string key = defaultLocationKey;
		string origin = null;
		if (StreamedSaves.Get<bool>("loadPlayTest"))
		{
			StreamedSaves.Set("loadPlayTest", false);
			if (Database<LocationSettings>.GetInstance().HasItem(playTestKey))
			{
				key = playTestKey;
				origin = StreamedSaves.Get<string>("playTestOrigin");
			}
		}
		LoadLocation(key, origin);
	}

	public void LoadDefaultLocation()
	{
		LoadLocation(defaultLocationKey);
	}

	/// <summary>
	/// Drops the current layout and builds the location with this key from a copy of its settings,
	/// so edits stay out of the database until saved. The copy takes asKey as its own key when
	/// given.
	/// </summary>
	public void LoadLocation(string key, string asKey = null)
	{
		LocationSettings settings = Database<LocationSettings>.GetInstance().GetItem(key);
		if (settings == null)
		{
			Debug.LogError("[WorldEditor] no location " + key);
			return;
		}
		SelectionManager.ResetCurrentSelection();
		if (layout != null)
		{
			layout.Clear();
		}
		currentLocationSettings = settings.Clone() as LocationSettings;
		if (asKey != null)
		{
			currentLocationSettings.key = asKey;
		}
		layout = new WorldEditorLocationLayout(currentLocationSettings, gameObject);
		if (OnLocationLoaded != null)
		{
			OnLocationLoaded(key);
		}
	}
}
