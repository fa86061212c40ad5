using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All Settings of one type T, keyed by Settings.key, one shared instance per T. Entries keep the
/// order they were first added in (the editor's pickers pair GetAll and GetAllKeys by index).
/// </summary>
public class Database<T> : ISettingsDatabase where T : Settings
{
	private static Database<T> instance;

	private readonly List<T> items = new List<T>();
	private readonly Dictionary<string, T> byKey = new Dictionary<string, T>();

	public static Database<T> GetInstance()
	{
		if (instance == null)
		{
			instance = new Database<T>();
		}
		return instance;
	}

	/// <summary>
	/// The entry with this key, or null when there is none (callers read a series of keys until
	/// the first missing one).
	/// </summary>
	public T GetItem(string key)
	{
		T item;
		if (key == null || !byKey.TryGetValue(key, out item))
		{
			return null;
		}
		return item;
	}

	public bool HasItem(string key)
	{
		return key != null && byKey.ContainsKey(key);
	}

	/// <summary>
	/// A new list of the entries that match (all entries when match is null), in database order.
	/// </summary>
	public List<T> GetAll(Predicate<T> match = null)
	{
		return match == null ? new List<T>(items) : items.FindAll(match);
	}

	public List<string> GetAllKeys(Predicate<T> match = null)
	{
		List<string> keys = new List<string>();
		foreach (T item in items)
		{
			if (match == null || match(item))
			{
				keys.Add(item.key);
			}
		}
		return keys;
	}

	/// <summary>
	/// Adds item under item.key. When the key is already there, replace = true puts item in the
	/// old entry's place; replace = false keeps the old entry and logs a warning.
	/// </summary>
	public void Add(T item, bool replace = false)
	{
		if (item == null || item.key == null)
		{
			Debug.LogWarning("[Database<" + typeof(T).Name + ">] item without key not added");
			return;
		}
		T old;
		if (byKey.TryGetValue(item.key, out old))
		{
			if (!replace)
			{
				Debug.LogWarning("[Database<" + typeof(T).Name + ">] key " + item.key + " already added, kept the first");
				return;
			}
			items[items.IndexOf(old)] = item;
		}
		else
		{
			items.Add(item);
		}
		byKey[item.key] = item;
	}

	public void Clear()
	{
		items.Clear();
		byKey.Clear();
	}

	Type ISettingsDatabase.ItemType
	{
		get { return typeof(T); }
	}

	void ISettingsDatabase.AddSettings(Settings item, bool replace)
	{
		Add((T)item, replace);
	}

	Settings ISettingsDatabase.GetSettings(string key)
	{
		T item;
		return key != null && byKey.TryGetValue(key, out item) ? item : null;
	}

	bool ISettingsDatabase.Remove(string key)
	{
		T item;
		if (key == null || !byKey.TryGetValue(key, out item))
		{
			return false;
		}
		byKey.Remove(key);
		items.Remove(item);
		return true;
	}
}
