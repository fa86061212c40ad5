/// <summary>
/// The non-generic face of Database&lt;T&gt;, for StreamingAssetManager, which knows a database
/// only by the type name of its folder under Data/.
/// </summary>
public interface ISettingsDatabase
{
	System.Type ItemType { get; }

	/// <summary>Adds the item (its runtime type must be the database's T or a subclass).</summary>
	void AddSettings(Settings item, bool replace);

	Settings GetSettings(string key);

	/// <summary>Removes the entry with this key; false when there was none.</summary>
	bool Remove(string key);
}
