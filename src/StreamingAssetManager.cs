using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Loads the game's data once, when the first instance wakes (DontDestroyOnLoad): every
/// Data/&lt;DatabaseType&gt;/**/*.json under Application.streamingAssetsPath goes into
/// Database&lt;DatabaseType&gt; (the folder name is the database's type name), and
/// GetSettings&lt;T&gt;() reads &lt;T&gt;.json (GlobalSettings.json) from the same folder.
/// SaveData, RewriteData and RemoveAsset are the editor's writes, in the same format. An EventChain
/// or BuildingSettings read from or saved into a location's subfolder is location-bound.
/// </summary>
public class StreamingAssetManager : SingletonMonoBehaviour<StreamingAssetManager>
{
	private const string dataFolder = "Data";

	/// <summary>
	/// The databases a saved object can go to. A saved object goes to the first of these found
	/// walking up from its own type (EmployeeData goes to CharacterData, WeaponItem to CharacterItem).
	/// </summary>
	private static readonly Type[] databaseTypes =
	{
		typeof(RoomData), typeof(CharacterData), typeof(CellSettings), typeof(BuildingSettings),
		typeof(LocationSettings), typeof(EventChain), typeof(CharacterItem), typeof(Truck),
		typeof(ProductData), typeof(RoomUpgrade), typeof(CharacterEffect),
		typeof(LocationBackgroundSettings), typeof(StorageViewSettings), typeof(NamedSprite)
	};

	private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.Auto
	};

	private static bool loaded;

	private static readonly Dictionary<Type, object> settingsCache = new Dictionary<Type, object>();

	protected override void Awake()
	{
		base.Awake();
		if (Instance != this)
		{
			return;
		}
		DontDestroyOnLoad(gameObject);
		if (!loaded)
		{
			loaded = true;
			LoadData();
		}
	}

	private void LoadData()
	{
		string[] folders = Directory.GetDirectories(Path.Combine(Application.streamingAssetsPath, dataFolder));
		Array.Sort(folders, StringComparer.Ordinal);
		foreach (string folder in folders)
		{
			// Settings types are in the global namespace: the folder name is the full type name.
			ISettingsDatabase database = GetDatabase(typeof(Settings).Assembly.GetType(Path.GetFileName(folder)));
			string[] files = Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				Settings item = (Settings)JsonConvert.DeserializeObject(File.ReadAllText(file), database.ItemType, jsonSettings);
				if (item is StreamedSettings)
				{
					(item as StreamedSettings).path = file;
				}
				MarkLocationBound(item, file, database.ItemType);
				database.AddSettings(item, false);
			}
		}
	}

	private static ISettingsDatabase GetDatabase(Type settingsType)
	{
		return typeof(Database<>).MakeGenericType(settingsType).GetMethod("GetInstance").Invoke(null, null) as ISettingsDatabase;
	}

	/// <summary>
	/// The database a saved object belongs to: the first of databaseTypes found walking up from
	/// the object's type.
	/// </summary>
	private static Type GetDatabaseType(Type type)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			if (Array.IndexOf(databaseTypes, t) >= 0)
			{
				return t;
			}
		}
		return null;
	}

	/// <summary>
	/// The settings object read from &lt;T&gt;.json under streamingAssetsPath (plain Newtonsoft JSON),
	/// read once and then shared.
	/// </summary>
	public T GetSettings<T>() where T : class
	{
		object settings;
		if (!settingsCache.TryGetValue(typeof(T), out settings))
		{
			string file = Path.Combine(Application.streamingAssetsPath, typeof(T).Name + ".json");
			settings = JsonConvert.DeserializeObject(File.ReadAllText(file), typeof(T));
			settingsCache[typeof(T)] = settings;
		}
		return settings as T;
	}

	/// <summary>
	/// Writes data to path or, without a path, to Data/&lt;DatabaseType&gt;/[folderKey/]&lt;key&gt;.json
	/// under streamingAssetsPath (persistentDataPath when toPersistentData), and puts it in its
	/// database in place of any entry with that key. replace: the asset of that key is replaced
	/// where it is, so with neither folderKey nor path the file goes to the existing entry's path
	/// when the key already has one.
	/// </summary>
	public void SaveData(StreamedSettings data, string folderKey = null, bool toPersistentData = false, bool replace = false, string path = null)
	{
		Type databaseType = GetDatabaseType(data.GetType());
		ISettingsDatabase database = GetDatabase(databaseType);
		if (string.IsNullOrEmpty(path) && replace && string.IsNullOrEmpty(folderKey))
		{
			StreamedSettings old = database.GetSettings(data.key) as StreamedSettings;
			if (old != null && !string.IsNullOrEmpty(old.path))
			{
				path = old.path;
			}
		}
		if (string.IsNullOrEmpty(path))
		{
			string folder = Path.Combine(toPersistentData ? Application.persistentDataPath : Application.streamingAssetsPath, dataFolder, databaseType.Name);
			if (!string.IsNullOrEmpty(folderKey))
			{
				folder = Path.Combine(folder, folderKey);
			}
			path = Path.Combine(folder, data.key + ".json");
		}
		WriteFile(data, path);
		MarkLocationBound(data, path, databaseType);
		database.AddSettings(data, true);
	}

	/// <summary>
	/// An EventChain or BuildingSettings in a subfolder of its data folder (Data/&lt;DatabaseType&gt;/&lt;location key&gt;/)
	/// belongs to that location, as the editor saves a main quest or a level's own buildings.
	/// </summary>
	private static void MarkLocationBound(Settings item, string path, Type databaseType)
	{
		bool bound = Path.GetFileName(Path.GetDirectoryName(path)) != databaseType.Name;
		if (item is EventChain)
		{
			(item as EventChain).is_location_bound = bound;
		}
		else if (item is BuildingSettings)
		{
			(item as BuildingSettings).is_location_bound = bound;
		}
	}

	/// <summary>
	/// Writes data again to the file it was read from or last saved to (data.path).
	/// </summary>
	public void RewriteData(StreamedSettings data)
	{
		SaveData(data, null, false, false, data.path);
	}

	/// <summary>
	/// Deletes the file at data.path and removes data's key from its database.
	/// </summary>
	public void RemoveAsset(StreamedSettings data)
	{
		if (!string.IsNullOrEmpty(data.path) && File.Exists(data.path))
		{
			File.Delete(data.path);
		}
		GetDatabase(GetDatabaseType(data.GetType())).Remove(data.key);
	}

	/// <summary>
	/// Adds one blank NamedSprite per image file in the folder at that path, keyed by the file
	/// name without extension; the folder's name is the sprites' subName.
	/// </summary>
	public void LoadSprites(string folder)
	{
		string[] files = Directory.GetFiles(folder);
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			if (extension != ".png" && extension != ".jpg" && extension != ".jpeg")
			{
				continue;
			}
			NamedSprite sprite = new NamedSprite(Path.GetFileNameWithoutExtension(file), Path.GetFileName(folder), null, new Texture2D(1, 1), new Rect(0, 0, 1, 1));
			Database<NamedSprite>.GetInstance().Add(sprite, true);
		}
	}

	private static void WriteFile(StreamedSettings data, string path)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// Declared as object so the root always carries its "$type".
		File.WriteAllText(path, JsonConvert.SerializeObject(data, typeof(object), Formatting.Indented, jsonSettings));
		data.path = path;
	}
}
